/*
 * Steam versus with the Coop flag on; everything else is inherited.
 */
using UnityEngine;

// Steam coop.
public class MultiplayerCOOPSTEAM : MultiplayerSTEAM {
	protected override bool Coop {
		get { return true; }
	}
}
