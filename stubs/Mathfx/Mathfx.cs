// Stand-in for the Mathfx easing helpers (the one called): real math.
using UnityEngine;

public static class Mathfx
{
	public static float EaseOutSin(float t) { return Mathf.Sin(t * Mathf.PI * 0.5f); }
}
