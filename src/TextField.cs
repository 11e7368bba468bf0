/*
 * Draws an on-screen text field over a collider's screen area and keeps the typed text.
 */
using UnityEngine;

public class TextField : MonoBehaviour {
	
	public Camera menuCamera;
	public GUISkin guiSkinLarge;
	public GUISkin guiSkinSmall;
	
	Rect pixelBounds;

	string text;
	
	void Start () {
		pixelBounds = InputManager.TranslateButtonPoz(collider, menuCamera);
		
		// Flips y to count from the top: screen height 600, y 100 and rect height 50 give 450.
		pixelBounds.y = Screen.height - pixelBounds.y - pixelBounds.height;
		
		Destroy(collider);
	}
	
	void OnGUI()
	{
		if (Screen.width < 800)
		{
			GUI.skin = guiSkinSmall;
		}
		else
		{
			GUI.skin = guiSkinLarge;
		}
		text = GUI.TextField(pixelBounds, text);
	}
	
	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
		}
	}
}
