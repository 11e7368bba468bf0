using UnityEngine;

// LAN versus on the Beanstalk level: the height climbed is the score and the first fall ends the climb for both.
public class MultiPlayerVersusBeanstalk : MultiPlayerVersus {
	protected override bool Beanstalk {
		get { return true; }
	}
}
