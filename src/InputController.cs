/*
 * Turns touch, keyboard, joystick and Moga controller input into movement, jump, attack and zoom
 * commands for a PlayerController, and raises pause and perk events. InitUI picks an entry of
 * mainGUILayouts and places the on-screen buttons. It then calls InitUIControlsBounds, which turns
 * their colliders into screen rectangles that ReadTouchInput hit-tests. The Read methods write a
 * shared set of pressing/holding flags, and HandleInput applies them to the player. Each
 * FixedUpdate with a living player hands this controller to ConditionalCompile.UpdateGamePlayInput
 * and then calls HandleInput. Without a player, only joystick menu state is polled.
 */
using UnityEngine;
using System;

public class InputController : MonoBehaviour {
	
	/// <summary>
	/// Indexed by InitUI with 0, 1 or 2, so the array needs an entry for whichever index is chosen.
	/// </summary>
	public MainGUILayout[] mainGUILayouts;
	public Transform buttonAttack;
	public Transform buttonJump;
	public Transform buttonLeft;
	public Transform buttonRight;
	public Transform buttonPause;
	public Transform buttonPerk;
	/// <summary>
	/// Hidden in Awake; null entries are skipped.
	/// </summary>
	public MeshRenderer buttonAttackHighlight;
	public MeshRenderer buttonJumpHighlight;
	public MeshRenderer buttonRightHighlight;
	public MeshRenderer buttonLeftHighlight;
	public Transform rageMeter;
	public Transform topLeftUI;

	/// <summary>
	/// Set through PlayerControllerRef; while it is null, FixedUpdate only polls joystick menu
	/// state.
	/// </summary>
	PlayerController playerController;
	
	/// <summary>
	/// Screen-space rectangles built by InitUIControlsBounds; until it runs they are zero-sized, so
	/// Contains is false and touches hit nothing.
	/// </summary>
	Rect boundsAttack;
	Rect boundsJump;
	Rect boundsLeft; 
	Rect boundsRight; 
	Rect boundsPause; 
	Rect boundsPerk; 
	/// <summary>
	/// Region left of the pause button and above the lowest top edge of the four main controls;
	/// both pinch fingers must be inside it.
	/// </summary>
	Rect boundsZoom;
		
	/// <summary>
	/// Scratch copies of touches for the current ReadTouchInput call; they mean nothing between
	/// calls.
	/// </summary>
	Touch touch;
	Touch touch1; 
	Touch touch2;
	Vector2 touchPosition;
	
	/// <summary>
	/// Signed pinch amount for this step, positive when the fingers move together; reset to zero at
	/// the start of each ReadTouchInput.
	/// </summary>
	float zoomDistance;
	/// <summary>
	/// Scales a pixel change in finger separation into a zoom amount, e.g. fingers 40 px closer
	/// give 0.05 * 40 = 2.
	/// </summary>
	public float pinchZoomMoveFactor = 0.05f;
	
	/// <summary>
	/// Written by whichever Read method ran and consumed by HandleInput.
	/// </summary>
	bool pressingLeftButton;
	bool pressingRightButton;
	
	bool holdingJumpButton;
	bool pressingAttackButton;
	/// <summary>
	/// Jump state seen by the previous HandleInput, used to turn a held jump into a single
	/// jumpStartButton edge.
	/// </summary>
	bool previouslyHoldingJumpButton;
	
	bool pressingZoomInButton;
	bool pressingZoomOutButton;
	
	int buttonIDJump = -1;
	
	public event EventHandler onPauseButtonPressed;
	public event EventHandler onPerkButtonPressed;

	/// <summary>
	/// Set by SetPerkButtonActive; while false, taps on the perk area are ignored.
	/// </summary>
	bool perkButtonActive = false;

	void Awake() {
		if ( buttonAttackHighlight != null ) {
			buttonAttackHighlight.enabled = false;
		}
		if ( buttonJumpHighlight != null ) {
			buttonJumpHighlight.enabled = false;
		}
		if ( buttonRightHighlight != null ) {
			buttonRightHighlight.enabled = false;
		}
		if ( buttonLeftHighlight != null ) {
			buttonLeftHighlight.enabled = false;
		}
		// Loads whether pushing the joystick up counts as jump (default false) into the shared
		// InputPoller flag used by the iCade and keyboard paths.
		InputPoller.jumpWithJoystickUp = PrefsWriter.GetValue<bool>("JoystickUpJumps",false);
	}

