using UnityEngine;

// LAN coop: both players chase the same muffins, a fallen player comes back when the partner takes one,
// and the run ends when both are down.
public class MultiPlayerCOOPLocal : MultiPlayerVersus {
	protected override bool Coop {
		get { return true; }
	}
}
