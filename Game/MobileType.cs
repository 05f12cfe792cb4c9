/// <summary>
/// The SIM's carrier, as SmsBillingAndroid.GetMobileType() reports it.
/// </summary>
public enum MobileType
{
	China_Unicom = 1,
	China_Telecom = 2,
	China_Mobile = 3
}
