// Stand-in for the Moga controller plug-in: no controller connected, nothing pressed.
public class MogaController
{
	public static readonly MogaController Instance = new MogaController();
	public static bool connected { get { return false; } }
	public static MogaButtonState buttonState { get { return new MogaButtonState(); } }

	public bool Pro { get { return false; } }
}

public struct MogaButtonState
{
	public bool buttonA, buttonB, buttonPerk, buttonStart, leftJoystick, rightJoystick;
}