	/// <summary>
	/// Converts each button collider into a screen Rect with InputManager.TranslateButtonPoz and
	/// the main camera; it must run again after the buttons move, as InitUILayout does.
	/// </summary>
	public void InitUIControlsBounds() {
		Camera camera = Camera.main;
		boundsAttack = InputManager.TranslateButtonPoz(buttonAttack.collider, camera);
		boundsJump = InputManager.TranslateButtonPoz(buttonJump.collider, camera);
		boundsLeft = InputManager.TranslateButtonPoz(buttonLeft.collider, camera);
		boundsRight = InputManager.TranslateButtonPoz(buttonRight.collider, camera);
		boundsPause = InputManager.TranslateButtonPoz(buttonPause.collider, camera);
		boundsPerk = InputManager.TranslateButtonPoz(buttonPerk.collider, camera);

		// Lowest top edge (y + height) of the four main controls, e.g. tops at 180, 200, 220 and
		// 260 give 180.
		float minButtonY = Mathf.Min ( new float[]{ boundsLeft.y + boundsLeft.height, boundsRight.y + boundsRight.height, boundsAttack.y + boundsAttack.height, boundsJump.y + boundsJump.height });
		// Spans from the left edge to the pause button's left side, and from minButtonY to the
		// screen top; e.g. minButtonY 180 on a 768 px screen gives a height of 588.
		boundsZoom = new Rect ( 0f, minButtonY, boundsPause.x, Screen.height - minButtonY );
	}

	/// <summary>
	/// Copies each control's position, scale and BoxCollider center and size from the chosen
	/// layout. The casts throw if a collider is not a BoxCollider. Bounds are rebuilt last because
	/// they depend on the new collider geometry.
	/// </summary>
	void InitUILayout(int layoutNumber) {
		buttonLeft.localPosition		= mainGUILayouts[layoutNumber].ArrowLeftLocalPosition;
		buttonLeft.localScale			= mainGUILayouts[layoutNumber].ArrowLeftLocalScale;
		((BoxCollider)buttonLeft.collider).center = mainGUILayouts[layoutNumber].ArrowLeftColliderCenter;
		((BoxCollider)buttonLeft.collider).size = mainGUILayouts[layoutNumber].ArrowLeftColliderSize;
		
		buttonRight.localPosition		= mainGUILayouts[layoutNumber].ArrowRightLocalPosition;
		buttonRight.localScale			= mainGUILayouts[layoutNumber].ArrowRightLocalScale;
		((BoxCollider)buttonRight.collider).center = mainGUILayouts[layoutNumber].ArrowRightColliderCenter;
		((BoxCollider)buttonRight.collider).size = mainGUILayouts[layoutNumber].ArrowRightColliderSize;
		
		buttonAttack.localPosition		= mainGUILayouts[layoutNumber].AttackButtonLocalPosition;
		buttonAttack.localScale			= mainGUILayouts[layoutNumber].AttackButtonLocalScale;
		((BoxCollider)buttonAttack.collider).center = mainGUILayouts[layoutNumber].AttackButtonColliderCenter;
		((BoxCollider)buttonAttack.collider).size = mainGUILayouts[layoutNumber].AttackButtonColliderSize;
		
		buttonJump.localPosition		= mainGUILayouts[layoutNumber].JumpButtonLocalPosition;
		buttonJump.localScale			= mainGUILayouts[layoutNumber].JumpButtonLocalScale;
		((BoxCollider)buttonJump.collider).center = mainGUILayouts[layoutNumber].JumpButtonColliderCenter;
		((BoxCollider)buttonJump.collider).size = mainGUILayouts[layoutNumber].JumpButtonColliderSize;

		buttonPerk.localPosition		= mainGUILayouts[layoutNumber].PerkButtonLocalPosition;
		buttonPerk.localScale			= mainGUILayouts[layoutNumber].PerkButtonLocalScale;
		((BoxCollider)buttonPerk.collider).center = mainGUILayouts[layoutNumber].PerkButtonColliderCenter;
		((BoxCollider)buttonPerk.collider).size = mainGUILayouts[layoutNumber].PerkButtonColliderSize;

		buttonPause.transform.localPosition		= mainGUILayouts[layoutNumber].PauseButtonLocalPosition;
		buttonPause.transform.localScale			= mainGUILayouts[layoutNumber].PauseButtonLocalScale;
		((BoxCollider)buttonPause.collider).center = mainGUILayouts[layoutNumber].PauseButtonColliderCenter;
		((BoxCollider)buttonPause.collider).size = mainGUILayouts[layoutNumber].PauseButtonColliderSize;
		
		// The top-left UI only takes a scale; the rage meter takes both a position and a scale.
		topLeftUI.localScale		= mainGUILayouts[layoutNumber].TopLeftUILocalScale;
		rageMeter.localPosition		= mainGUILayouts[layoutNumber].RageMeterLocalPosition;
		rageMeter.localScale		= mainGUILayouts[layoutNumber].RageMeterLocalScale;
		
		InitUIControlsBounds();
	}
	
