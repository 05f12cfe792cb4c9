/// <summary>
/// Builds a sample table of four identical payment tiers in the addupPayment_0N shape that
/// UpdateActivityInfo reads, and logs it as JSON without storing it.
/// </summary>
[System.Serializable]
public class GenerateActivityInfo {
	
	public GenerateActivityInfo ()
	{
		int i = 0;
		System.Collections.Hashtable addupPayments = new System.Collections.Hashtable ();
		i = 0;
		while ((i < 4)) {
			System.Collections.Hashtable addupInfo = new System.Collections.Hashtable ();
			addupInfo ["pay"] = 2;
			addupInfo ["item_01"] = "ITEM_0";
			addupInfo ["num_01"] = 1;
			addupInfo ["item_02"] = "ITEM_2";
			addupInfo ["num_02"] = 2;
			string key = ("addupPayment_0" + (i + 1).ToString ());
			addupPayments [key] = addupInfo;
			// Logged inside the loop, so each log shows one more tier than the last.
			UnityEngine.Debug.Log (UniParseJSON.JSONHelper.JsonEncode (addupPayments));
			i += 1;
		}
	}
}
