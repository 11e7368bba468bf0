/*
 * Spins the transform about one local axis at rotateSpeed degrees per second.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour 
{
	public enum Axis
	{
		X,
		Y,
		Z
	}
	public float rotateSpeed = 45.0f;
	public Axis rotateAxis = Axis.Y;
	
	void LateUpdate () 
	{
		switch(rotateAxis)
		{
		case Axis.X :
			transform.Rotate(rotateSpeed * Time.deltaTime, 0, 0);
			break;
		case Axis.Y :
			transform.Rotate(0, rotateSpeed * Time.deltaTime, 0);
			break;
		case Axis.Z :
			transform.Rotate(0, 0, rotateSpeed * Time.deltaTime);
			break;
		}
	}
}
