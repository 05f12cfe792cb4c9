using System;
using UnityEngine;

/// <summary>
/// The texts of the missions MissionManager has loaded, one per line.
/// </summary>
[Serializable]
public class MissionBoard : MonoBehaviour
{
	public exSpriteFont[] missionTexts;

	public virtual void UpdateMissionText()
	{
		Level level = MissionManager.Instance().curLevel;
		for(int i = 0; i < missionTexts.Length; i++)
			missionTexts[i].text = level.missionList[i].description;
	}
}
