using UnityEngine;

// Online coop over the LAN session (messages through TestGCWithRPC).
public class MultiPlayerCOOPGC : MultiPlayerGC {
	protected override bool Coop {
		get { return true; }
	}
}
