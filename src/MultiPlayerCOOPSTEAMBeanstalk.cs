using UnityEngine;

// Steam coop on the Beanstalk level.
public class MultiPlayerCOOPSTEAMBeanstalk : MultiplayerSTEAMBeanstalk {
	protected override bool Coop {
		get { return true; }
	}
}
