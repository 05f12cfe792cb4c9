using System.Collections;

/// <summary>
/// A finished level: its name and mode, whether it succeeded, and the cat name to level and ship
/// id to level tables it was played with.
/// </summary>
public class LevelRecord
{
	public string levelName;
	public string levelMode;
	public bool isSucceeded;
	public Hashtable catConfig = new Hashtable();
	public Hashtable shipConfig = new Hashtable();
}
