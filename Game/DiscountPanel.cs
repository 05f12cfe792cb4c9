/*
 * Presents a time-limited discount pack. ShowMenu opens only when ProfileManager reports at least
 * one discount; it records the first discount's end time for the Update countdown and shows the
 * ready menu's discount button. SetShopPack fills the prices, amount and icons from a ShopPack.
 * The buy button, wired in Start, sends that pack to ShopIAPItem as a purchase request.
 */
using UnityEngine;
using System;

using UniParseJSON;

[Serializable]
public class DiscountPanel : BasePanel {
	public ShopPack curPack;
	
	public CustomButton buyBtn;
	
	public exSpriteFont tBeforePrice;
	public exSpriteFont tNewPrice;
	public exSpriteFont tGet;
	public exSpriteFont tCountDown;
	
	public exSprite graphics;
	public exSprite iconGet;
	public exSprite iconBeforePay;
	public exSprite iconNewPay;
	
		
	public exSpriteFont textDiscount;
	
	private DateTime endTime;
	
	public GameObject cnObj;
	public GameObject globalObj;
	
	public override void  Start() 
	{
		base.Start();
		buyBtn.releaseFunc = ProcessBuy;
			
	}
	
	public override void ShowMenu()
	{
		ProfileManager profile = ProfileManager.Instance();
		
		// 如果没有折扣包，不弹出
		if(profile.getDiscountCount()==0){
			return;
		}
		
		this.endTime = (DateTime)profile.getDiscountEndTimeByIndex(0);
		base.ShowMenu();
		
		MenuSystem menu = MenuSystem.Instance();
		menu.readyMenu.discountBtn.gameObject.SetActive(true);
		
		globalObj.SetActive(false);
		cnObj.SetActive(true);
	}
	
	public virtual void SetDiscount(float _new,float _old)
	{
		// Percent off is the drop measured against the old price, e.g. old 40 and new 18 give 55,
		// shown as -55% after f0 rounds it to a whole number.
		float percentOff= (_old-_new)/_old*100;
		textDiscount.text = String.Format("-{0}%",percentOff.ToString("f0"));
	}
	
	
	public virtual void SetShopPack(ShopPack _shopPack)
	{
		this.curPack = _shopPack;

		tBeforePrice.text = 40.ToString();
		tNewPrice.text = 18.ToString();
		tGet.text = 1.ToString();
		
		// IAP packs hide both pay-currency icons.
		if(curPack.iap){
			iconBeforePay.gameObject.SetActive(false);
			iconNewPay.gameObject.SetActive(false);
		}else{  
			iconBeforePay.gameObject.SetActive(true);
			iconNewPay.gameObject.SetActive(true);
		}
		iconGet.SetSprite(curPack.iconGet.atlas,curPack.iconGet.index,true);
		
		graphics.SetSprite(curPack.graphics.atlas,curPack.graphics.index,true);
	}
	
	public virtual void ProcessBuy()
	{
		ShopIAPItem item = new ShopIAPItem();

        string txt = string.Format("{0}条鱼", curPack.fish);
        Boo.Lang.Hash hash = new Boo.Lang.Hash();
        hash.Add("cm", "CM_PAYCODE_PLACEHOLDER");
        hash.Add("unicom", "UNICOM_PAYCODE_PLACEHOLDER");
        hash.Add("telcom", "TELCOM_PAYCODE_PLACEHOLDER");
        hash.Add("telcomAlter", "TELCOM_ALTER_PAYCODE_PLACEHOLDER");
        // The pay codes keyed by cm, unicom, telcom and telcomAlter are sent as one JSON string in
        // the productid field.
        string productId = JSONHelper.JsonEncode(hash);

        string price = (curPack.detail.GetProduct()["sdkPrice"]).ToString();
        item.SetProduct(
            new Boo.Lang.Hash{
                {"type", "iapSpecialPackage"},
                {"fish", curPack.fish},
                {"coins", curPack.coins},
                {"cookies", curPack.stamina},
                {"productid", productId},
                {"productname", "限时特惠大礼包"},
                {"price", price}
            }
        );

        TransactionRecord r = item.RequestDeal();

	}
	
	public override void Update() 
	{
		// Only the Hours, Minutes and Seconds parts of the remaining span are passed to the
		// localized LimitIn format.
		TimeSpan timeLeft = endTime - DateTime.Now;
		string sLimit = Language.Get("LimitIn","Menu");
		tCountDown.text  = string.Format(sLimit, timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
	}
}
