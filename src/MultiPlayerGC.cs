using UnityEngine;

// Online versus over the LAN session: the messages go through TestGCWithRPC to the other side's
// GamePlayController object, positions as UpdatePlayerVariables/UpdateEnemyVariables messages.
public class MultiPlayerGC : MultiPlayerVersus {
	protected override bool MessageSync {
		get { return true; }
	}
	
	protected override void Send(string method, byte[] data) {
		TestGCWithRPC.Instance.SendMessageToAllPeersWithBytes(method, data, true);
	}
	
	protected override void SendString(string method, string data) {
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString(method, data, true);
	}
	
	protected override void SendSignal(string method) {
		Send(method, Pack(localID));
	}
}
