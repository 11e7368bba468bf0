/*
 * Carries the versus mode's traffic over SteamController. Byte and string sends go straight out as
 * Steam messages, and the host is whoever SteamController marks as server. Closing drops the P2P
 * link before leaving the lobby. Start hooks three SteamController events to OtherPlayerLeft, and
 * OnDestroy unhooks the same three, so the handlers live as long as the component.
 */
using UnityEngine;

// Steam versus: the same messages as the online modes, as SteamController P2P packets to the lobby partner.
public class MultiplayerSTEAM : MultiPlayerVersus {
	protected override bool IsHost {
		get { return SteamController.Instance.IsServer; }
	}
	
	protected override bool MessageSync {
		get { return true; }
	}
	
	protected override void Send(string method, byte[] data) {
		SteamController.Instance.SendBytesMessage(method, data);
	}
	
	protected override void SendString(string method, string data) {
		SteamController.Instance.SendStringMessage(method, data);
	}
	
	protected override void SendSignal(string method) {
		// A signal has no payload of its own, so the packed localID is sent as its data.
		Send(method, Pack(localID));
	}
	
	protected override void CloseConnection() {
		SteamController.Instance.CloseP2PConnection();
		SteamController.Instance.LeaveLobby();
	}
	
	void Start() {
		SteamController.Instance.onClientDisconnected += OtherPlayerLeft;
		SteamController.Instance.onClientBecomeServer += OtherPlayerLeft;
		SteamController.Instance.remoteUserDisconnected += OtherPlayerLeft;
	}
	
	void OnDestroy() {
		SteamController.Instance.onClientDisconnected -= OtherPlayerLeft;
		SteamController.Instance.onClientBecomeServer -= OtherPlayerLeft;
		SteamController.Instance.remoteUserDisconnected -= OtherPlayerLeft;
	}
}