	/// <summary>
	/// The stored boolean preference (default false) takes priority over the tablet check;
	/// otherwise layout 0 is used.
	/// </summary>
	public void InitUI() {
		if ( PrefsWriter.GetValue<bool>("rebel at device",false)) {
			InitUILayout(2);
		}
		else if (ConditionalCompile.IsTablet) {
			InitUILayout(1);
		} else {
			InitUILayout(0);
		}
	}
	
	/// <summary>
	/// Write-only. FixedUpdate treats a null or destroyed player as no player.
	/// </summary>
	public PlayerController PlayerControllerRef {
		set {
			playerController = value;
		}
	}
	
	/// <summary>
	/// While the player is dead, clearing previouslyHoldingJumpButton makes a jump still held
	/// afterwards count as a fresh press.
	/// </summary>
	void FixedUpdate () {
		if (playerController) {
			if (playerController.Alive) {
				// Input is refreshed before HandleInput so the player acts on this step's flags.
				ConditionalCompile.UpdateGamePlayInput(this);
				HandleInput();
			} else {
				previouslyHoldingJumpButton = false;
			}
		} else {
			InputPoller.UpdateJoystickState();
		}
	}
	
	/// <summary>
	/// Copies JoyStickInputHelper gameplay state into the flags and returns true if any mapped
	/// control, zoom keys included, is active. Pause and perk fire on every call where their state
	/// reads true.
	/// </summary>
	public bool ReadKeysInput ( ) {
		bool pressedKey = false;

		JoyStickInputHelper.UpdateGamePlayInput();
		pressingLeftButton = JoyStickInputHelper.leftMove;
		pressingRightButton = JoyStickInputHelper.rightMove;
		pressingAttackButton = JoyStickInputHelper.shootPressed;
		holdingJumpButton = JoyStickInputHelper.jumpPressed;
		bool holdingPerkButton = JoyStickInputHelper.perkPressed;
		bool holdingPauseButton = JoyStickInputHelper.GamePlayPausePressed();
		
		if ( pressingLeftButton || pressingRightButton || pressingAttackButton || holdingJumpButton || holdingPerkButton || holdingPauseButton ) {
			pressedKey = true;
		}
		
		// Keyboard zoom is read only on builds outside this list; on listed builds the zoom flags
		// are left as they were.
		if ( !(GConst.AmazonStreamingBox || GConst.GameStickBuild || GConst.OuyaBuild || JoyStickInputHelper.IsSHIELD || GConst.SamsungBuild)) {
			// V or left shift zooms in, C or right shift zooms out; HandleInput ignores both when
			// they are held together.
			if ( Input.GetKey(KeyCode.V) || Input.GetKey(KeyCode.LeftShift) ) {
				pressingZoomInButton = true;
				pressedKey = true;
			}
			else {
				pressingZoomInButton = false;
			}
			
			if ( Input.GetKey(KeyCode.C) || Input.GetKey(KeyCode.RightShift) ) {
				pressingZoomOutButton = true;
				pressedKey = true;
			}
			else {
				pressingZoomOutButton = false;
			}
		}

		if ( holdingPauseButton && onPauseButtonPressed != null ) {
			onPauseButtonPressed( null, null );
		}
		
		if ( holdingPerkButton && onPerkButtonPressed != null ) {
			onPerkButtonPressed( null, null );
		}
		
		return pressedKey;
	}
	
