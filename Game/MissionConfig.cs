/*
 * Serializable mission configuration: a version number and an array of MissionDetail entries.
 */
using UnityEngine;

[System.Serializable]
public class MissionConfig
{
	public int version = 0;
	public MissionDetail[] configData;
}
