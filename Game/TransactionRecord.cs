using System;

/// <summary>
/// Todo: asked for and not yet confirmed; Done: paid and granted; NotDeal: cancelled or failed.
/// </summary>
public enum TransactionState
{
	Todo,
	Done,
	NotDeal
}

/// <summary>
/// One purchase request, kept in ShopManager.transactions and saved with the player's data.
/// </summary>
[Serializable]
public class TransactionRecord
{
	public TransactionState state;

	public string dealID;

	public string purchaseSuccessTime;

	/// <summary>The price charged, in yuan.</summary>
	public string sdkPrice;

	public int requestCount;

	/// <summary>Fish the purchase grants.</summary>
	public int fish;

	public ShopIAPItem detail;

	public virtual void AddRequestCount()
	{
		requestCount++;
	}
}
