using UnityEngine;

/// <summary>
/// The armor the ship has left of its maximum.
/// </summary>
[System.Serializable]
public class ShipArmor
{
	public float armor;
	public float maxArmor;
	
	public ShipArmor(float _max)
	{
		armor = maxArmor = _max;
	}
	
	public virtual float Get()
	{
		return armor;
	}
	
	public virtual float GetMax()
	{
		return maxArmor;
	}
}

/// <summary>
/// A ship skill fired with an item from the bag (the cannon or the shield), then cooling down.
/// In the tutorial it needs no item and uses none.
/// </summary>
[System.Serializable]
public class ShipSkill
{
	public string itemID;
	public float coolDown;
	public SpriteGraphics icon;
	private float readyTime;
	
	public ShipSkill(string _itemID, float _coolDown)
	{
		itemID = _itemID;
		coolDown = _coolDown;
		icon = Database.Instance().GetItemData(itemID).graphics;
	}
	
	public bool Ready
	{
		get { return Time.time >= readyTime && (ItemNum() > 0 || TutorialManager.Instance().tutorialOn); }
	}
	
	public virtual int ItemNum()
	{
		return ItemManager.Instance().GetItemNumInBag(itemID);
	}
	
	/// <summary>
	/// Part of the cool-down still to run: 1 just after firing, 0 when it is over.
	/// </summary>
	public virtual float GetCDRate()
	{
		return Mathf.Clamp01((readyTime - Time.time) / coolDown);
	}
	
	/// <summary>
	/// Fires when ready: takes one item and starts the cool-down. Returns whether it fired.
	/// </summary>
	public virtual bool Use()
	{
		if(!Ready)
			return false;
		if(!TutorialManager.Instance().tutorialOn)
			ItemManager.Instance().DeleteItemFromBag(Database.Instance().GetItemData(itemID).item);
		readyTime = Time.time + coolDown;
		return true;
	}
}

/// <summary>
/// The player's ship in a run: HP and armor from its ship data at its level, the cannon (fire)
/// and the shield.
/// </summary>
[System.Serializable]
public class Ship
{
	public float HP;
	public float maxHP;
	public ShipArmor armor;
	public ShipSkill fire;
	public ShipSkill shield;
	
	public Ship(ShipData _data, int _level)
	{
		HP = maxHP = _data.GetHP(_level);
		armor = new ShipArmor(_data.GetArmor(_level));
		fire = new ShipSkill("ITEM_1", 10f);
		shield = new ShipSkill("ITEM_0", 20f);
	}
	
	public virtual void FireWeapon()
	{
		if(fire.Use())
			MissionManager.Instance().ReportFireCanon();
	}
	
	public virtual void FireSkill()
	{
		shield.Use();
	}
}
