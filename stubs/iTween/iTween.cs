// Stand-in for the iTween tweening library: MoveTo, ScaleTo and PunchScale add a tween component
// to the target that runs over "time" seconds on engine frames (linear; the ease type is not
// applied), then sends "oncomplete" to "oncompletetarget" (default the target) and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		spring
	}

	string kind;
	Hashtable args;
	bool local;
	Vector3 from;
	Vector3 to;
	float duration;
	float elapsed;

	/// <summary>A table from alternating keys and values.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Moves the position (or, with "islocal", localPosition) along the axes given.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, "move", args);
	}

	/// <summary>Scales localScale to the axes given.</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, "scale", args);
	}

	/// <summary>Swells localScale by amount and lets it settle back where it was.</summary>
	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		iTween tween = Launch(target, "punch", Hash("time", time));
		tween.to = amount;
	}

	static iTween Launch(GameObject target, string kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.local = args["islocal"] is bool && (bool)args["islocal"];
		tween.from = tween.Current();
		tween.to = new Vector3(tween.Axis("x", tween.from.x), tween.Axis("y", tween.from.y), tween.Axis("z", tween.from.z));
		tween.duration = Convert.ToSingle(args["time"] ?? 1f);
		return tween;
	}

	float Axis(string key, float current)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : current;
	}

	Vector3 Current()
	{
		if (kind != "move")
		{
			return transform.localScale;
		}
		return local ? transform.localPosition : transform.position;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
		Vector3 value = kind == "punch"
			? from + to * ((float)Math.Sin(t * Math.PI * 2) * (1f - t))
			: from + (to - from) * t;
		if (kind != "move")
		{
			transform.localScale = value;
		}
		else if (local)
		{
			transform.localPosition = value;
		}
		else
		{
			transform.position = value;
		}
		if (t < 1f)
		{
			return;
		}
		Destroy(this);
		string oncomplete = args["oncomplete"] as string;
		if (oncomplete != null)
		{
			GameObject receiver = args["oncompletetarget"] as GameObject;
			(receiver != null ? receiver : gameObject).SendMessage(oncomplete);
		}
	}
}
