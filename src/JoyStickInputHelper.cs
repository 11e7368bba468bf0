/*
 * Central input layer: InitializeControls registers named cInput actions with a keyboard key first
 * and a joystick-1 binding second, then, on a first run with a pad attached, picks a mapping from
 * the pad's name and overwrites them. Each frame the game calls UpdateMenuNavigation and
 * UpdateGamePlayInput, which latch results into the public static flags; the query methods read
 * cInput directly. All state is static, so InitializeControls must run before any read.
 */
using UnityEngine;

/*
 * This class has the role to send all the input that the player gives to the game.
 * The game only calls methods in this class for input so that keyboard, gamepad or mobile input
 * will be managed from here.
 * */
public class JoyStickInputHelper {
	private static float oldX;
	private static float oldY;
	
	private static float oldSecX;
	private static float oldSecY;
	
	private static int controllerId = -1;
	
	public static bool IsSHIELD { get { return false; } }
	public static bool IOSControllerConnected { get { return false; } }
	public static bool ExtendedIOSController { get { return false; } }
	public static bool SamsungController { get { return false; } }

	
	
	//input for Navigating in menus
	public static bool upNavigation; 
	public static bool downNavigation;
	public static bool leftNavigation;
	public static bool rightNavigation;
	
	private static int lastFrameInputRead = 0; //to filter the frame input for not clicking more buttons in a menu in the same frame
	//input for Moving in game
	private static bool? isShield;
	private static bool pausePressediOS; //to store the pressed pause button on ios, because there we can only check once if a touch began
	//whether or not the controller is the iOS exteneded gamepad
	private static bool extendedController = false;
	
	public static bool leftMove; //keyboard controls clean...
	public static bool rightMove;
	
	
	public static bool shootPressed;
	public static bool jumpPressed;
	public static bool perkPressed;
	private static int lastGameplayInputRead = 0; //to filter the frame input for not clicking more buttons in gameplay in the same frame
	
	//Set keyboard and joypad controls
	 
	
	private static void SetControl(
		string leftNAV, string leftNAVsec,
		string rightNAV, string rightNAVSec,
		string upNAV, string upNAVSec,
		string downNAV, string downNAVsec,
		string selectNAV,
		string backNAV,
		string jump, string jumpSec,
		string shoot, string shootSec,
		string perk,
		string pause,
		string left, string leftSec,
		string right, string rightSec){
		// A null secondary binding picks the one-binding overload; select, back, perk and pause
		// always get only their primary key.
		if(leftNAVsec != null){
    		cInput.SetKey("LeftNAV", leftNAV, leftNAVsec);
    	}else{
    		cInput.SetKey("LeftNAV", leftNAV);
    	}
		if(rightNAVSec != null){
    		cInput.SetKey("RightNAV", rightNAV, rightNAVSec);
    	}else{
    		cInput.SetKey("RightNAV", rightNAV);
    	}
		if(upNAVSec != null){
    		cInput.SetKey("UpNAV", upNAV, upNAVSec);
    	}else{
    		cInput.SetKey("UpNAV", upNAV);
    	}
		if(downNAVsec != null){
    		cInput.SetKey("DownNAV", downNAV, downNAVsec);
    	}else{
    		cInput.SetKey("DownNAV", downNAV);
    	}
		
		cInput.SetKey("SelectNAV", selectNAV);
    	cInput.SetKey("BackNAV", backNAV);
		if(jumpSec != null){
    		cInput.SetKey("Jump", jump, jumpSec);
    	}else{
    		cInput.SetKey("Jump", jump);
    	}
		if(shootSec != null){
    		cInput.SetKey("Shoot", shoot, shootSec);
    	}else{
    		cInput.SetKey("Shoot", shoot);
    	}
    	cInput.SetKey("Perk", perk);
    	cInput.SetKey("Pause", pause);
		if(leftSec != null){
    		cInput.SetKey("Left", left, leftSec);
    	}else{
    		cInput.SetKey("Left", left);
    	}
		if(rightSec != null){
    		cInput.SetKey("Right", right, rightSec);
    	}else{
    		cInput.SetKey("Right", right);
    	}
		
		// Each axis takes its negative action first, so Left drives HorizontalGAME below zero and
		// DownNAV drives VerticalNAV below zero; UpdateMenuNavigation reads that negative side as
		// upNavigation.
		cInput.SetAxis("HorizontalGAME", "Left", "Right", 100f, 1000f);
    	cInput.SetAxis("HorizontalNAV", "LeftNAV", "RightNAV", 100f, 1000f);
    	cInput.SetAxis("VerticalNAV", "DownNAV", "UpNAV", 100f, 1000f);
		
	}
	
