using System;

public enum ItemType
{
	Skill,
	Food,
	Blueprint,
	Fossil
}

/// <summary>
/// Ownership of a cat or a ship.
/// </summary>
public enum ItemState
{
	NotBought,
	Bought
}

/// <summary>
/// An icon: a sprite of an atlas.
/// </summary>
[Serializable]
public class SpriteGraphics
{
	public exAtlas atlas;
	public int index;
}

/// <summary>
/// A 9-slice border for exSpriteBorder.SetBorder.
/// </summary>
[Serializable]
public class BorderGraphics
{
	public exGUIBorder guiBorder;
	public exAtlas atlas;
	public int index;
}

/// <summary>
/// An item's record, also its entry in the bag (num). Fossils redeem into the cat catType,
/// blueprints upgrade the ship shipID.
/// </summary>
[Serializable]
public class ItemInfo
{
	public string itemID;
	public ItemType type;
	public int num;
	public bool isNew;
	/// <summary>Price in fish on the ready panel.</summary>
	public int fish;
	/// <summary>Fossils needed to redeem the cat.</summary>
	public int redeemNum;
	public int shipID;
	public WeaponType catType;
}

[Serializable]
public class ItemData
{
	public string id;
	public string name;
	public SpriteGraphics graphics = new SpriteGraphics();
	public ItemInfo item;
}
