using System;
using System.Collections;
using Boo.Lang.Runtime;

/// <summary>
/// A product sold for money: its table holds "type", "productname", "price" (yuan), "productid"
/// and the type's own keys ("fish", "cat", "ship", ...).
/// </summary>
[Serializable]
public class ShopIAPItem
{
	public Hashtable product;

	public virtual void SetProduct(Hashtable _product)
	{
		product = _product;
	}

	public virtual Hashtable GetProduct()
	{
		return product;
	}

	/// <summary>
	/// Records the deal as the shop's current transaction and asks billing to pay; the shop grants
	/// it when billing reports it paid.
	/// </summary>
	public virtual TransactionRecord RequestDeal()
	{
		TransactionRecord record = new TransactionRecord();
		record.state = TransactionState.Todo;
		record.dealID = ShopManager.Instance().GetRandomID();
		record.detail = this;
		record.sdkPrice = product["price"] as string;
		if (product.Contains("fish"))
		{
			record.fish = RuntimeServices.UnboxInt32(product["fish"]);
		}
		ShopManager.Instance().AddTransaction(record);
		PaySDKManager.Pay(product);
		return record;
	}
}
