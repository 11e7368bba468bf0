using UnityEngine;

// Online coop on the Beanstalk level.
public class MultiPlayerCOOPGCBeanstalk : MultiPlayerGCBeanstalk {
	protected override bool Coop {
		get { return true; }
	}
}
