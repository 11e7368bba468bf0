using UnityEngine;

// Steam versus on the Beanstalk level.
public class MultiplayerSTEAMBeanstalk : MultiplayerSTEAM {
	protected override bool Beanstalk {
		get { return true; }
	}
}
