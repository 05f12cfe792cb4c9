using System;
using UnityEngine;

/// <summary>
/// A bar filled to a fraction: its width (x scale) is the value from 0 to 1.
/// </summary>
[Serializable]
public class HPbar : MonoBehaviour
{
	public virtual void SetValue(float _value)
	{
		transform.localScale = new Vector3(_value, 1, 1);
	}
}
