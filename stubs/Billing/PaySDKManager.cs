// Stand-in for the payment SDK bridge (PaySDKManager): a pay request is answered at once. The
// player closes the pay view without paying (the transaction is cancelled) unless a test's own
// call has set Pays.
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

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
			Raise(validateCurrTransactionEvent);
			return;
		}
		Raise(userCloseViewEvent);
		Raise(cancelCurrTransactionEvent);
	}

	/// <summary>Calls the handlers, but not those of objects destroyed since they subscribed (the
	/// shop of a scene that is gone).</summary>
	static void Raise(Action e)
	{
		if (e == null)
		{
			return;
		}
		foreach (Action handler in e.GetInvocationList())
		{
			Object owner = handler.Target as Object;
			if (ReferenceEquals(owner, null) || owner != null)
			{
				handler();
			}
		}
	}
}
