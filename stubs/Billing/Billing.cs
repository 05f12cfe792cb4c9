// Stand-in for the carrier billing SDKs and the SIM (SmsBillingAndroid, PaySDK): the carrier comes
// from a setting, and PaySDK records that it was started.
public static class SmsBillingAndroid
{
	/// <summary>The SIM's carrier code (1, 2 or 3), set by the host or a test.</summary>
	public static int MobileType = 3;

	public static int GetMobileType()
	{
		return MobileType;
	}
}

public static class PaySDK
{
	public static int InitCount;

	public static void InitCMSDK()
	{
		InitCount++;
		UnityEngine.Debug.Log("PaySDK InitCMSDK");
	}
}
