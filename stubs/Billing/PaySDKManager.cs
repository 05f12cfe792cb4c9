// Stand-in for the payment SDK bridge (PaySDKManager): a pay request is answered at once. The
// player closes the pay view without paying (the transaction is cancelled) unless a test's own
// call has set Pays.
using System;
using System.Collections;
using UnityEngine;

public static class PaySDKManager
{
	/// <summary>Set only by a test: true makes every payment succeed. Default: unpaid.</summary>
	public static bool Pays;

	public static event Action userCloseViewEvent;
	public static event Action validateCurrTransactionEvent;
	public static event Action cancelCurrTransactionEvent;

	/// <summary>Asks the player to pay for the product (its "price" in yuan) and reports the result.</summary>
	public static void Pay(Hashtable _product)
	{
		Debug.Log("PaySDKManager pay " + _product["productname"] + " " + _product["price"] + (Pays ? ": paid" : ": closed unpaid"));
		if (Pays)
		{
			validateCurrTransactionEvent?.Invoke();
			return;
		}
		userCloseViewEvent?.Invoke();
		cancelCurrTransactionEvent?.Invoke();
	}
}
