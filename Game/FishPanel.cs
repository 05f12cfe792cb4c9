using System;
using UnityEngine;

public enum ShopNetworkState
{
	Loading,
	Success
}

/// <summary>
/// The fish shop: a button per pack of ShopManager.shopPacks. The first pack is the one-time
/// SmallFish present; greyBtn takes its button's place once it is got.
/// </summary>
[Serializable]
public class FishPanel : BasePanel
{
	public CustomButton[] shopItemBtns;
	public CustomButton greyBtn;
	public exSpriteFont fishText;
	/// <summary>
	/// Shown until the store's product information has arrived.
	/// </summary>
	public GameObject loading;
	public exSpriteFont storeText;

	public override void Start()
	{
		base.Start();
		ShopPack[] packs = ShopManager.Instance().shopPacks;
		shopItemBtns[0].releaseFunc = packs[0].BuyOnce;
		for(int i = 1; i < shopItemBtns.Length; i++)
			shopItemBtns[i].releaseFunc = packs[i].Buy;
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		bool got = PresentManager.Instance().GetPresentGot(PresentType.SmallFish);
		shopItemBtns[0].gameObject.SetActive(!got);
		greyBtn.gameObject.SetActive(got);
		RefreshMenu();
	}

	/// <summary>
	/// Shows the player's fish.
	/// </summary>
	public override void RefreshMenu()
	{
		fishText.text = Database.Instance().player.GetFish().ToString();
	}

	public virtual void SetLoadingState(ShopNetworkState _state)
	{
		loading.SetActive(_state != ShopNetworkState.Success);
	}

	public virtual void LoadStoreEvent(string _msg)
	{
		storeText.text = _msg;
	}

	public virtual void TransactionCanceled()
	{
		RefreshMenu();
	}
}
