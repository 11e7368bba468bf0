/*
 * Keeps one controller alive across scene loads when GConst.AmazonStreamingBox is set and exposes
 * it through Instance; otherwise the object is destroyed and Instance stays null. Callers query
 * buttons and axes by passing the integer codes declared at the bottom of the class.
 */
using UnityEngine;

public class AmazonSBController : MonoBehaviour
{
	private static AmazonSBController _instance;
	public static AmazonSBController Instance { get { return _instance; } }


	private void Awake() 
	{
		if(GConst.AmazonStreamingBox)
		{
			DontDestroyOnLoad(this);
			_instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
		
	}

	public bool GetButtonPressed(int keycode)
	{
		return false;
	}

	public bool GetButtonUp(int keycode)
	{
		return false;
	}

	public float GetAxis(int axisCode)
	{
		return 0;
	}

	/// <summary>
	/// Axis codes go to GetAxis and button codes to the button methods, so a value shared by both
	/// sets, such as 22, does not clash.
	/// </summary>
	public const int AXIS_STICK_L_X = 0;
	public const int AXIS_STICK_L_Y = 1;

	public const int AXIS_STICK_R_X = 11;
	public const int AXIS_STICK_R_Y = 14;

	public const int AXIS_TRIGGER_L = 23;
	public const int AXIS_TRIGGER_R = 22;

	public const int BUTTON_A = 0x60;
	public const int BUTTON_B = 0x61;
	public const int BUTTON_X = 0x63;
	public const int BUTTON_Y = 0x64;

	public const int BUTTON_DPAD_CENTER = 0x17;
	public const int BUTTON_DPAD_UP = 19;
	public const int BUTTON_DPAD_DOWN = 20;
	public const int BUTTON_DPAD_LEFT = 21;
	public const int BUTTON_DPAD_RIGHT = 22;

	public const int BUTTON_SHOULDER_L = 0x66;
	public const int BUTTON_SHOULDER_R = 0x67;

	public const int BUTTON_TRIGGER_L = 0x68;
	public const int BUTTON_TRIGGER_R = 0x69;

	public const int BUTTON_STICK_L = 0x6A;
	public const int BUTTON_STICK_R = 0x6B;
	
}
