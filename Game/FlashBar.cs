/*
 * Tints an exSprite toward white, either as a single flash that fades out or as a repeating
 * ping-pong, both timed on unscaled real time. A running flash takes precedence over ping-pong in
 * Update.
 */
using UnityEngine;

[System.Serializable]
public class FlashBar : MonoBehaviour 
{
	public Color basicColor;
	public exSprite exsprite;
	
	public float toggle;
	public bool flash = false;
	
	public bool pingPong;
	private float originOffset = 0;
	
	// Use this for initialization
	public virtual void  Awake()
	{
		exsprite = GetComponent(typeof(exSprite)) as exSprite;
		basicColor = exsprite.color;
	}
	
	public virtual void  Start()
	{
	}
	
	public virtual void Flash()
	{
		if (exsprite != null) 
		{
			this.toggle = 0;
			flash = true;
			
			// basicColor becomes transparent white, so the flash fades to invisible in 0.5
			// seconds, and Stop later restores that colour.
			this.basicColor = Color.white;
			this.basicColor.a = 0;
			exsprite.color = Color.white;
		}
	}
	
	public virtual void  PingPongFlash()
	{
		if (exsprite != null &&  !pingPong) 
		{
			pingPong = true;
			// The offset makes the ping-pong begin at white, on the clock that Update reads.
			originOffset = 2f * Time.realtimeSinceStartup;
		}
	}
	
	public virtual void Stop()
	{
		if (exsprite != null && pingPong) 
		{
			pingPong = false;
			exsprite.color = this.basicColor;
		}
	}
	
	public virtual void  Update()
	{
		if (this.flash)
		{
			toggle += 2f * TimerController.realDeltaTime;
			exsprite.color = Color.Lerp(Color.white, this.basicColor, toggle);
			
			if (toggle >= 1f)
			{
				exsprite.color = Color.Lerp(Color.white, this.basicColor, toggle);
				this.flash = false;
			}
		}
		else if (pingPong)
		{
			// PingPong of the shifted time over length 1 swings from white to basicColor in 0.5
			// seconds and back again.
			this.toggle = Mathf.PingPong(Time.realtimeSinceStartup*2f-originOffset, 1);
			exsprite.color = Color.Lerp(Color.white, this.basicColor, toggle);
		}
	}
}