	/// <summary>
	/// Reads named axes and buttons directly; the stick must pass ±0.9, e.g. -0.95 on AxisX means
	/// left. Pause and perk fire only on the frame the key goes down.
	/// </summary>
	public void ReadMacKeysInput() {
		float joystickHorizontal = Input.GetAxisRaw("AxisX");
		float joystickVertical = Input.GetAxisRaw("AxisY");
		
		pressingLeftButton = Input.GetButton("Left") || joystickHorizontal < -0.9f;
		pressingRightButton = Input.GetButton("Right") || joystickHorizontal > 0.9f;
		pressingAttackButton = Input.GetButton("Attack");
		pressingZoomInButton = Input.GetKey(KeyCode.V) || Input.GetKey(KeyCode.LeftShift);
		pressingZoomOutButton = Input.GetKey(KeyCode.C) || Input.GetKey(KeyCode.RightShift);

		// AxisY below -0.9 counts as jump only when the joystick-up option loaded in Awake is on.
		holdingJumpButton = Input.GetButton("Jump") || ( joystickVertical < -0.9f && InputPoller.jumpWithJoystickUp );

		if ( Input.GetKeyDown(KeyCode.Escape) && onPauseButtonPressed != null ) {
			onPauseButtonPressed( null, null );
		}
		
		if ( Input.GetButtonDown("Slowdown Perk") && onPerkButtonPressed != null ) {
			onPerkButtonPressed( null, null );
		}
		
	}

