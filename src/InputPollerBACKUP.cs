/*
 * Static input helpers that map gameplay actions to iCade and Moga states, plus menu-key checks
 * that combine the keyboard with the raw AxisX and AxisY joystick axes. UpdateJoystickState keeps
 * the last two axis readings. GetKeyDown treats a crossing of ±0.9 between those readings as an
 * arrow press, so UpdateJoystickState must be called once per poll for the edges to appear.
 */
using UnityEngine;

public class InputPollerBACKUP {
	private static MogaButtonState oldMogaState;   
	private static iCadeState oldiCadeState = iCadeBinding.state;
	private static iCadeState newiCadeState = iCadeBinding.state;
	public static bool jumpWithJoystickUp = false;
	private bool oldMogaButton;
	private bool oldMogaJoystickUp;
	private bool oldMogaSelect;
	private bool oldMogaPerk;

	/// <summary>
	/// Current and previous raw axis readings, shifted along by UpdateJoystickState.
	/// </summary>
	static Vector2 joystickMovement = Vector2.zero;
	static Vector2 oldJoystickMovement = Vector2.zero;
	
	private static int lastFrameInputRead = -1;
	
	public static bool GetKeyDown(KeyCode kc) {
		switch (kc) {
			// Enter
		case KeyCode.Return:
		case KeyCode.Dollar:
			// && binds tighter than ||, so the up-arrow exclusion applies only to Jump. The result
			// is Enter, or Attack, or a Jump press in a frame where up arrow did not also go down.
			return Input.GetKeyDown(kc) || Input.GetButtonDown("Attack") || Input.GetButtonDown("Jump") && !Input.GetKeyDown(KeyCode.UpArrow);
		case KeyCode.UpArrow:
			// Fires once when y crosses from above -0.9 to below it; e.g. -0.5 then -1 gives true,
			// while -1 then -1 gives false. Negative y counts as up here.
			return Input.GetKeyDown(kc) || oldJoystickMovement.y > -0.9f && joystickMovement.y < -0.9f;

		case KeyCode.DownArrow:
			// Mirror of the up check: fires once when y rises past 0.9.
			return Input.GetKeyDown(kc) || oldJoystickMovement.y < 0.9f && joystickMovement.y > 0.9f;

		case KeyCode.LeftArrow:
			// The x axis uses the same crossing rule, with negative x meaning left and positive x
			// meaning right.
			return Input.GetKeyDown(kc) || oldJoystickMovement.x > -0.9f && joystickMovement.x < -0.9f;

		case KeyCode.RightArrow:
			return Input.GetKeyDown(kc) || oldJoystickMovement.x < 0.9f && joystickMovement.x > 0.9f;

		default:
			return Input.GetKeyDown(kc);
		
		}
	}

	public static bool GetiCadeButtonDown(ActionButtons actionButton) {
		// The snapshot moves once per frame; later calls in the same frame reuse it.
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
			
		// Held state read straight from MogaController.buttonState; Perk and Pause fall through to
		// false.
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
	/// Moves the current reading to old before sampling, so each call yields one old/new pair for
	/// GetKeyDown.
	/// </summary>
	public static void UpdateJoystickState() {
		oldJoystickMovement = joystickMovement;
		joystickMovement.x = Input.GetAxisRaw("AxisX");
		joystickMovement.y = Input.GetAxisRaw("AxisY");
	}

	public static void UpdateMogaState() {
	}
}
