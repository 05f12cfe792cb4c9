/// <summary>
/// One ad location's counter: calls so far and how often an ad shows.
/// </summary>
[System.Serializable]
public class CBLocation
{
	public int showTimes;
	public int showRate;
}
