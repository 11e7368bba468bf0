using UnityEngine;

// Online versus on the Beanstalk level.
public class MultiPlayerGCBeanstalk : MultiPlayerGC {
	protected override bool Beanstalk {
		get { return true; }
	}
}
