using UnityEngine;

// LAN coop on the Beanstalk level.
public class MultiPlayerCOOPLocalBeanstalk : MultiPlayerCOOPLocal {
	protected override bool Beanstalk {
		get { return true; }
	}
}
