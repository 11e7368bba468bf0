/*
 * Destroys its own GameObject as soon as the component wakes, whenever the destroyOnMac flag is
 * set in the Inspector.
 */
using UnityEngine;

public class DestroyOnAndroidOrIPhone : MonoBehaviour {

	public bool destroyOniPhone;
	public bool destroyOnAndroid;
	public bool destroyOnMac;
	public bool destroyOnWP8;
	public bool destroyOnMETRO;
	
	public bool destroyOnOuyaGamestick;
	
	public bool destroyOnAmazonABS;
	
	void Awake(){
		if(destroyOnMac){
			Destroy(gameObject);
		}
	}
}