    public static void InitializeControls() {
		
    	// Duplicates must be allowed because the same keys serve several actions, such as UpArrow
    	// for navigation and Jump, Escape for BackNAV and Pause, and LeftArrow for LeftNAV and
    	// Left.
    	cInput.allowDuplicates = true;
		if(GConst.SteamBuild){
			// Both builds pass DownArrow with Joy1 Axis 7+ as the up pair and UpArrow with Axis 7- as
			// the down pair, so UpArrow feeds DownNAV, pulls VerticalNAV negative and yields
			// upNavigation.
			SetControl(
				"LeftArrow", "Joy1 Axis 6-",
				"RightArrow", "Joy1 Axis 6+",
				"DownArrow", "Joy1 Axis 7+",
				"UpArrow", "Joy1 Axis 7-",
				"Return",
				"Escape",
				"UpArrow", "Joystick1Button0",
				"Z", "Joystick1Button2",
				"Space",
				"Escape",
				"LeftArrow", "Joy1 Axis 1-",
				"RightArrow", "Joy1 Axis 1+");
		}else{
			SetControl(
				"LeftArrow", "Joy1 Axis 6-",
				"RightArrow", "Joy1 Axis 6+",
				"DownArrow", "Joy1 Axis 7+",
				"UpArrow", "Joy1 Axis 7-",
				"Return",
				"Escape",
				"UpArrow", "Joystick1Button0",
				"Z", "Joystick1Button2",
				"Space",
				"Escape",
				"LeftArrow", "Joy1 Axis 1-",
				"RightArrow", "Joy1 Axis 1+");
		}
		// Runs after the defaults so that a detected pad's ChangeKey calls overwrite them.
		FirstSetupController();
    }
	
	
	//------------------------
	//----- Setup protocol ---
	//------------------------
	private static void FirstSetupController() {
		// This is to check whether we already set up the controller somehow in the past and stored a pref for it
		if(!PrefsWriter.GetValue<bool>(Prefs.CONTROLLER_SET, false)) {
			// If we haven't set it up for the game, we try to autodetect the controller and override what the options menu sets up
			
			string[] joystickNames = Input.GetJoystickNames();
			if(joystickNames.Length > 0) {
				// Then we will try to detect the controller
				if(joystickNames[0].ToLower().Contains("xbox")) {
					SetupXboxController();
				} else if(joystickNames[0].ToLower().Contains("logitech")) {
					SetupLogitechController();
				} else {
					SetupGenericController();
				}
				PrefsWriter.SetValue<bool>(Prefs.CONTROLLER_SET, true);
			}
		}
	}
	
	// SETTING UP CONTROLLER BUTTON MAPPINGS CORRECTLY
	// First generate a list of the joystick names,
	// then go thru and choose the proper mapping.
	
	// XBOX 360 CONTROLLER
	public static void SetupXboxController() {
		// Nav Controls
		cInput.ChangeKey("LeftNAV", "LeftArrow", "Joy1 Axis 1-");
		cInput.ChangeKey("RightNAV", "RightArrow", "Joy1 Axis 1+");
		cInput.ChangeKey("UpNAV", "DownArrow", "Joy1 Axis 2+");
		cInput.ChangeKey("DownNAV", "UpArrow", "Joy1 Axis 2-");
		cInput.ChangeKey("SelectNAV", "Return", "Joystick1Button0");
		cInput.ChangeKey("BackNAV", "Escape", "Joystick1Button1");
		// Game Controls
		cInput.ChangeKey("Jump", "UpArrow", "Joystick1Button0");
		cInput.ChangeKey("Shoot", "Z", "Joystick1Button2");
		cInput.ChangeKey("Perk", "Space", "Joystick1Button1");
		cInput.ChangeKey("Pause", "Escape", "Joystick1Button6");
		cInput.ChangeKey("Left", "LeftArrow", "Joy1 Axis 1-");
		cInput.ChangeKey("Right", "RightArrow", "Joy1 Axis 1+");
	}
	
