/*
 * Keeps an enemy in step over a NetworkView: the writing side sends position x, y and movement
 * direction in that order, and the reading side takes them back in the same order. Update eases
 * the local enemy toward the received position and applies direction changes.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
public class NetworkEnemySync : MonoBehaviour {
	Vector2 positionToSend;
	int directionToSend;
	
	Vector2 positionReceived;
	int directionReceived 	= -1;
	EnemyModel enemyModel;
	
	bool lerp;
	bool flying;
	/// <summary>
	/// Holds lerp off for 0.1 s after each enable, so Update does not pull the enemy toward
	/// positionReceived while it is still zero.
	/// </summary>
	IEnumerator LerpTimer()
	{
		lerp = false;
		yield return new WaitForSeconds(0.1f);
		lerp = true;
	}
	void OnEnable()
	{   
		StopCoroutine("LerpTimer");//just incase...
		StartCoroutine("LerpTimer");
	}
	
	void Awake() {
		enemyModel=GetComponent<EnemyModel>();
		positionToSend=positionReceived = Vector2.zero;
		GamePlayController.Handler.OnNetworkSyncScriptAwake(this);
		flying=(enemyModel is EnemyFlying);
	}
	
	void OnSerializeNetworkView (BitStream stream, NetworkMessageInfo info){
		if (stream.isWriting)
		{
			positionToSend=enemyModel.Position;
			directionToSend=enemyModel.MovementDirectionSign;
			stream.Serialize(ref positionToSend.x);
			stream.Serialize(ref positionToSend.y);	
			stream.Serialize(ref directionToSend);	
		}
		else
		{
			//receive
			stream.Serialize (ref positionReceived.x);
			stream.Serialize (ref positionReceived.y);
			stream.Serialize (ref directionReceived);
		}
	}
	
	void Update ()
	{
		if(lerp){
		// At 60 fps the factor is about 1/60 × 5 ≈ 0.083, so each frame closes roughly 8% of the
		// remaining gap.
		enemyModel.Position=Vector2.Lerp(enemyModel.Position,positionReceived,Time.deltaTime*5);
		}	
		if(directionReceived!=enemyModel.MovementDirectionSign){
			enemyModel.ChangeDirectionLocal(directionReceived);//change the volume to right
			enemyModel.MovementDirectionSign=directionReceived;//change this so we dont keep doing the same thing
			enemyModel.UpdateLocalScale();//change to the right scale
		}
	}
}
