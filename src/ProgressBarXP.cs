/*
 * SetValues fixes the range and jumps to a value. SetBarToValueFade, run as a coroutine, then
 * steps that value towards a target each frame, with changing true until it arrives. Refresh maps
 * the current value onto the fill's x scale.
 */
using UnityEngine;
using System.Collections;

// The XP bar of the after-death screen; SetBarToValueFade fills it towards a value over time.
public class ProgressBarXP : MonoBehaviour
{
	public Transform fill;
	public float fillTime = 1.5f;
	
	[HideInInspector]
	public bool changing = false;
	
	private float minValue = 0f;
	private float maxValue = 1f;
	private float currentValue = 0f;
	private float fullScaleX = -1f;
	private float relativeSpeed = 1f;
	
	public float RelativeSpeed
	{
		get { return relativeSpeed; }
		set { relativeSpeed = value; }
	}
	
	public void SetValues(float min, float max, float current)
	{
		minValue = min;
		maxValue = max;
		currentValue = current;
		
		Refresh();
	}
	
	public IEnumerator SetBarToValueFade(float targetValue)
	{
		changing = true;
		
		// Speed is in value units per second, and a RelativeSpeed below 1 counts as 1. With
		// relativeSpeed 3 and fillTime 1.5, the value moves 2 per second.
		float speed = Mathf.Max(relativeSpeed, 1f) / fillTime;
		
		while (currentValue != targetValue)
		{
			currentValue = Mathf.MoveTowards(currentValue, targetValue, speed * Time.deltaTime);
			Refresh();
			
			yield return null;
		}
		
		changing = false;
	}
	
	private void Refresh()
	{
		if (fullScaleX < 0f)
		{
			fullScaleX = fill.localScale.x;
		}
		
		// An empty or inverted range shows a full bar. For min 100, max 200 and current 150, the
		// bar is half full.
		float percent = (maxValue > minValue) ? Mathf.Clamp01((currentValue - minValue) / (maxValue - minValue)) : 1f;
		
		Vector3 scale = fill.localScale;
		scale.x = fullScaleX * percent;
		fill.localScale = scale;
	}
}
