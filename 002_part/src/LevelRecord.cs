using System.Collections;

/// <summary>
/// A finished level: cat name to level and ship id to level.
/// </summary>
public class LevelRecord
{
	public Hashtable catConfig = new Hashtable();
	public Hashtable shipConfig = new Hashtable();
}
