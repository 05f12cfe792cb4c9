using System;
using UnityEngine;

/// <summary>
/// An in-game skill button (fire, shield): its icon, item count and cooldown overlay, and a
/// flashing icon while the player's HP is low.
/// </summary>
[Serializable]
public class SkillButton : CustomButton
{
	public exSprite icon;
	public exSpriteFont countText;
	/// <summary>
	/// Covers the button while the skill cools down; its height is the cooldown rate.
	/// </summary>
	public GameObject coolDownMask;

	private bool flashing;

	public virtual void SetIcon(SpriteGraphics _icon)
	{
		icon.SetSprite(_icon.atlas, _icon.index, true);
	}

	public virtual void SetCount(bool _show, int _count)
	{
		countText.gameObject.SetActive(_show);
		countText.text = _count.ToString();
	}

	public virtual void SetCoolDown(bool _on, float _rate)
	{
		coolDownMask.SetActive(_on);
		coolDownMask.transform.localScale = new Vector3(1, _rate, 1);
	}

	public virtual void PingPongFlash()
	{
		flashing = true;
	}

	public virtual void StopPingPongFlash()
	{
		flashing = false;
		icon.color = Color.white;
	}

	/// <summary>
	/// A flashing icon's alpha goes up and down twice a second, in real time.
	/// </summary>
	public virtual void Update()
	{
		if(flashing)
			icon.color = new Color(1, 1, 1, Mathf.PingPong(Time.realtimeSinceStartup * 2, 1));
	}
}
