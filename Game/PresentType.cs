/// <summary>
/// The one-time gifts; the value is the gift's index and bit in the claimed mask.
/// </summary>
public enum PresentType
{
	Free,
	Newbie,
	Cat,
	Luxury,
	Ship,
	Fish,
	SmallFish
}
