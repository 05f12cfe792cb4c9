/*
 * Fades a row of lights by animating the green channel of each exSpriteBorder, with the sign of
 * each LightState's speed choosing fade in, fade out or rest.
 */
using System;
using UnityEngine;


[Serializable]
public class LightState
{
	public float speed = 0;
	public exSpriteBorder exborder;
}

[Serializable]
public class DoorLight : MonoBehaviour 
{
	public LightState[] lights;
	
	public virtual void  LightOff()
	{
		for (int i = 0; i < lights.Length; i++)
		{
			lights[i].speed = -5;
		}
	}
	
	public virtual void  SetProgress (float _rate)
	{
		// target is floor((count + 1) * rate): with 4 lights, a rate of 0.5 lights 2 of them and a
		// rate of 0.8 lights all 4.
		int target = (int)Mathf.Floor((lights.Length+1)*_rate);
		for (int i = 0; i < lights.Length; i++)
		{
			if(i<target)
			{
				lights[i].speed = 5;
			}
			else
			{
				lights[i].speed = -5;
			}
		}
	}
	
	public virtual void  Update()
	{
		for (int i = 0; i < lights.Length; i++)
		{
			// Green moves by speed times TimerController.deltaTime, so 5 per second. Once it
			// passes 1 or drops below 0, it is clamped there and speed is set to 0.
			if (lights[i].speed > 0)
			{
				float green = lights[i].exborder.color.g;
				green = green + lights[i].speed*TimerController.deltaTime;
				Color color = lights[i].exborder.color;
				color.g = green;
				lights[i].exborder.color = color;
				
				if (lights[i].exborder.color.g > 1.0f)
				{
					lights[i].speed = 0;
					Color clamped = lights[i].exborder.color;
					clamped.g = 1;
					lights[i].exborder.color = clamped;
				}
			}
			else if (lights[i].speed < 0)
			{
				float green = lights[i].exborder.color.g;
				green = green + lights[i].speed*TimerController.deltaTime;
				Color color = lights[i].exborder.color;
				color.g = green;
				lights[i].exborder.color = color;
				
				if (lights[i].exborder.color.g < 0f)
				{
					lights[i].speed = 0;
					Color clamped = lights[i].exborder.color;
					clamped.g = 0;
					lights[i].exborder.color = clamped;
				}
			}
		}
	}

	
}
