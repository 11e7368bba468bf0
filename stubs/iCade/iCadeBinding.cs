// Stand-in for the iCade arcade-cabinet plug-in: not connected, nothing pressed.
public static class iCadeBinding
{
	public static iCadeState state { get { return new iCadeState(); } }
}

public struct iCadeState
{
	public bool ButtonA, ButtonB, ButtonD, ButtonF, ButtonG, ButtonH, JoystickUp, JoystickLeft, JoystickRight;
}