	/// <summary>
	/// With no Moga connected, every flag is left untouched and the method returns false. Otherwise
	/// movement, attack and jump are overwritten, zoom is not, and it returns whether any of those
	/// four is held.
	/// </summary>
	public bool UpdateMogaInput() {
			if (MogaController.connected) {
				InputPoller.UpdateMogaState();
	
				pressingAttackButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Attack);
				holdingJumpButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Jump);
				pressingLeftButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Left);
				pressingRightButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Right);

				// Perk and pause use InputPoller's down-edge checks rather than the held state.
				if ( InputPoller.GetMogaButtonDown(InputPoller.ActionButtons.Perk) && onPerkButtonPressed != null ) {
					onPerkButtonPressed( null, null );
				}
				
				if ( InputPoller.GetMogaButtonDown(InputPoller.ActionButtons.Pause) && onPauseButtonPressed != null ) {
					onPauseButtonPressed( null, null );
				}
				
				return pressingAttackButton || holdingJumpButton || pressingLeftButton || pressingRightButton;
			}
			return false;
		}
	
	/// <summary>
	/// Clears every flag and zoomDistance, then tests each touch against the button rectangles. A
	/// button counts only while its GameObject is active in the hierarchy.
	/// </summary>
	public void ReadTouchInput() {
		int touchCount = Input.touchCount;
		bool touchedUI = false;
		
		pressingLeftButton = false;
		pressingRightButton = false;
		pressingAttackButton = false;
		pressingZoomInButton = false;
		pressingZoomOutButton = false;
		holdingJumpButton = false;
		zoomDistance = 0f;
		for ( int i = 0; i < touchCount; ++i ) {

			touch = Input.GetTouch(i);

			touchPosition = touch.position;
			
			// Left takes priority over right, and a touch on either arrow skips the attack, jump,
			// pause and perk tests. The !pressing checks let a second touch on an already pressed
			// button fall through to the later tests.
			if ( !pressingLeftButton && boundsLeft.Contains(touchPosition) && buttonLeft.gameObject.activeInHierarchy ) {
				pressingLeftButton = true;
				touchedUI = true;
			}
			else if ( !pressingRightButton && boundsRight.Contains(touchPosition) && buttonRight.gameObject.activeInHierarchy ) {
				pressingRightButton = true;
				touchedUI = true;
			}
			else {
				// This is the part where we support multi-touch controls for melee/jump/pause
				if ( !pressingAttackButton && boundsAttack.Contains(touchPosition) && buttonAttack.gameObject.activeInHierarchy ) {
					pressingAttackButton = true;
					touchedUI = true;
				}
				
				// Not an else, so a touch inside overlapping attack and jump rectangles sets both.
				if ( !holdingJumpButton && boundsJump.Contains(touchPosition) && buttonJump.gameObject.activeInHierarchy ) {
					holdingJumpButton = true;
					touchedUI = true;
				}
				
				// Pause and perk react only in the Began phase, so a held finger raises the event
				// once. Pause wins where both rectangles contain the point.
				if ( touch.phase == TouchPhase.Began ) {
					if ( boundsPause.Contains(touchPosition) && buttonPause.gameObject.activeInHierarchy ) {
						if ( onPauseButtonPressed != null ) {
							onPauseButtonPressed( null, null );
						}
						touchedUI = true;
					}
					else if ( perkButtonActive && boundsPerk.Contains(touchPosition) && buttonPerk.gameObject.activeInHierarchy ) {
						if ( onPerkButtonPressed != null ) {
							onPerkButtonPressed( null, null );
						}
						touchedUI = true;
					}
				}
			}
		}
		
		// Pinch zoom needs exactly two touches, neither on a control, both inside boundsZoom and
		// both moving.
		if ( touchCount == 2 && !touchedUI) {
			touch1 = Input.GetTouch(0);
			touch2 = Input.GetTouch(1);
			
			if ( boundsZoom.Contains( touch1.position ) && boundsZoom.Contains( touch2.position ) &&
					touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved ) {
				Vector2 touch1PreviousPosition = touch1.position - touch1.deltaPosition;
				Vector2 touch2PreviousPosition = touch2.position - touch2.deltaPosition;
				
				Vector2 oldTouchDistance = touch1PreviousPosition - touch2PreviousPosition;
				Vector2 currentTouchDistance = touch1.position - touch2.position;
				
				// Old separation minus new: fingers going from 300 to 260 px apart give 0.05 * 40
				// = 2, and from 260 to 300 give -2.
				zoomDistance = pinchZoomMoveFactor * ( ( oldTouchDistance.magnitude - currentTouchDistance.magnitude ) ); 
			}
		}
	}
	
	/// <summary>
	/// Needs playerController to be set, as FixedUpdate ensures.
	/// </summary>
	public void HandleInput() {
		if ( holdingJumpButton ) {
			// jumpStartButton is set only on the first step of a hold and cleared on release;
			// movementVector.y stays 1 for the whole hold.
			if ( !previouslyHoldingJumpButton ) {
				previouslyHoldingJumpButton = true;
				playerController.jumpStartButton = true;
			}
			playerController.movementVector.y = 1f;
		}
		else {
			playerController.jumpStartButton = false;
			previouslyHoldingJumpButton = false;
			playerController.movementVector.y = 0f;
		}
		playerController.ShootButton = pressingAttackButton;

		if ( zoomDistance != 0f ) {
			// The value is negated and clamped to [-1, 1], so a pinch of 2 becomes
			// ZoomManually(-1).
			GamePlayController.Instance.currCamera.ZoomManually( Mathf.Clamp(-zoomDistance, -1f, 1f) );
		}
		
		if ( pressingZoomInButton && !pressingZoomOutButton ) {
			GamePlayController.Instance.currCamera.ZoomManually( 0.3f );
		}
		
		if ( pressingZoomOutButton && !pressingZoomInButton ) {
			GamePlayController.Instance.currCamera.ZoomManually( -0.3f );
		}
	
		// Horizontal input is ignored while BullCharging, which keeps the current
		// movementVector.x. Otherwise left alone gives -1, right alone gives 1 and neither gives
		// 0. With both held, the second block runs last, so right wins with 1.
		if ( !playerController.BullCharging ) {
			if ( pressingLeftButton ) {
				playerController.movementVector.x = -1f;
			}
			else if ( !pressingRightButton ) {
				playerController.movementVector.x = 0f;
			}
			
			if ( pressingRightButton ) {
				playerController.movementVector.x = 1f;
			}
			else if ( !pressingLeftButton ) {
				playerController.movementVector.x = 0f;
			}
		}
	}

	/// <summary>
	/// Shows or hides the perk button, and makes ReadTouchInput accept or ignore taps on its area.
	/// </summary>
	public void SetPerkButtonActive(bool aValue) {
		buttonPerk.gameObject.SetActive(aValue);
		perkButtonActive = aValue;
	}
}
