using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bag: counts kept in the item records of Database.itemsDataList.
/// </summary>
[Serializable]
public class ItemManager : MonoBehaviour
{
	[NonSerialized]
	private static ItemManager instance;

	/// <summary>Items bought on the ready panel for the coming run.</summary>
	public List<ItemInfo> itemsUsedInLevel = new List<ItemInfo>();

	public static ItemManager Instance()
	{
		if(instance == null)
			instance = FindObjectOfType(typeof(ItemManager)) as ItemManager;
		return instance;
	}

	public virtual void AddItemToBag(ItemInfo _item, int _num = 1)
	{
		_item.num += _num;
		_item.isNew = true;
	}

	public virtual void DeleteItemFromBag(ItemInfo _item)
	{
		DeleteMultiItemsFromBag(_item, 1);
	}

	/// <summary>
	/// The count never goes below zero.
	/// </summary>
	public virtual void DeleteMultiItemsFromBag(ItemInfo _item, int _num)
	{
		_item.num = Math.Max(0, _item.num - _num);
	}

	public virtual int GetItemNumInBag(ItemInfo _item)
	{
		return _item.num;
	}

	public virtual int GetItemNumInBag(string _itemID)
	{
		return Database.Instance().GetItemData(_itemID).item.num;
	}

	/// <summary>
	/// The cat's fossil.
	/// </summary>
	public virtual ItemInfo GetItemInfoFromCatType(WeaponType _type)
	{
		return Database.Instance().itemsDataList.Find(i => i.type == ItemType.Fossil && i.catType == _type);
	}

	public virtual string GetItemName(string _itemID)
	{
		return Database.Instance().GetItemData(_itemID).name;
	}
}
