/*
 * Finds the enemy model on this object in Start and registers with the gameplay handler.
 * GetCommaSeparatedParams packs the enemy's pool index, type, current position and direction into
 * one comma-separated string.
 */
using UnityEngine;
using System.Collections;

public class NetworkEnemySyncGC : MonoBehaviour {
	Vector2 positionToSend;
	EnemyModel enemyModel;
	public EnemyModel EnemyModel
	{
		get{return enemyModel;}
	}
	bool sendUpdates;
	public bool SendUpdates{
		set{sendUpdates=value;}
	}
	string targetGameObjectName;
	IEnumerator LerpTimer()
	{
		yield return new WaitForSeconds(0.1f);
	}
	void OnEnable()
	{   
		StopCoroutine("LerpTimer");//just incase...
		StartCoroutine("LerpTimer");
	}
	void StartSendingUpdates()
	{
		// The coroutine starts only if SendUpdates was set true first.
		if(sendUpdates)StartCoroutine(SendUpdatesCR());
	}
	void Awake() {
		
	}
	
	void Start () {	
		positionToSend=Vector2.zero;
		enemyModel=GetComponent<EnemyModel>();	
		GamePlayController.Handler.OnNetworkSyncScriptAwake(this);
		
		// Example: an enemy object named "Bat" gives "Bat(Remote)".
		targetGameObjectName=enemyModel.gameObject.name+"(Remote)";
	}
	/// <summary>
	/// Waits 0.05 s per pass while sendUpdates is true and one frame otherwise.
	/// </summary>
	IEnumerator SendUpdatesCR()
	{
		while(true){
		if(sendUpdates){
		yield return new WaitForSeconds(0.05f);
		}else{
		yield return null;
		}
		}
	}
	string GetCommaSeparatedParams()
	{
		
		positionToSend = enemyModel.Position;
		return StringUtils.GetCommaSeparatedParams(enemyModel.PoolIndex,enemyModel.EnemyType(),
		                                           positionToSend.x,positionToSend.y,enemyModel.MovementDirectionSign);
	}
	
}
