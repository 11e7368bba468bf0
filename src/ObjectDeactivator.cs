/*
 * Deactivates its GameObject deactivateTime seconds after each enable.
 */
using UnityEngine;
using System.Collections;

public class ObjectDeactivator : MonoBehaviour	
{
	public float deactivateTime = 1.0f;
	
	void OnEnable () 
	{
		StartCoroutine(DeactivateObject());
	}
	
	IEnumerator DeactivateObject()
	{
		yield return new WaitForSeconds(deactivateTime);
		gameObject.SetActive(false);
	}
}
