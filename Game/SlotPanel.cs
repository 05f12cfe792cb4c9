using System;
using UnityEngine;

/// <summary>
/// Reveals prizes one at a time. In a multi-draw (isTenGacha) its button asks showNewItemFunc for
/// the next reveal until times reveals were shown or none comes; then it closes and runs
/// afterHideMenuFunc once.
/// </summary>
[Serializable]
public class SlotPanel : BasePanel
{
	public exSpriteFont prizeText;
	/// <summary>
	/// Shown with a cat the player already had.
	/// </summary>
	public GameObject ownedText;
	public bool isTenGacha;
	public int times;
	public Action showNewItemFunc;
	public Action afterHideMenuFunc;

	private int shown;

	public override void Start()
	{
		base.Start();
		closeBtn.releaseFunc = Next;
	}

	public virtual void ShowNewCat(WeaponType _type, bool _showText)
	{
		Show(Language.Get(_type.ToString(), "Cats"), _showText);
	}

	public virtual void ShowNewItem(ItemData _item, int _num)
	{
		Show(string.Format("{0} x{1}", _item.name, _num), false);
	}

	public virtual void ShowNewCoins(int _coins)
	{
		Show(string.Format("{0} x{1}", Language.Get("coins", "Menu"), _coins), false);
	}

	public virtual void ShowNewFish(int _fish)
	{
		Show(string.Format("{0} x{1}", Language.Get("fish", "Menu"), _fish), false);
	}

	public virtual void ShowNewShip(int _shipIndex)
	{
		Show(Database.Instance().GetShipByID(ShipBoard.FIRST_SHIP_ID + _shipIndex).name, false);
	}

	public override void HideMenu()
	{
		base.HideMenu();
		isTenGacha = false;
		shown = 0;
		Action after = afterHideMenuFunc;
		afterHideMenuFunc = null;
		if(after != null)
			after();
	}

	private void Show(string _text, bool _owned)
	{
		ShowMenu();
		prizeText.text = _text;
		ownedText.SetActive(_owned);
		shown++;
	}

	private void Next()
	{
		int before = shown;
		if(isTenGacha && shown < times)
			showNewItemFunc();
		if(shown == before)
			HideMenu();
	}
}
