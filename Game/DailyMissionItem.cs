using System;
using UnityEngine;

/// <summary>
/// One daily mission's row; a tap on it tells its activity points.
/// </summary>
[Serializable]
public class DailyMissionItem : CustomButton
{
	public exSpriteFont txt_actionPoint;
	public exSpriteFont desc;
	public GameObject finishFlag;
	public GameObject readyFlag;
}
