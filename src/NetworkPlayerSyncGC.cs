using UnityEngine;
using JsonFx.Json;
using System.IO;

public class NetworkPlayerSyncGC : MonoBehaviour {

	
	public bool SyncPosition {
		get { return syncPosition; }
		set { 
			syncPosition = value;
			if(!value) {
				canUpdate = value;
			}
		} 
	}
	
	public PlayerController PC {
		get { return pc; }
	}
	
	public bool lerp = true;
	
	private const float PLAYER_MOVEMENT_SPEED_PER_SECOND = 13f;
	
	// vectors with information are sent as variables to the server
	private Vector2 movementVectorToSend;
	private Vector2 positionToSend;
	private PlayerController pc;

	private bool sendUpdates;

	// vectors with information are received from other clients via a buffer).
	private Vector2 movementVectorReceived;
	private Vector2 positionReceived;
	private bool shootButtonReceived;
	private bool jumpStartButtonReceived;
	private bool canUpdate;
	private bool syncPosition;
	
	private float positionDifferenceThreshold = 0.05f;
	
	// net lerp, only use last know position and projected position so the lerp has no jitter and use BFT
	private Vector2 oldPosition = Vector2.zero;
	private Vector2 newPosition = Vector2.zero;


	
	void Start() {
		movementVectorToSend = positionToSend = Vector2.zero;
		pc = GetComponent<PlayerController>();

		GamePlayController.Handler.OnNetworkSyncScriptAwake(this);
		

	}
	
	private void Update() {
		if(pc.Alive) {
			float deltaTime = Time.deltaTime;
			if(SyncPosition && canUpdate)  {
				if(lerp) {		// only if static messages please.. NO LAGS :D but the projectile is pretty accurate for player input
					float positionSqrDistance = (pc.Position - positionReceived).sqrMagnitude;
					
					
					// check if we just need to set the position
					positionDifferenceThreshold = (deltaTime*PLAYER_MOVEMENT_SPEED_PER_SECOND)*(deltaTime*PLAYER_MOVEMENT_SPEED_PER_SECOND);
					if(positionSqrDistance < positionDifferenceThreshold || oldPosition == newPosition) {
						// if it is a static remotely controlled player also just set the position
						pc.Position = positionReceived;
					}
					else {
						float lagTime = 100.0f;
						
						if(GamePlayController.Handler is MultiPlayerGC) {
							lagTime = (float)((MultiPlayerGC)GamePlayController.Handler).AverageNetworkLag;
						}
						else if(GamePlayController.Handler is MultiplayerSTEAM) {
							lagTime = (float)((MultiplayerSTEAM)GamePlayController.Handler).AverageNetworkLag;
						
						}
						
						float lerpSpeed = (860f-3f*lagTime) / 130f;
						lerpSpeed = Mathf.Clamp(lerpSpeed, 2f, 5f);
						pc.Position = Vector2.Lerp(pc.Position, positionReceived, deltaTime*lerpSpeed);
					}
				}
				else {
					// just set the position if lerp is disabled
					pc.Position = positionReceived;
				}
				
				pc.movementVector = movementVectorReceived;
				pc.ShootButton = shootButtonReceived;
				pc.jumpStartButton = jumpStartButtonReceived;
			}
		}
	}

	
	/*
	 * We receive the remote updates in this format: all together in a single byte array
	 * posX,posY,movX,movY,fire,jump
	 * 
	 * We deserialize it as a JSON array and update the network sync variables.
	 */

	public void UpdatePlayerVariables(byte[] data){
		if(SyncPosition) {
			JsonReader reader = new JsonReader(new MemoryStream(data));
			object[] values = reader.Deserialize<object[]>();

			float posX = float.Parse(values[0].ToString());
			float posY = float.Parse(values[1].ToString());
			float movX = float.Parse(values[2].ToString());
			float movY = float.Parse(values[3].ToString());
			shootButtonReceived = bool.Parse(values[4].ToString());
			jumpStartButtonReceived = bool.Parse(values[5].ToString());
			
			positionReceived = new Vector2(posX, posY);
			oldPosition = newPosition;
			newPosition = positionReceived;
				
			movementVectorReceived = new Vector2(movX, movY);
			
			canUpdate = true;
		}
	}
	
	public void ResetPosition(Vector2 pos) {
		pc.ShootButton = false;
		pc.jumpStartButton = false;
		pc.Position = pos;
		pc.movementVector = new Vector2(0,0);
		
		shootButtonReceived = false;
		jumpStartButtonReceived = false;
		positionReceived = pos;
		oldPosition = pos;
		newPosition = pos;
		movementVectorReceived = new Vector2(0,0);
	}
	
	
}
