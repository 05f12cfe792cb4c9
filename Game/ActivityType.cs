/// <summary>
/// The server's activity kinds, in the order of the activity panel's detail pages.
/// </summary>
public enum ActivityType
{
	AddUpPayment,
	FinancialPlan,
	LuckyCatSlot,
	DoubleExperience,
	EveryDayLogin,
	Invalid = 99
}