	public static void SetupGenericController() {
		// Nav Controls
		cInput.ChangeKey("LeftNAV", "LeftArrow", "Joy1 Axis 1-");
		cInput.ChangeKey("RightNAV", "RightArrow", "Joy1 Axis 1+");
		cInput.ChangeKey("UpNAV", "DownArrow", "Joy1 Axis 2+");
		cInput.ChangeKey("DownNAV", "UpArrow", "Joy1 Axis 2-");
		cInput.ChangeKey("SelectNAV", "Return", "Joystick1Button3");
		cInput.ChangeKey("BackNAV", "Escape", "Joystick1Button1");
		// Game Controls
		cInput.ChangeKey("Jump", "UpArrow", "Joystick1Button2");
		cInput.ChangeKey("Shoot", "Z", "Joystick1Button3");
		cInput.ChangeKey("Perk", "Space", "Joystick1Button1");
		cInput.ChangeKey("Pause", "Escape", "Joystick1Button12");
		cInput.ChangeKey("Left", "LeftArrow", "Joy1 Axis 1-");
		cInput.ChangeKey("Right", "RightArrow", "Joy1 Axis 1+");
	}
	
	/// <summary>
	/// Unlike the other two mappings, navigation and movement use Axis 5 and 6, and UpNAV takes
	/// DownArrow with Axis 6-.
	/// </summary>
	public static void SetupLogitechController() {
		// Nav Controls
		cInput.ChangeKey("LeftNAV", "LeftArrow", "Joy1 Axis 5-");
		cInput.ChangeKey("RightNAV", "RightArrow", "Joy1 Axis 5+");
		cInput.ChangeKey("UpNAV", "DownArrow", "Joy1 Axis 6-");
		cInput.ChangeKey("DownNAV", "UpArrow", "Joy1 Axis 6+");
		cInput.ChangeKey("SelectNAV", "Return", "Joystick1Button1");
		cInput.ChangeKey("BackNAV", "Escape", "Joystick1Button2");
		// Game Controls
		cInput.ChangeKey("Jump", "UpArrow", "Joystick1Button1");
		cInput.ChangeKey("Shoot", "Z", "Joystick1Button0");
		cInput.ChangeKey("Perk", "Space", "Joystick1Button2");
		cInput.ChangeKey("Pause", "Escape", "Joystick1Button8");
		cInput.ChangeKey("Left", "LeftArrow", "Joy1 Axis 5-");
		cInput.ChangeKey("Right", "RightArrow", "Joy1 Axis 5+");
	}
	
	
    public static void UpdateMenuNavigation() {
        // lastFrameInputRead makes this run at most once per frame, so several callers in one
        // frame see the same flags instead of a second call clearing the edge the first one found.
        if (Time.frameCount > lastFrameInputRead) {
			//keyboard and NAV Joypad
	        float vert = cInput.GetAxis("VerticalNAV");
	        float hor = cInput.GetAxis("HorizontalNAV");
		
	
            // Edge detection with a 0.1 dead zone: a flag is true only on the frame the axis
            // crosses the threshold. Example: oldY 0 and vert -1 set upNavigation; next frame oldY
            // is -1, so holding gives false.
            upNavigation = (vert < -0.1f && oldY > -0.1f);
            downNavigation = (vert > 0.1f && oldY < 0.1f);
            leftNavigation = (hor < -0.1f && oldX > -0.1f);
            rightNavigation = (hor > 0.1f && oldX < 0.1f);
	
	        oldX = hor;
	        oldY = vert;
			lastFrameInputRead = Time.frameCount;
		}
    }
	
    public static void UpdateGamePlayInput() {
        if (Time.frameCount > lastGameplayInputRead){
			float horizontal = cInput.GetAxis("HorizontalGAME");
    	    // Unlike navigation these are level flags, true on every frame the stick or key is
    	    // held.
    	    leftMove = (horizontal < -0.1f);
        	rightMove = (horizontal > 0.1f);
        
         	shootPressed = cInput.GetKey("Shoot");
			jumpPressed = cInput.GetKey("Jump");
			perkPressed = cInput.GetKey("Perk");
  			lastGameplayInputRead = Time.frameCount;
        }
    }
	
	public static bool GamePlayPausePressed() {
		// GetKey is true on every frame Pause is held, not just the first.
		return cInput.GetKey("Pause");
	}
	
	public static bool NavigationBackPressed() {
		// GetKeyUp fires only on the frame the button is released, so a held button does nothing
		// until let go.
		return cInput.GetKeyUp("BackNAV");
	}
	
	public static bool NavigationButtonSelected() {
		return cInput.GetKeyUp("SelectNAV");
	}
	
	public static bool StandaloneMovieSkip() {
		// Polled each frame by the splash-screen movie loop, so holding Pause or Perk skips the
		// intro.
		return cInput.GetButton("Pause") || cInput.GetButton("Perk");
	}
}
