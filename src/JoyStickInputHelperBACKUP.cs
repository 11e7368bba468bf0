using UnityEngine;
 
public class JoyStickInputHelperBACKUP {

	private static float oldX = 0f;
	private static float oldY = 0f;
	private static float oldSecX = 0f;
	private static float oldSecY = 0f;
	public static bool upNav = false; // up direction on left stick
	public static bool downNav = false; // down direction on left stick
	public static bool leftNav = false; // left direction on left stick
	public static bool rightNav = false; // right direction on left stick

	private static int lastFrameInputRead = 0;

	private static bool? isShield = null;

	private static bool pausePressediOS = false;

	private static bool extendedController = false;

	private static int controllerId = -1;
	
	public static bool leftMove = false; // move character left
	public static bool rightMove = false; // move character right
	public static bool shootPressed = false;
	public static bool jumpPressed = false;
	public static bool perkPressed = false;

	private static int lastGameplayInputRead = 0;	//if not using delta time this will preventf movement counted twice

	public static bool IsSHIELD { get{
				return false;	
					
		} }

	public static bool IOSControllerConnected{ get{
			return false;		
		} }

	public static bool ExtendedIOSController{get{
			 return false;
		} }

	public static bool SamsungController{ get{
			return false;		
		} }

	public static void UpdateMenuNavigation(){

		if(Time.frameCount > lastFrameInputRead){

			lastFrameInputRead = Time.frameCount;
		}
	
	}

	public static void UpdateGamePlayInput(){

		if(Time.frameCount > lastGameplayInputRead){

			if(GConst.OuyaBuild){
				// Basic keyboard + DPAD
				float leftDpad = Input.GetAxis("AxisX");
				leftMove = (leftDpad < -0.1f || Input.GetButton("JB10"));
				rightMove = (leftDpad  > 0.1f || Input.GetButton("JB11"));
				
				// Buttons
				shootPressed = Input.GetButton("JB1"); // O-button (U+I)
				jumpPressed = (Input.GetButton("JB0")); // U-button (U+I)
				perkPressed = (Input.GetButton("JB2")); // A-button (U+I)
			
			}else if(GConst.AmazonStreamingBox){
				// Basic keyboard + DPAD
				float leftDpad = Input.GetAxis("AxisX");
				float rightDpad = Input.GetAxis("Axis5");
				leftMove = (leftDpad < -0.1f || rightDpad  < -0.1f);
				rightMove = (leftDpad > 0.1f || rightDpad   > 0.1f);
				
				// Buttons
				shootPressed = Input.GetButton("JB2"); // square button
				jumpPressed = (Input.GetButton("JB0")); // X-button, 0 for X-button actually
				perkPressed = Input.GetButton("JB3"); // Triangle button
			}
			else if(GConst.GameStickBuild){
				// Basic keyboard + DPAD
				float leftDpad = Input.GetAxis("AxisX");
				float rightDpad = Input.GetAxis("Axis5");
				leftMove = (leftDpad < -0.1f || rightDpad  < -0.1f);
				rightMove = (leftDpad > 0.1f || rightDpad   > 0.1f);
				
				// Buttons
				shootPressed = Input.GetButton("JB3"); // triangle button (also "Power" button)
				jumpPressed = (Input.GetButton("JB0")); // X-button
				perkPressed = Input.GetButton("JB1"); // Square button
			}
			else if(IsSHIELD || GConst.SamsungBuild || GConst.AmazonStreamingBox){
				
				// Basic keyboard + DPAD
				float leftDpad = Input.GetAxis("AxisX");
				float rightDpad = Input.GetAxis("Axis5");
				leftMove = (leftDpad < -0.1f || rightDpad  < -0.1f);
				rightMove = (leftDpad > 0.1f || rightDpad   > 0.1f);
				
				// Buttons
				shootPressed = Input.GetButton("JB3");
				jumpPressed = (Input.GetButton("JB0"));
				perkPressed = Input.GetButton("JB1");
			}
			else{			
				// Basic keyboard + DPAD
				leftMove = (Input.GetKey(KeyCode.LeftArrow));
				rightMove = (Input.GetKey(KeyCode.RightArrow));
				
				// Buttons
				shootPressed = Input.GetKey(KeyCode.Z) || (Application.platform == RuntimePlatform.WindowsPlayer && Input.GetButton("JB1"));
				jumpPressed = (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.X) || (Application.platform == RuntimePlatform.WindowsPlayer && Input.GetButton("JB0")));
				perkPressed = (Input.GetKey(KeyCode.Space) || (Application.platform == RuntimePlatform.WindowsPlayer && Input.GetButton("JB2")));
			}			


			lastGameplayInputRead = Time.frameCount;

		}
	}
	
	public static bool GamePlayPausePressed(){	
			return Input.GetKeyDown(KeyCode.Escape);
	}

	public static bool NavigationButtonSelected(){	return false;}
}
