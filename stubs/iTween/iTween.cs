// Stand-in for the iTween tweening library: tweens for real over frames, as a MonoBehaviour added to the target.
using System;
using System.Collections;
using UnityEngine;

public enum EaseType { linear, spring, easeInSine, easeOutSine, easeOutQuint, easeOutExpo, easeInElastic }

public class iTween : MonoBehaviour
{
	string type, method, tweenName, onComplete;
	float time = 1f, delay, elapsed, lastReal;
	EaseType ease = EaseType.easeOutExpo;
	bool isLocal, realTime, started, stopped;
	Vector3 from, to, amount;
	GameObject onCompleteTarget;
	object onCompleteParams;
	Hashtable args;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		// With an odd count the last argument is dropped silently here; iTween's Hash logs an
		// error for it and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			h[args[i]] = args[i + 1];
		}
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time, bool ignoreTimeScale, GameObject onCompleteTarget, string onComplete)
	{
		ScaleTo(target, Hash("scale", scale, "time", time, "ignoretimescale", ignoreTimeScale, "oncompletetarget", onCompleteTarget, "oncomplete", onComplete));
	}
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch", "scale"); }
	public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, "punch", "rotation"); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, "shake", "rotation"); }

	public static void Stop()
	{
		foreach (UnityEngine.Object o in FindObjectsOfType(typeof(iTween)))
		{
			((iTween)o).Dispose();
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween t in target.GetComponents<iTween>())
		{
			if (t.tweenName == name)
			{
				t.Dispose();
			}
		}
	}

	static void Launch(GameObject target, Hashtable raw, string type, string method)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in raw)
		{
			a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		// A new tween of the same kind replaces the running one, as iTween's conflict check does.
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.type == type && old.method == method)
			{
				old.Dispose();
			}
		}
		iTween t = target.AddComponent<iTween>();
		t.type = type;
		t.method = method;
		t.args = a;
		t.tweenName = a["name"] as string;
		// Keys not read below, such as speed, looptype, onstart or onupdate, are ignored here,
		// while iTween acts on them.
		if (a["time"] != null) t.time = Convert.ToSingle(a["time"]);
		if (a["delay"] != null) t.delay = Convert.ToSingle(a["delay"]);
		if (a["easetype"] != null) t.ease = a["easetype"] is EaseType ? (EaseType)a["easetype"] : (EaseType)Enum.Parse(typeof(EaseType), a["easetype"].ToString(), true);
		if (a["amount"] is Vector3) t.amount = (Vector3)a["amount"];
		t.isLocal = a["islocal"] is bool && (bool)a["islocal"];
		t.realTime = a["ignoretimescale"] is bool && (bool)a["ignoretimescale"];
		t.onComplete = a["oncomplete"] as string;
		t.onCompleteTarget = a["oncompletetarget"] as GameObject;
		t.onCompleteParams = a["oncompleteparams"];
		t.lastReal = Time.realtimeSinceStartup;
	}

	void Update()
	{
		if (stopped)
		{
			return;
		}
		elapsed += realTime ? Time.realtimeSinceStartup - lastReal : Time.deltaTime;
		lastReal = Time.realtimeSinceStartup;
		if (elapsed < delay)
		{
			return;
		}
		if (!started)
		{
			started = true;
			Begin();
		}
		float p = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Apply(p);
		if (p >= 1f)
		{
			Dispose();
			if (onComplete != null)
			{
				GameObject target = onCompleteTarget != null ? onCompleteTarget : gameObject;
				if (onCompleteParams != null)
				{
					target.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					target.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	// Start values are taken when the delay has passed, as iTween does.
	void Begin()
	{
		Transform t = transform;
		if (type == "move")
		{
			from = isLocal ? t.localPosition : t.position;
			to = method == "by" ? from + (isLocal ? t.localRotation : t.rotation) * amount : Target("position", from);
		}
		else if (type == "scale")
		{
			from = t.localScale;
			to = Target("scale", from);
		}
		else if (type == "rotate")
		{
			from = isLocal ? t.localEulerAngles : t.eulerAngles;
			Vector3 r = Target("rotation", from);
			to = from + new Vector3(Mathf.DeltaAngle(from.x, r.x), Mathf.DeltaAngle(from.y, r.y), Mathf.DeltaAngle(from.z, r.z));
		}
		else
		{
			from = method == "scale" ? t.localScale : t.localEulerAngles;
		}
	}

	Vector3 Target(string key, Vector3 v)
	{
		if (args[key] is Vector3)
		{
			v = (Vector3)args[key];
		}
		else if (args[key] is Transform)
		{
			Transform tr = (Transform)args[key];
			v = key == "scale" ? tr.localScale : key == "position" ? (isLocal ? tr.localPosition : tr.position) : (isLocal ? tr.localEulerAngles : tr.eulerAngles);
		}
		if (args["x"] != null) v.x = Convert.ToSingle(args["x"]);
		if (args["y"] != null) v.y = Convert.ToSingle(args["y"]);
		if (args["z"] != null) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	void Apply(float p)
	{
		Transform t = transform;
		Vector3 v;
		if (type == "punch" || type == "shake")
		{
			// Punches and shakes work in the object's own space and end where they began.
			float d = p >= 1f ? 0f : 1f - p;
			v = from + (type == "punch" ? new Vector3(Punch(amount.x, p), Punch(amount.y, p), Punch(amount.z, p))
				: new Vector3(UnityEngine.Random.Range(-amount.x, amount.x) * d, UnityEngine.Random.Range(-amount.y, amount.y) * d, UnityEngine.Random.Range(-amount.z, amount.z) * d));
			if (method == "scale") t.localScale = v; else t.localEulerAngles = v;
			return;
		}
		v = p >= 1f ? to : new Vector3(Ease(from.x, to.x, p), Ease(from.y, to.y, p), Ease(from.z, to.z, p));
		if (type == "move")
		{
			if (isLocal) t.localPosition = v; else t.position = v;
		}
		else if (type == "scale")
		{
			t.localScale = v;
		}
		else if (isLocal)
		{
			t.localEulerAngles = v;
		}
		else
		{
			t.eulerAngles = v;
		}
	}

	void Dispose()
	{
		stopped = true;
		Destroy(this);
	}

	static float Punch(float amplitude, float p)
	{
		if (p <= 0f || p >= 1f)
		{
			return 0f;
		}
		return amplitude * Mathf.Pow(2f, -10f * p) * Mathf.Sin(p * (2f * Mathf.PI) / 0.3f);
	}

	float Ease(float s, float e, float p)
	{
		float d = e - s;
		switch (ease)
		{
		case EaseType.linear:
			return s + d * p;
		case EaseType.spring:
			p = (Mathf.Sin(p * Mathf.PI * (0.2f + 2.5f * p * p * p)) * Mathf.Pow(1f - p, 2.2f) + p) * (1f + 1.2f * (1f - p));
			return s + d * p;
		case EaseType.easeInSine:
			return -d * Mathf.Cos(p * Mathf.PI * 0.5f) + d + s;
		case EaseType.easeOutSine:
			return d * Mathf.Sin(p * Mathf.PI * 0.5f) + s;
		case EaseType.easeOutQuint:
			p -= 1f;
			return d * (p * p * p * p * p + 1f) + s;
		case EaseType.easeOutExpo:
			return d * (1f - Mathf.Pow(2f, -10f * p)) + s;
		default:
			if (p <= 0f) return s;
			p -= 1f;
			return -(d * Mathf.Pow(2f, 10f * p) * Mathf.Sin((p - 0.075f) * (2f * Mathf.PI) / 0.3f)) + s;
		}
	}
}
