/*
 * Static helpers that map gameplay actions to iCade and Moga controller states, and menu
 * navigation keys to JoyStickInputHelper. The held checks read the current state. The ButtonDown
 * checks compare a previous snapshot with the current state to detect the moment a button is
 * pressed.
 */
using UnityEngine;

public class InputPoller {
	private static MogaButtonState oldMogaState;   
	/// <summary>
	/// Snapshots of iCadeBinding.state; GetiCadeButtonDown moves new to old at most once per frame.
	/// </summary>
	private static iCadeState oldiCadeState = iCadeBinding.state;
	private static iCadeState newiCadeState = iCadeBinding.state;
	/// <summary>
	/// Set from preferences in InputController.Awake; lets joystick up act as jump.
	/// </summary>
	public static bool jumpWithJoystickUp = false;
	private bool oldMogaButton;
	private bool oldMogaJoystickUp;
	private bool oldMogaSelect;
	private bool oldMogaPerk;

	private static int lastFrameInputRead = -1;
	
	/// <summary>
	/// Return, Dollar and the arrow keys map to JoyStickInputHelper's menu state; every other key
	/// falls back to Input.GetKeyDown.
	/// </summary>
	public static bool GetKeyDown(KeyCode kc) {
		switch (kc) {
			// Enter
		case KeyCode.Return:
		case KeyCode.Dollar:
			return JoyStickInputHelper.NavigationButtonSelected();

		case KeyCode.UpArrow:
			return JoyStickInputHelper.upNavigation;

		case KeyCode.DownArrow:
			return JoyStickInputHelper.downNavigation;

		case KeyCode.LeftArrow:
			return JoyStickInputHelper.leftNavigation;

		case KeyCode.RightArrow:
			return JoyStickInputHelper.rightNavigation;

		default:
			return Input.GetKeyDown(kc);
		
		}
	}

	public static bool GetiCadeButtonDown(ActionButtons actionButton) {
		// The snapshot advances only on the first call each frame, so every call in a frame sees
		// the same edge: if ButtonH was false last frame and is true now, Jump is true for all of
		// them.
		if (Time.frameCount > lastFrameInputRead) {
			oldiCadeState = newiCadeState;
			newiCadeState = iCadeBinding.state;
			lastFrameInputRead = Time.frameCount;
		}
		switch ( actionButton ) {
		case ActionButtons.Jump:
			return ( !oldiCadeState.ButtonH && newiCadeState.ButtonH ) || ( !oldiCadeState.JoystickUp && newiCadeState.JoystickUp && jumpWithJoystickUp );
		
		case ActionButtons.Perk:
			return !oldiCadeState.ButtonG && newiCadeState.ButtonG;
		
		case ActionButtons.Pause:
			return !oldiCadeState.ButtonA && newiCadeState.ButtonA;
		}
		return false;
	}

	public static bool GetMogaButtonDown(ActionButtons actionButton) {
		switch ( actionButton ) {
		case ActionButtons.Jump:
			return !oldMogaState.buttonB && MogaController.buttonState.buttonB;
		
		case ActionButtons.Perk:
			return !oldMogaState.buttonPerk && MogaController.buttonState.buttonPerk;
		
		case ActionButtons.Pause:
			return !oldMogaState.buttonStart && MogaController.buttonState.buttonStart;
		}
		return false;
	}
	
	public enum ActionButtons {
		Left,
		Right,
		Jump,
		Attack,
		Perk,
		Pause
	}

	/// <summary>
	/// Actions without a case here, such as Perk and Pause, return false.
	/// </summary>
	public static bool GetiCadeButton(ActionButtons actionButton) {
		switch ( actionButton ) {
		case ActionButtons.Jump:
			return iCadeBinding.state.ButtonH || (iCadeBinding.state.JoystickUp && jumpWithJoystickUp);
		
		case ActionButtons.Attack:
			return iCadeBinding.state.ButtonF;
		
		case ActionButtons.Left:
			return iCadeBinding.state.JoystickLeft || iCadeBinding.state.ButtonB;
		
		case ActionButtons.Right:
			return iCadeBinding.state.JoystickRight || iCadeBinding.state.ButtonD;
		}
		return false;
	}
	
	public static bool GetMogaButton(ActionButtons actionButton) {
		switch ( actionButton ) {
			
		case ActionButtons.Jump:
			return MogaController.buttonState.buttonB;
		
		case ActionButtons.Attack:
			return MogaController.buttonState.buttonA;
		
		case ActionButtons.Left:
			return MogaController.buttonState.leftJoystick;
		
		case ActionButtons.Right:
			return MogaController.buttonState.rightJoystick;
		}
		return false;
	}

	/// <summary>
	/// Called from InputController.FixedUpdate when no player is set.
	/// </summary>
	public static void UpdateJoystickState() {
		JoyStickInputHelper.UpdateMenuNavigation();
	}

	public static void UpdateMogaState() {
	}
}
