/*
 * Finds the scene's PluginManager on first use and reports Unity's device identifier.
 */
using UnityEngine;

/// <summary>
/// Bridge to the device's native plugin.
/// </summary>
[System.Serializable]
public class PluginManager : MonoBehaviour
{
	[System.NonSerialized]
	private static PluginManager instance;
	
	public static PluginManager Instance()
	{
		// Searches the scene only while nothing is cached; null if none exists.
		if(instance == null)
			instance = FindObjectOfType(typeof(PluginManager)) as PluginManager;
		return instance;
	}
	
	public virtual string GetDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
