/*
 * Runs the in-game shop. Each buy method builds a product table holding a type string, a display
 * name, a price and JSON-encoded billing codes, then hands it to a new ShopIAPItem to request a
 * deal. The pay SDK's events call back into PurchaseItemSuccess or PurchaseItemCancel, and both
 * act on curTransaction, the record that AddTransaction stores and appends to transactions. On
 * success the code branches on the product's type string to grant fish, stamina, upgrades, items
 * or packs, then marks the record Done with a timestamp and saves. Prices are strings that
 * InitPrice picks at Start from the mobile type, and both the buy methods and the text helpers
 * GetPrice and PurchaseMessage read them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Boo.Lang.Runtime;
using UnityEngine;
using Hash = Boo.Lang.Hash;

[Serializable]
public class ShopManager : MonoBehaviour
{
	/// <summary>
	/// Cache for the scene's ShopManager, filled lazily by Instance(); it is static and excluded
	/// from serialization, so it starts null each run until first looked up.
	/// </summary>
	[NonSerialized]
	private static ShopManager instance;

	/// <summary>
	/// The record that the SDK event handlers (success, cancel, failure) and RetryValidate act on;
	/// AddTransaction sets it, so it always refers to the most recently added deal.
	/// </summary>
	public TransactionRecord curTransaction;

	/// <summary>
	/// Every deal ever added, in insertion order; FirstBuy, the payment sum and the type lookup all
	/// scan it linearly and look only at records whose state is Done.
	/// </summary>
	public List<TransactionRecord> transactions;

	public string specialFishPrice;

	public CustomButton staminaFreeBtn;

	public CustomButton fishFreeBtn;

	public CustomButton coinsFreeBtn;

	public ShopPack[] shopPacks;

	public ShopPack specialPack;

	public bool gotPrice;

	public bool NotShowPurchaseMessage;

	/// <summary>
	/// Price strings, one per product, assigned in InitPrice by mobile type; for a type InitPrice
	/// does not handle they stay null, so GetPrice and the product tables carry null.
	/// </summary>
	private string resupplyItem_Price;

	private string restoreStamina_Price;

	private string presentNewbie_Price;

	private string presentCat_Price;

	private string presentLuxury_Price;

	private string presentShip_Price;

	private string presentFish_Price;

	private string presentSmallFish_Price;

	private string buyShip_Price;

	private string reborn_Price;

	private string catUpgradeToMax_Price;

	private string shipUpgradeToMax_Price;

	private string crazySlot_Price;

	private string infiniteStamina_Price;

	private bool iABIsAvailable;

	/// <summary>
	/// Runs when Unity creates the component, so specialFishPrice is never null even before any
	/// other setup.
	/// </summary>
	public ShopManager()
	{
		specialFishPrice = string.Empty;
	}

	/// <summary>
	/// Finds the component with FindObjectOfType on the first call only; later calls return the
	/// cached reference, so a destroyed and replaced ShopManager keeps being looked up only while
	/// the cache compares equal to null.
	/// </summary>
	public static ShopManager Instance()
	{
		if (instance == null)
		{
			instance = (ShopManager)UnityEngine.Object.FindObjectOfType(typeof(ShopManager));
		}
		return instance;
	}

	/// <summary>
	/// Subscribes this component's handlers to the static PaySDKManager events; the validate event
	/// routes to PurchaseItemSuccess and the cancel event to PurchaseItemCancel, so those two see
	/// every SDK outcome while enabled.
	/// </summary>
	public virtual void OnEnable()
	{
		PaySDKManager.userCloseViewEvent += UserCloseView;
		// Runs between the subscriptions, before the validate and cancel handlers are attached.
		ValidateAllTransactions();
		PaySDKManager.validateCurrTransactionEvent += PurchaseItemSuccess;
		PaySDKManager.cancelCurrTransactionEvent += PurchaseItemCancel;
	}

	public virtual void ReceiveProductInfoCallback(string _info)
	{
		MenuSystem.Instance().fishPanel.SetLoadingState(ShopNetworkState.Success);
	}

	public virtual void LoadStoreEvent(string _msg)
	{
		MenuSystem.Instance().fishPanel.LoadStoreEvent(_msg);
	}

	public virtual void TranactionCanceled()
	{
		DebugMgr.Log("shopmanager tranactioncanceled");
		MenuSystem.Instance().fishPanel.TransactionCanceled();
	}

	public virtual void OnDisable()
	{
		PaySDKManager.userCloseViewEvent -= UserCloseView;
	}

	public virtual void UpdateAdsOn()
	{
		if (FirstBuy())
		{
			Stats.Analytics.adsOn = true;
		}
		else
		{
			Stats.Analytics.adsOn = false;
		}
	}

	/// <summary>
	/// Prices are filled before the fish panel refresh, and the discount callback is registered
	/// before CheckSavedDiscount starts, so a check that completes immediately still reaches
	/// RefreshDiscountUI.
	/// </summary>
	public virtual void Start()
	{
		InitPrice();
		UpdateAdsOn();
		MenuSystem.Instance().fishPanel.RefreshMenu();
		ProfileManager.Instance().setDiscountCheckDoneCallback(RefreshDiscountUI);
		ProfileManager.Instance().CheckSavedDiscount();
	}

	/// <summary>
	/// Chooses one price table by the value GetMobileType returns; the three branches differ only
	/// in some entries, and a "0" entry is a real value, not a missing one.
	/// </summary>
	public virtual void InitPrice()
	{
		// GetMobileType is called again for each branch test, so each test reads the type afresh;
		// a value other than 1, 2 or 3 matches no branch and leaves all prices null.
		if (SmsBillingAndroid.GetMobileType() == 3)
		{
			resupplyItem_Price = "5";
			restoreStamina_Price = "0";
			presentNewbie_Price = "6";
			presentCat_Price = "20";
			presentLuxury_Price = "20";
			presentShip_Price = "20";
			presentFish_Price = "0";
			presentSmallFish_Price = "0.1";
			buyShip_Price = "0";
			reborn_Price = "2";
			catUpgradeToMax_Price = "20";
			shipUpgradeToMax_Price = "20";
			crazySlot_Price = "20";
			infiniteStamina_Price = "8";
		}
		else if (SmsBillingAndroid.GetMobileType() == 2)
		{
			resupplyItem_Price = "5";
			restoreStamina_Price = "0";
			presentNewbie_Price = "6";
			presentCat_Price = "15";
			presentLuxury_Price = "0";
			presentShip_Price = "0";
			presentFish_Price = "0";
			presentSmallFish_Price = "0.1";
			buyShip_Price = "0";
			reborn_Price = "2";
			catUpgradeToMax_Price = "15";
			shipUpgradeToMax_Price = "15";
			crazySlot_Price = "0";
			infiniteStamina_Price = "8";
		}
		else if (SmsBillingAndroid.GetMobileType() == 1)
		{
			resupplyItem_Price = "5";
			restoreStamina_Price = "0";
			presentNewbie_Price = "6";
			presentCat_Price = "20";
			presentLuxury_Price = "25";
			presentShip_Price = "30";
			presentFish_Price = "30";
			presentSmallFish_Price = "0.1";
			buyShip_Price = "30";
			reborn_Price = "2";
			catUpgradeToMax_Price = "20";
			shipUpgradeToMax_Price = "20";
			crazySlot_Price = "20";
			infiniteStamina_Price = "8";
		}
	}

	/// <summary>
	/// Discount-check callback: it updates the info menu and lets the special pack re-evaluate its
	/// discount display.
	/// </summary>
	public virtual void RefreshDiscountUI()
	{
		MenuSystem.Instance().infoMenu.GetDiscountCallback();
		specialPack.CheckDiscount();
	}

	/// <summary>
	/// Counterpart to RefreshDiscountUI that resets every pack in shopPacks rather than only the
	/// special pack.
	/// </summary>
	public virtual void RecoverFromDiscount()
	{
		MenuSystem.Instance().infoMenu.GetDiscountCallback();
		for (int i = 0; i < shopPacks.Length; i++)
		{
			shopPacks[i].RecoverFromDiscount();
		}
	}

	public virtual bool PlayerBought()
	{
		return !FirstBuy();
	}

	public virtual bool FirstBuy()
	{
		for (int i = 0; i < transactions.Count; i++)
		{
			if (transactions[i].state == TransactionState.Done)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Sums sdkPrice over Done records whose success time lies within both bounds inclusive; for
	/// example two Done records at prices "6" and "20", one inside the window, give 6.
	/// </summary>
	public virtual float GetAddUpPaymentInSomeTime(DateTime _startTime, DateTime _endTime)
	{
		float total = 0f;
		for (int i = 0; i < transactions.Count; i++)
		{
			if (transactions[i].state == TransactionState.Done)
			{
				Debug.Log(transactions[i].purchaseSuccessTime);
				// purchaseSuccessTime is written with DateTime.Now.ToString() in
				// PurchaseItemSuccess, and DateTime.Parse reads it back in the current culture; a
				// string that does not parse throws here.
				DateTime dateTime = DateTime.Parse(transactions[i].purchaseSuccessTime);
				// Records with a null or empty sdkPrice are skipped, but a non-numeric sdkPrice
				// reaches float.Parse and throws.
				if (dateTime >= _startTime && dateTime <= _endTime && transactions[i].sdkPrice != null && transactions[i].sdkPrice != string.Empty)
				{
					total += float.Parse(transactions[i].sdkPrice);
				}
			}
		}
		return total;
	}

	public virtual void UserCloseView()
	{
	}

	/// <summary>
	/// Foreground validation of curTransaction with no delay and automatic retry enabled.
	/// </summary>
	public virtual void ValidateCurrTransaction()
	{
		StartCoroutine(ValidateTransaction(curTransaction, true, 0f, true));
	}

	/// <summary>
	/// Resets the current record to NotDeal and saves; with no current record it does nothing.
	/// </summary>
	public virtual void CancelCurrTransaction()
	{
		if (!RuntimeServices.EqualityOperator(curTransaction, null))
		{
			curTransaction.state = TransactionState.NotDeal;
			Database.Instance().Save();
		}
	}

	/// <summary>
	/// Makes the new record current before saving, so the SDK callbacks that follow act on this
	/// record.
	/// </summary>
	public virtual void AddTransaction(TransactionRecord _tr)
	{
		curTransaction = _tr;
		transactions.Add(_tr);
		Database.Instance().Save();
	}

	/// <summary>
	/// Callback behind the retry tip messages: it revalidates curTransaction in the foreground,
	/// with no delay and no automatic retry, so each press makes exactly one request.
	/// </summary>
	public virtual void RetryValidate()
	{
		StartCoroutine(ValidateTransaction(curTransaction, false, 0f, false));
	}

	/// <summary>
	/// Reached through SendMessage from a failed validation; the record's requestCount is raised
	/// only after an HTTP 200 reply, so non-200 replies never lead here.
	/// </summary>
	public virtual void AutoRetryValidate(TransactionRecord _transaction)
	{
		// Requests 0 to 3 retry in the background after 5 seconds; once requestCount reaches 4 the
		// loop stops and the player is offered a manual retry instead.
		if (_transaction.requestCount < 4)
		{
			StartCoroutine(ValidateTransaction(_transaction, true, 5f, true));
			return;
		}
		// The manual retry button calls RetryValidate, which validates curTransaction rather than
		// the record passed in here.
		MessageManager messageManager = MessageManager.Instance();
		string message = Language.Get("Message", "Menu");
		string format = Language.Get("ValidateRetryTip", "Tip");
		messageManager.AddMessage(message, string.Format(format, _transaction.dealID), RetryValidate);
	}

	/// <summary>
	/// True only if some record of the given type has state Done; the type value from the product
	/// table is compared with the runtime's equality operator.
	/// </summary>
	public virtual bool GetTransactionStateByType(string _type)
	{
		for (int i = 0; i < transactions.Count; i++)
		{
			object productType = transactions[i].detail.GetProduct()["type"];
			if (RuntimeServices.EqualityOperator(productType, _type) && transactions[i].state == TransactionState.Done)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Handler for the SDK's validate event, and so the point where paid goods are granted; with no
	/// current record it returns before touching anything.
	/// </summary>
	public virtual void PurchaseItemSuccess()
	{
		if (RuntimeServices.EqualityOperator(curTransaction, null))
		{
			return;
		}
		AudioManager audioManager = AudioManager.Instance();
		MenuSystem menuSystem = MenuSystem.Instance();
		string unitText = Language.Get("fish", "Menu");
		string tipFormat = null;
		float priceValue = 0f;
		// The price may be stored as a non-string, so it is coerced to string first; if TryParse
		// fails, priceValue stays 0 and analytics records 0.
		object priceObject = curTransaction.detail.GetProduct()["price"];
		if (!(priceObject is string))
		{
			priceObject = RuntimeServices.Coerce(priceObject, typeof(string));
		}
		float.TryParse((string)priceObject, out priceValue);
		// Analytics errors are only logged, so a failure here cannot stop the goods below from
		// being granted.
		try
		{
			double price = priceValue;
			int itemCount = 0;
			object productName = curTransaction.detail.GetProduct()["productname"];
			if (!(productName is string))
			{
				productName = RuntimeServices.Coerce(productName, typeof(string));
			}
			Stats.Analytics.iap(price, itemCount, (string)productName, 1, priceValue);
			Debug.Log(curTransaction.detail.GetProduct()["productname"]);
		}
		catch (Exception exception)
		{
			Debug.LogWarning(exception);
		}
		// Goods are granted by matching the product's type string against the literals the buy
		// methods put in their tables; a type with no matching branch grants nothing and leaves
		// the record's state unchanged.
		bool typeNotFound = false;
		Hashtable product = curTransaction.detail.GetProduct();
		Debug.Log("switch(curTransDetailHash[type])");
		object productType = product["type"];
		if (RuntimeServices.EqualityOperator(productType, "iapfish"))
		{
			int fishCount = RuntimeServices.UnboxInt32(product["fish"]);
			Database.Instance().AddFish(curTransaction.fish);
			audioManager.PlaySound(audioManager.upgradeClip);
			tipFormat = Language.Get("BuySucessTip", "Tip");
			MessageManager messageManager = MessageManager.Instance();
			string message = Language.Get("Message", "Menu");
			messageManager.AddMessage(message, string.Format(tipFormat, curTransaction.fish, unitText));
			Debug.Log("Type:iapfish");
		}
		else if (RuntimeServices.EqualityOperator(productType, "iapcookies"))
		{
			unitText = Language.Get("cookies", "Menu");
			tipFormat = Language.Get("BuySucessTip", "Tip");
			int amount = RuntimeServices.UnboxInt32(curTransaction.detail.GetProduct()["cookies"]);
			Database.Instance().AddStamina(amount);
			audioManager.PlaySound(audioManager.upgradeClip);
			MessageManager messageManager2 = MessageManager.Instance();
			string message2 = Language.Get("Message", "Menu");
			messageManager2.AddMessage(message2, string.Format(tipFormat, amount, unitText));
			Debug.Log("Type:iapcookies");
		}
		else if (RuntimeServices.EqualityOperator(productType, "iapupgradecats"))
		{
			WeaponType weaponType = (WeaponType)curTransaction.detail.GetProduct()["cat"];
			menuSystem.catUpgradeMenu.UpgradeCatToMax(weaponType);
			Debug.Log("Type:iapupgradecats");
		}
		else if (RuntimeServices.EqualityOperator(productType, "iapupgradeship"))
		{
			int shipID = RuntimeServices.UnboxInt32(curTransaction.detail.GetProduct()["ship"]);
			menuSystem.shipUpgradeMenu.UpgradeToFull(shipID);
			Debug.Log("Type:iapupgradeship");
		}
		else if (RuntimeServices.EqualityOperator(productType, "iapreborn"))
		{
			PlayerController.Instance().Reborn();
			Debug.Log("Type:iapreborn");
		}
		else if (RuntimeServices.EqualityOperator(productType, "iapbuyship"))
		{
			// Ship ID 100005 is marked bought, made the current ship, and the ready menu's ship
			// board reloads it.
			int shipID = 100005;
			ShipData shipByID = Database.Instance().GetShipByID(shipID);
			shipByID.itemState = ItemState.Bought;
			MenuSystem.Instance().slotPanel.ShowNewShip(5);
			Database.Instance().player.curShip = shipID;
			MenuSystem.Instance().readyMenu.shipSelectBoard.GetShip();
			AudioManager.Instance().PlaySound(audioManager.upgradeClip);
			Debug.Log("Type:iapbuyship");
		}
		else if (RuntimeServices.EqualityOperator(productType, "iapslotcat"))
		{
			MenuSystem.Instance().catSlotMenu.PerformCrazySlot();
			Debug.Log("Type:iapslotcat");
		}
		else if (RuntimeServices.EqualityOperator(productType, "iapitems"))
		{
			// Each resupply purchase adds a fixed 5 of the named item, looked up in the database
			// by the itemname stored in the product table.
			int itemAmount = 5;
			object itemNameObject = curTransaction.detail.GetProduct()["itemname"];
			if (!(itemNameObject is string))
			{
				itemNameObject = RuntimeServices.Coerce(itemNameObject, typeof(string));
			}
			string itemName = (string)itemNameObject;
			ItemManager.Instance().AddItemToBag(Database.Instance().GetItemData(itemName).item, itemAmount);
			// Purchase, failure and cancel all resume the game for iapitems purchases, so the game
			// continues whichever way the deal ends.
			GameManager.Instance().GameResumeWithoutMenu();
			Debug.Log("Type:iapitems");
		}
		else if (RuntimeServices.EqualityOperator(productType, "iapSpecialPackage"))
		{
			int packIndex = RuntimeServices.UnboxInt32(curTransaction.detail.GetProduct()["packIndex"]);
			PresentManager.Instance().PresentGot((PresentType)packIndex);
			Debug.Log("Type:iapSpecialPackage");
		}
		else if (RuntimeServices.EqualityOperator(productType, "iapinfinitestamina"))
		{
			Database.Instance().player.infiniteStamina = true;
			Database.Instance().Save();
			menuSystem.staminaPanel.RefreshMenu();
			menuSystem.infoMenu.UpdateStaminaText();
		}
		else
		{
			typeNotFound = true;
		}
		// Only a granted purchase is stamped: its state becomes Done and its success time set,
		// which makes it count for FirstBuy and for GetAddUpPaymentInSomeTime.
		if (typeNotFound)
		{
			DebugMgr.LogError("ShopManager Transaction Failed Type Not Found");
		}
		else
		{
			curTransaction.state = TransactionState.Done;
			curTransaction.purchaseSuccessTime = DateTime.Now.ToString();
			Database.Instance().Save();
		}
		Debug.Log("PurchaseItemSuccess end");
	}

	/// <summary>
	/// Undoes the in-game pause the purchase caused (the reborn countdown or the item menu), tells
	/// the player the payment failed, and returns the record to NotDeal.
	/// </summary>
	public virtual void PurchaseItemFailed()
	{
		if (RuntimeServices.EqualityOperator(curTransaction.detail.GetProduct()["type"], "iapreborn"))
		{
			PlayerController.Instance().ResumeCountDown();
		}
		if (RuntimeServices.EqualityOperator(curTransaction.detail.GetProduct()["type"], "iapitems"))
		{
			GameManager.Instance().GameResumeWithoutMenu();
		}
		MessageManager messageManager = MessageManager.Instance();
		string message = Language.Get("Message", "Menu");
		string message2 = Language.Get("PayFailedTip", "Tip");
		messageManager.AddMessage(message, message2);
		curTransaction.state = TransactionState.NotDeal;
		Database.Instance().Save();
	}

	/// <summary>
	/// Same as PurchaseItemFailed but without any message to the player.
	/// </summary>
	public virtual void PurchaseItemCancel()
	{
		if (RuntimeServices.EqualityOperator(curTransaction.detail.GetProduct()["type"], "iapreborn"))
		{
			PlayerController.Instance().ResumeCountDown();
		}
		if (RuntimeServices.EqualityOperator(curTransaction.detail.GetProduct()["type"], "iapitems"))
		{
			GameManager.Instance().GameResumeWithoutMenu();
		}
		curTransaction.state = TransactionState.NotDeal;
		Database.Instance().Save();
	}

	/// <summary>
	/// Coroutine that checks a fish purchase with the server and grants it. _background hides the
	/// waiting panel and the error messages, _delay postpones the request, and _autoRetry enables
	/// the AutoRetryValidate loop.
	/// </summary>
	public virtual IEnumerator ValidateTransaction(TransactionRecord _transaction, bool _background, float _delay, bool _autoRetry)
	{
		AudioManager audioManager = AudioManager.Instance();
		MenuSystem menuSystem = MenuSystem.Instance();
		float fishAmount = 0f;
		if (RuntimeServices.EqualityOperator(_transaction, null))
		{
			yield break;
		}
		Debug.Log("a");
		// Only iapfish records are validated here; any other type ends the coroutine at once.
		if (!RuntimeServices.EqualityOperator(_transaction.detail.GetProduct()["type"], "iapfish"))
		{
			yield break;
		}
		string tipFormat = Language.Get("BuySucessTip", "Tip");
		string fishText = Language.Get("fish", "Menu");
		if (_transaction.state != TransactionState.Todo)
		{
			yield break;
		}
		Debug.Log(string.Format("validating record {0}...", _transaction.dealID));
		string url = string.Format("https://validation.example/?coco_req=req_tra_res&&param_tn={0}", _transaction.dealID);
		HTTP.Request request = new HTTP.Request("GET", url);
		if (!_background)
		{
			menuSystem.waitingPanel.ShowMenu();
		}
		// The wait takes place after the waiting panel is shown, so a foreground call with a delay
		// shows the panel for the whole wait.
		yield return new WaitForSeconds(_delay);
		// The completion callback is empty; completion is detected instead by polling isDone once
		// per frame below.
		request.Send(delegate(HTTP.Request _request)
		{
		});
		while (!request.isDone)
		{
			yield return null;
		}
		int status = request.response.status;
		string responseText = request.response.Text.Trim();
		if (!_background)
		{
			menuSystem.waitingPanel.HideMenu();
		}
		// A non-200 reply ends the coroutine without raising requestCount, saving or scheduling an
		// automatic retry; only a foreground call offers the manual retry.
		if (status != 200)
		{
			if (!_background)
			{
				MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(Language.Get("NetworkErrorTip", "Tip"), status));
				MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(Language.Get("ValidateRetryTip", "Tip"), _transaction.dealID), RetryValidate);
			}
			yield break;
		}
		// Counted for every 200 reply, successful or not, and this count drives the limit of four
		// in AutoRetryValidate.
		_transaction.AddRequestCount();
		if (responseText == "success")
		{
			if (_transaction.state == TransactionState.Todo)
			{
				Database.Instance().AddFish(_transaction.fish);
				audioManager.PlaySound(audioManager.upgradeClip);
				MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(tipFormat, fishText, _transaction.detail.GetProduct()["fish"]));
				object fishObject = _transaction.detail.GetProduct()["fish"];
				if (!(fishObject is string))
				{
					fishObject = RuntimeServices.Coerce(fishObject, typeof(string));
				}
				float.TryParse((string)fishObject, out fishAmount);
				double price = fishAmount;
				int itemCount = 0;
				object productName = _transaction.detail.GetProduct()["productname"];
				if (!(productName is string))
				{
					productName = RuntimeServices.Coerce(productName, typeof(string));
				}
				Stats.Analytics.iap(price, itemCount, (string)productName, RuntimeServices.UnboxInt32(_transaction.detail.GetProduct()["fish"]), fishAmount);
				_transaction.state = TransactionState.Done;
				Database.Instance().Save();
				MenuSystem.Instance().fishPanel.RefreshMenu();
			}
		}
		else
		{
			// Any reply text other than exactly "success", after trimming, counts as a failed
			// validation.
			if (!_background)
			{
				audioManager.PlaySound(audioManager.errorClip);
				MessageManager.Instance().AddMessage(Language.Get("Message", "Menu"), string.Format(Language.Get("ValidateRetryTip", "Tip"), _transaction.dealID), RetryValidate);
			}
			// SendMessage calls AutoRetryValidate by name on this GameObject, which starts a new
			// coroutine, so the retries form a chain rather than a loop inside this one.
			if (_autoRetry)
			{
				Debug.Log("AutoRetry");
				gameObject.SendMessage("AutoRetryValidate", _transaction);
			}
			Debug.Log(string.Format("result: {0} FAILD", _transaction.dealID));
			Database.Instance().Save();
		}
	}

	/// <summary>
	/// Builds an ID from 8 bytes of cryptographic randomness read as a 64-bit integer.
	/// </summary>
	public virtual string GetRandomID()
	{
		byte[] array = new byte[8];
		new RNGCryptoServiceProvider().GetBytes(array);
		// The absolute value is taken through a float and cast back to long, so the resulting
		// string is never negative.
		return ((long)Mathf.Abs((float)BitConverter.ToInt64(array, 0))).ToString();
	}

	public virtual void ValidateAllTransactions()
	{
	}

	/// <summary>
	/// Every buy method follows this pattern: build the per-channel billing code table, JSON-encode
	/// it as productid, add the type, name and price, then SetProduct and RequestDeal on a fresh
	/// ShopIAPItem.
	/// </summary>
	public virtual void BuyItem(string _itemName)
	{
		ShopIAPItem shopIAPItem = new ShopIAPItem();
		Hash billingCodes = new Hash
		{
			{ "cm", "001" },
			{ "unicom", "008" },
			{ "telcom", "TOOL11" },
			{ "telcomAlter", "136473" },
			{ "xiaomi", "buchong" }
		};
		// The encoded billing table travels inside the product as one string under productid.
		string productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes);
		Hash product = new Hash
		{
			{ "type", "iapitems" },
			{ "itemname", _itemName },
			{ "productname", "补充" },
			{ "price", resupplyItem_Price },
			{ "productid", productId }
		};
		shopIAPItem.SetProduct(product);
		shopIAPItem.RequestDeal();
	}

	public virtual void RestoreStamina()
	{
		ShopIAPItem shopIAPItem = new ShopIAPItem();
		Hash billingCodes = new Hash
		{
			{ "cm", "010" },
			{ "unicom", "010" },
			{ "telcom", "137378" },
			{ "telcomAlter", "136479" }
		};
		string productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes);
		Hash product = new Hash
		{
			{ "type", "iapcookies" },
			{ "cookies", 5 },
			{ "productname", "立即补满" },
			{ "price", restoreStamina_Price },
			{ "productid", productId }
		};
		shopIAPItem.SetProduct(product);
		shopIAPItem.RequestDeal();
	}

	public virtual void BuyFishPack(int _fish)
	{
	}

	/// <summary>
	/// Indices 1 to 6 each set their own product, and the packIndex stored in it later becomes the
	/// PresentType that PurchaseItemSuccess grants.
	/// </summary>
	public virtual void BuySpecialPack(int _packIndex)
	{
		ShopIAPItem shopIAPItem = new ShopIAPItem();
		string productId = null;
		if (_packIndex == 1)
		{
			Hash billingCodes = new Hash
			{
				{ "cm", "012" },
				{ "unicom", "007" },
				{ "telcom", "TOOL10" },
				{ "telcomAlter", "5162712" },
				{ "xiaomi", "xinshoudalibao" }
			};
			productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes);
			Hash product = new Hash
			{
				{ "type", "iapSpecialPackage" },
				{ "packIndex", _packIndex },
				{ "productname", "新手大礼包" },
				{ "price", presentNewbie_Price },
				{ "productid", productId }
			};
			shopIAPItem.SetProduct(product);
		}
		else if (_packIndex == 2)
		{
			Hash billingCodes2 = new Hash
			{
				{ "cm", "009" },
				{ "unicom", "002" },
				{ "telcom", "TOOL5" },
				{ "telcomAlter", "5162713" },
				{ "xiaomi", "maomilibao" }
			};
			productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes2);
			Hash product2 = new Hash
			{
				{ "type", "iapSpecialPackage" },
				{ "packIndex", _packIndex },
				{ "productname", "猫咪礼包" },
				{ "price", presentCat_Price },
				{ "productid", productId }
			};
			shopIAPItem.SetProduct(product2);
		}
		else if (_packIndex == 3)
		{
			Hash billingCodes3 = new Hash
			{
				{ "cm", "006" },
				{ "unicom", "020" },
				{ "telcom", "TOOL3" },
				{ "telcomAlter", "5162714" },
				{ "xiaomi", "haohualibao" }
			};
			productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes3);
			Hash product3 = new Hash
			{
				{ "type", "iapSpecialPackage" },
				{ "packIndex", _packIndex },
				{ "productname", "豪华礼包" },
				{ "price", presentLuxury_Price },
				{ "productid", productId }
			};
			shopIAPItem.SetProduct(product3);
		}
		else if (_packIndex == 4)
		{
			Hash billingCodes4 = new Hash
			{
				{ "cm", "004" },
				{ "unicom", "021" },
				{ "telcom", "TOOL1" },
				{ "telcomAlter", "5162715" },
				{ "xiaomi", "feichuanlibao" }
			};
			productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes4);
			Hash product4 = new Hash
			{
				{ "type", "iapSpecialPackage" },
				{ "packIndex", _packIndex },
				{ "productname", "飞船礼包" },
				{ "price", presentShip_Price },
				{ "productid", productId }
			};
			shopIAPItem.SetProduct(product4);
		}
		else if (_packIndex == 5)
		{
			Hash billingCodes5 = new Hash
			{
				{ "cm", "002" },
				{ "unicom", "022" },
				{ "telcom", "5162731" },
				{ "telcomAlter", "5162716" },
				{ "xiaomi", "chaozhiyulibao" }
			};
			productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes5);
			Hash product5 = new Hash
			{
				{ "type", "iapSpecialPackage" },
				{ "packIndex", _packIndex },
				{ "productname", "超值鱼礼包" },
				{ "price", presentFish_Price },
				{ "productid", productId }
			};
			shopIAPItem.SetProduct(product5);
		}
		else if (_packIndex == 6)
		{
			Hash billingCodes6 = new Hash
			{
				{ "cm", "011" },
				{ "unicom", "010" },
				{ "telcom", "TOOL13" },
				{ "telcomAlter", "5162716" },
				{ "xiaomi", "xiaomaoyulibao" }
			};
			productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes6);
			Hash product6 = new Hash
			{
				{ "type", "iapSpecialPackage" },
				{ "packIndex", _packIndex },
				{ "productname", "小猫鱼礼包" },
				{ "price", presentSmallFish_Price },
				{ "productid", productId }
			};
			shopIAPItem.SetProduct(product6);
		}
		// Runs for every index; for an index outside 1 to 6 no product has been set before the
		// deal is requested.
		shopIAPItem.RequestDeal();
	}

	public virtual void BuyShip()
	{
		ShopIAPItem shopIAPItem = new ShopIAPItem();
		Hash billingCodes = new Hash
		{
			{ "cm", "007" },
			{ "unicom", "023" },
			{ "telcom", "5162732" },
			{ "telcomAlter", "5162717" },
			{ "xiaomi", "huode" }
		};
		string productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes);
		Hash product = new Hash
		{
			{ "type", "iapbuyship" },
			{ "productname", "获得" },
			{ "price", buyShip_Price },
			{ "productid", productId }
		};
		shopIAPItem.SetProduct(product);
		shopIAPItem.RequestDeal();
	}

	public virtual void Reborn()
	{
		ShopIAPItem shopIAPItem = new ShopIAPItem();
		Hash billingCodes = new Hash
		{
			{ "cm", "014" },
			{ "unicom", "009" },
			{ "telcom", "TOOL12" },
			{ "telcomAlter", "5162718" },
			{ "xiaomi", "yuandifuhuo" }
		};
		string productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes);
		Hash product = new Hash
		{
			{ "type", "iapreborn" },
			{ "productname", "原地复活" },
			{ "price", reborn_Price },
			{ "productid", productId }
		};
		shopIAPItem.SetProduct(product);
		shopIAPItem.RequestDeal();
	}

	/// <summary>
	/// The weapon type is stored as an int under "cat" and cast back to WeaponType when the
	/// purchase succeeds.
	/// </summary>
	public virtual void UpgradeCatToMax(WeaponType _weaponType)
	{
		ShopIAPItem shopIAPItem = new ShopIAPItem();
		int cat = (int)_weaponType;
		Hash billingCodes = new Hash
		{
			{ "cm", "013" },
			{ "unicom", "003" },
			{ "telcom", "TOOL6" },
			{ "telcomAlter", "5162719" },
			{ "xiaomi", "yijianmanji" }
		};
		string productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes);
		Hash product = new Hash
		{
			{ "type", "iapupgradecats" },
			{ "cat", cat },
			{ "productname", "一键升满" },
			{ "price", catUpgradeToMax_Price },
			{ "productid", productId }
		};
		shopIAPItem.SetProduct(product);
		shopIAPItem.RequestDeal();
	}

	public virtual void CrazySlotCat()
	{
		ShopIAPItem shopIAPItem = new ShopIAPItem();
		Hash billingCodes = new Hash
		{
			{ "cm", "005" },
			{ "unicom", "026" },
			{ "telcom", "TOOL4" },
			{ "telcomAlter", "5162720" },
			{ "xiaomi", "fengkuangchou" }
		};
		string productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes);
		Hash product = new Hash
		{
			{ "type", "iapslotcat" },
			{ "productname", "疯狂抽" },
			{ "price", crazySlot_Price },
			{ "productid", productId }
		};
		shopIAPItem.SetProduct(product);
		shopIAPItem.RequestDeal();
	}

	public virtual void UpgradeShipToMax(int _shipID)
	{
		ShopIAPItem shopIAPItem = new ShopIAPItem();
		Hash billingCodes = new Hash
		{
			{ "cm", "013" },
			{ "unicom", "003" },
			{ "telcom", "TOOL6" },
			{ "telcomAlter", "5162721" },
			{ "xiaomi", "yijianmanji" }
		};
		string productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes);
		Hash product = new Hash
		{
			{ "type", "iapupgradeship" },
			{ "ship", _shipID },
			{ "productname", "一键满级" },
			{ "price", shipUpgradeToMax_Price },
			{ "productid", productId }
		};
		shopIAPItem.SetProduct(product);
		shopIAPItem.RequestDeal();
	}

	public virtual void InfiniteStamina()
	{
		ShopIAPItem shopIAPItem = new ShopIAPItem();
		Hash billingCodes = new Hash
		{
			{ "cm", "015" },
			{ "unicom", "005" },
			{ "telcom", "TOOL8" },
			{ "telcomAlter", "5162721" },
			{ "xiaomi", "wuxiannengliangbinggan" }
		};
		string productId = UniParseJSON.JSONHelper.JsonEncode(billingCodes);
		Hash product = new Hash
		{
			{ "type", "iapinfinitestamina" },
			{ "productname", "无限能量饼干" },
			{ "price", infiniteStamina_Price },
			{ "productid", productId }
		};
		shopIAPItem.SetProduct(product);
		shopIAPItem.RequestDeal();
	}

	/// <summary>
	/// Maps a UI product key to its price string; unknown keys return an empty string, and for
	/// example with mobile type 2, "PresentCat" returns "15".
	/// </summary>
	public virtual string GetPrice(string _product)
	{
		string result = string.Empty;
		switch (_product)
		{
		case "ShipUpgradeToMax":
			result = shipUpgradeToMax_Price;
			break;
		case "CatUpgradeToMax":
			result = catUpgradeToMax_Price;
			break;
		case "ResupplyStamina":
			result = restoreStamina_Price;
			break;
		case "GetShip6":
			result = buyShip_Price;
			break;
		case "ResupplyItem":
			result = resupplyItem_Price;
			break;
		case "CrazySlot":
			result = crazySlot_Price;
			break;
		case "Continue":
			result = reborn_Price;
			break;
		case "InfiniteStamina":
			result = infiniteStamina_Price;
			break;
		case "PresentNewbie":
			result = presentNewbie_Price;
			break;
		case "PresentCat":
			result = presentCat_Price;
			break;
		case "PresentLuxury":
			result = presentLuxury_Price;
			break;
		case "PresentShip":
			result = presentShip_Price;
			break;
		case "PresentFish":
			result = presentFish_Price;
			break;
		case "PresentSmallFish":
			result = presentSmallFish_Price;
			break;
		// Fish3 has no price field and takes whatever the third shop pack's pay label shows, so
		// shopPacks needs at least three entries.
		case "Fish3":
			result = shopPacks[2].textPay.text;
			break;
		}
		return result;
	}

	/// <summary>
	/// Fills the confirmation template with a price and a display name; for example "Continue" with
	/// reborn price "2" puts "2" into placeholder {0}.
	/// </summary>
	public virtual string PurchaseMessage(string _product)
	{
		// The Present keys here are numbered ("Present1" and up) while GetPrice uses named keys,
		// so the two methods take different key strings for the same packs.
		string text = "您即将跳转到支付界面，购买价值为{0}元的商品:“{1}”，是否确认？";
		switch (_product)
		{
		case "ShipUpgradeToMax":
			text = string.Format(text, shipUpgradeToMax_Price, "一键升满");
			break;
		case "CatUpgradeToMax":
			text = string.Format(text, catUpgradeToMax_Price, "一键升满");
			break;
		case "ResupplyStamina":
			text = string.Format(text, restoreStamina_Price, "立即补满");
			break;
		case "GetShip6":
			text = string.Format(text, buyShip_Price, "获得");
			break;
		case "ResupplyItem":
			text = string.Format(text, resupplyItem_Price, "补充");
			break;
		case "CrazySlot":
			text = string.Format(text, crazySlot_Price, "疯狂抽");
			break;
		case "Continue":
			text = string.Format(text, reborn_Price, "原地复活");
			break;
		case "InfiniteStamina":
			text = string.Format(text, infiniteStamina_Price, "无限能量饼干");
			break;
		case "Present1":
			text = string.Format(text, presentNewbie_Price, "新手礼包");
			break;
		case "Present2":
			text = string.Format(text, presentCat_Price, "猫咪礼包");
			break;
		case "Present3":
			text = string.Format(text, presentLuxury_Price, "豪华礼包");
			break;
		case "Present4":
			text = string.Format(text, presentShip_Price, "飞船礼包");
			break;
		case "Present5":
			text = string.Format(text, presentFish_Price, "鱼礼包");
			break;
		case "Fish1":
			text = string.Format(text, presentSmallFish_Price, "小猫鱼礼包");
			break;
		// Fish2 to Fish4 read prices from the pay labels of shopPacks[1] to shopPacks[3], so those
		// indices must exist whenever these keys are used.
		case "Fish2":
			text = string.Format(text, shopPacks[1].textPay.text, "秋刀鱼礼包");
			break;
		case "Fish3":
			text = string.Format(text, shopPacks[2].textPay.text, "鲷鱼礼包");
			break;
		case "Fish4":
			text = string.Format(text, shopPacks[3].textPay.text, "剑鱼礼包");
			break;
		}
		return text;
	}

	/// <summary>
	/// Returns the stored flag as is; nothing in this class assigns it.
	/// </summary>
	public virtual bool GooglePlayIABIsAvailable()
	{
		return iABIsAvailable;
	}
}
