using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
public class NetworkPlayerSync : MonoBehaviour {
	
	public bool SyncPosition {get;set;}
	
	// public, can be changed from outside/via inspector!
	// USE THIS ONLY for PROJECTED networking
	public bool lerp = true;
	
	// fast moving speed in units per second.
	// fast moving speed = faster interpolation = more snapping and less smooth
	private const float PLAYER_MOVEMENT_SPEED_PER_SECOND = 5f;
	
	// vectors with information are sent as variables to the server
	private Vector2 movementVectorToSend;
	private Vector2 positionToSend;
	private bool shootButtonToSend;
	private bool jumpStartButtonToSend;
	
	// vectors with information are received from other clients via a buffer).
	private Vector2 movementVectorReceived;
	private Vector2 positionReceived;
	private bool shootButtonReceived;
	private bool jumpStartButtonReceived;
	
	private PlayerController pc;
	
	// higher is better and smoother, but has more chance to snap
	// lower is better if something snaps, at the cost of smoother movement
	private float positionDifferenceThreshold = 0.05f;
	
	// net lerp, only use last know position and projected position so the lerp has no jitter and use BFT
	private Vector2 oldPosition = Vector2.zero;
	private Vector2 newPosition = Vector2.zero;
	
	
	void Awake() {
		SyncPosition = true;
		pc = GetComponent<PlayerController>();
		movementVectorToSend = positionToSend = movementVectorReceived = positionReceived = Vector2.zero;

		GamePlayController.Handler.OnNetworkSyncScriptAwake(this);
	}
	
	
	IEnumerator LerpStop() {
		lerp = false;
		yield return new WaitForSeconds(0.5f);
		lerp = true;
	}
	
	void OnEnable() {
		StartCoroutine(LerpStop());
	}

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {		
		if (stream.isWriting) {
			// outgoing information, which is sent to all other players
			positionToSend = pc.Position;
			movementVectorToSend = pc.movementVector;
			shootButtonToSend = pc.shootButton;
			jumpStartButtonToSend = pc.jumpStartButton;
			
			stream.Serialize(ref positionToSend.x);
			stream.Serialize(ref positionToSend.y);
			
			stream.Serialize(ref movementVectorToSend.x);
			stream.Serialize(ref movementVectorToSend.y);
			
			stream.Serialize(ref shootButtonToSend);
			stream.Serialize(ref jumpStartButtonToSend);
		}
		else {
			// incoming data, which is received from another machine
			stream.Serialize(ref positionReceived.x);
			stream.Serialize(ref positionReceived.y);
			
			stream.Serialize(ref movementVectorReceived.x);
			stream.Serialize(ref movementVectorReceived.y);
			
			stream.Serialize(ref shootButtonReceived);
			stream.Serialize(ref jumpStartButtonReceived);
			
			oldPosition = newPosition;
			newPosition = positionReceived;
		}
	}
	
	void Update() {
		float deltaTime = Time.deltaTime;
		if(SyncPosition) {
			if(lerp) {		// only if static messages please.. NO LAGS :D but the projectile is pretty accurate for player input
				
				float positionSqrDistance = (pc.Position - positionReceived).sqrMagnitude;
				
				// check if we just need to set the position
				positionDifferenceThreshold = (deltaTime*PLAYER_MOVEMENT_SPEED_PER_SECOND)*(deltaTime*PLAYER_MOVEMENT_SPEED_PER_SECOND);
				if(positionSqrDistance < positionDifferenceThreshold || oldPosition == newPosition) {
					// if it is a static remotely controlled player also just set the position
					pc.Position = positionReceived;
				}
				else {
					// interpolate to the new position
					pc.Position = Vector2.Lerp(pc.Position, positionReceived, deltaTime*5f);
				}
			}
			else {
				// just set the position if lerp is disabled
				pc.Position = positionReceived;
			}
		}
			
		pc.movementVector = movementVectorReceived;
		pc.ShootButton = shootButtonReceived;
		pc.jumpStartButton = jumpStartButtonReceived;
	}
}
