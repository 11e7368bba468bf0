using UnityEngine;

// A bar whose fill is scaled along x by a value 0..1 (rage meter, boss health, card properties).
public class ProgressBar : MonoBehaviour
{
	public Transform fill;
	
	private float fullScaleX;
	private bool initialized = false;
	
	public void Init()
	{
		if (!initialized)
		{
			fullScaleX = fill.localScale.x;
			initialized = true;
		}
	}
	
	public void UpdateProgressBar(float value)
	{
		Init();
		
		Vector3 scale = fill.localScale;
		scale.x = fullScaleX * Mathf.Clamp01(value);
		fill.localScale = scale;
	}
}
