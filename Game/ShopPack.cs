using System;
using UnityEngine;
using Hash = Boo.Lang.Hash;

/// <summary>
/// A fish pack in the shop, sold for price (yuan). discountPrice, when set, is charged instead
/// while a discount pack is held, and the discount panel then sells this pack.
/// </summary>
[Serializable]
public class ShopPack : MonoBehaviour
{
	public exSpriteFont textPay;

	public exSprite iconGet;

	public exSprite graphics;

	public int fish;

	public int coins;

	public int stamina;

	public bool iap = true;

	public string price = "0";

	public string discountPrice = string.Empty;

	public string productName = string.Empty;

	public ShopIAPItem detail;

	public virtual void Awake()
	{
		RecoverFromDiscount();
	}

	public virtual void CheckDiscount()
	{
		if (ProfileManager.Instance().getDiscountCount() == 0 || discountPrice == string.Empty)
		{
			RecoverFromDiscount();
			return;
		}
		SetPrice(discountPrice);
		DiscountPanel discountPanel = MenuSystem.Instance().readyMenu.discountPanel;
		discountPanel.SetShopPack(this);
		discountPanel.SetDiscount(float.Parse(discountPrice), float.Parse(price));
	}

	public virtual void RecoverFromDiscount()
	{
		SetPrice(price);
	}

	public virtual void Buy()
	{
		detail.RequestDeal();
	}

	/// <summary>
	/// The one-time pack is the SmallFish present, sold once through the present flow.
	/// </summary>
	public virtual void BuyOnce()
	{
		PresentManager.Instance().GetPresent(PresentType.SmallFish);
	}

	private void SetPrice(string _price)
	{
		textPay.text = _price;
		detail = new ShopIAPItem();
		detail.SetProduct(new Hash
		{
			{ "type", "iapfish" },
			{ "fish", fish },
			{ "productname", productName },
			{ "price", _price },
			{ "sdkPrice", _price }
		});
	}
}
