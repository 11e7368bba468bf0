/*
 * Each method packs its arguments into an iTween hash and starts that tween on the object. Named
 * adds the name key only for a non-null name, so a call without one starts an unnamed tween.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shorthands for the iTween calls the game makes; each returns the tweened object so calls can be chained.
/// A named tween can be stopped with iTween.StopByName.
/// </summary>
public static class iTweenExtensions
{
	public static GameObject MoveTo(this GameObject aObject, Vector3 position, float time, float delay, EaseType easeType, string name = null)
	{
		iTween.MoveTo(aObject, Named(iTween.Hash("position", position, "time", time, "delay", delay, "easetype", easeType), name));
		return aObject;
	}

	/// <summary>
	/// MoveBy requires a name argument, but passing null still leaves the tween unnamed.
	/// </summary>
	public static GameObject MoveBy(this GameObject aObject, Vector3 amount, float time, float delay, string name)
	{
		iTween.MoveBy(aObject, Named(iTween.Hash("amount", amount, "time", time, "delay", delay), name));
		return aObject;
	}

	public static GameObject ScaleTo(this GameObject aObject, Vector3 scale, float time, float delay, EaseType easeType, string name = null)
	{
		iTween.ScaleTo(aObject, Named(iTween.Hash("scale", scale, "time", time, "delay", delay, "easetype", easeType), name));
		return aObject;
	}

	/// <summary>
	/// This overload takes no delay or name and passes ignoretimescale. With true, the tween keeps
	/// running while the time scale is zero.
	/// </summary>
	public static GameObject ScaleTo(this GameObject aObject, Vector3 scale, float time, EaseType easeType, bool ignoreTimeScale)
	{
		iTween.ScaleTo(aObject, iTween.Hash("scale", scale, "time", time, "easetype", easeType, "ignoretimescale", ignoreTimeScale));
		return aObject;
	}

	/// <summary>
	/// The angles are local ones (callers pass localEulerAngles).
	/// </summary>
	public static GameObject RotateTo(this GameObject aObject, Vector3 rotation, float time, float delay, EaseType easeType, string name = null)
	{
		iTween.RotateTo(aObject, Named(iTween.Hash("rotation", rotation, "islocal", true, "time", time, "delay", delay, "easetype", easeType), name));
		return aObject;
	}

	/// <summary>
	/// The punch and shake calls pass no easetype. PunchScale and PunchRotation also take no name,
	/// so iTween.StopByName cannot reach them.
	/// </summary>
	public static GameObject PunchScale(this GameObject aObject, Vector3 amount, float time, float delay = 0f, bool ignoreTimeScale = false)
	{
		iTween.PunchScale(aObject, iTween.Hash("amount", amount, "time", time, "delay", delay, "ignoretimescale", ignoreTimeScale));
		return aObject;
	}

	public static GameObject PunchRotation(this GameObject aObject, Vector3 amount, float time, float delay)
	{
		iTween.PunchRotation(aObject, iTween.Hash("amount", amount, "time", time, "delay", delay));
		return aObject;
	}

	public static GameObject ShakeRotation(this GameObject aObject, Vector3 amount, float time, float delay, string name)
	{
		iTween.ShakeRotation(aObject, Named(iTween.Hash("amount", amount, "time", time, "delay", delay), name));
		return aObject;
	}

	/// <summary>
	/// Adds the key to the given hashtable and returns that same table, not a copy.
	/// </summary>
	static Hashtable Named(Hashtable args, string name)
	{
		if (name != null)
		{
			args["name"] = name;
		}
		return args;
	}
}
