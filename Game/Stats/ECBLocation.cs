namespace Stats
{
	/// <summary>
	/// Ad locations; each value indexes Analytics.locationsToCache.
	/// </summary>
	public enum ECBLocation
	{
		advertisement
	}
}
