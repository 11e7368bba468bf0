/*
 * Shows blinking prompts for move, shoot and jump and hides each one when asked. ShowButtonsGUI
 * starts a blink coroutine for each requested prompt and activates its text. Each Hide method
 * stops that blink, hides the text, and checks whether the other texts are still active. It hides
 * shared button groups only when their partner texts are gone, and it destroys the whole object
 * once all three are hidden.
 */
using UnityEngine;
using System.Collections;

public class TutorialKeyboardGUI : MonoBehaviour
{
	public TextMesh textJump;
	public TextMesh textShoot;
	public TextMesh textMove;
	
	public GameObject buttonX;
	public GameObject buttonSquare;
	public GameObject buttonRight;
	public GameObject buttonLeft;
	
	public GameObject buttonXOff;
	public GameObject buttonSquareOff;
	public GameObject buttonRightOff;
	public GameObject buttonLeftOff;

	public void HideMove()
	{
		StopCoroutine("BlinkMovement");
		textMove.gameObject.SetActive(false);
		buttonRight.transform.parent.gameObject.SetActive(false);
		
		// Move is the last prompt only if jump and shoot texts are both inactive; then the whole
		// object goes.
		if (!textJump.gameObject.activeInHierarchy && 
			!textShoot.gameObject.activeInHierarchy)
		{
			Destroy(gameObject);
		}
	}
	
	public void HideShoot()
	{
		StopCoroutine("BlinkShoot");
		textShoot.gameObject.SetActive(false);
		buttonSquare.gameObject.SetActive(false);
		// After the blink stops, the button stays in its off state instead of whichever frame the
		// blink left it in.
		buttonSquareOff.gameObject.SetActive(true);
		
		// The square button's parent is hidden only once the jump text is gone too.
		if (!textJump.gameObject.activeInHierarchy)
		{
			buttonSquare.transform.parent.gameObject.SetActive(false);
			
			if (!textMove.gameObject.activeInHierarchy)
			{
				Destroy(gameObject);
			}
		}
	}
	
	public void HideJump()
	{
		StopCoroutine("BlinkJump");
		textJump.gameObject.SetActive(false);
		buttonX.gameObject.SetActive(false);
		buttonXOff.gameObject.SetActive(true);
		
		if (!textShoot.gameObject.activeInHierarchy)
		{
			buttonX.transform.parent.gameObject.SetActive(false);
			
			if (!textMove.gameObject.activeInHierarchy)
			{
				Destroy(gameObject);
			}
		}
	}
	
	public void ShowButtonsGUI(bool showMove, bool showShoot, bool showJump)
	{
		if (showMove)
		{
			// Stopping before starting keeps repeated calls from stacking blinks; stopping by name
			// works because each blink starts by name.
			StopCoroutine("BlinkMovement");
			StartCoroutine("BlinkMovement");
			
			textMove.gameObject.SetActive(true);
		}
		if (showShoot)
		{
			StopCoroutine("BlinkShoot");
			StartCoroutine("BlinkShoot");
			
			textShoot.gameObject.SetActive(true);
		}
		if (showJump)
		{
			StopCoroutine("BlinkJump");
			StartCoroutine("BlinkJump");
			
			textJump.gameObject.SetActive(true);
		}
	}
	
	IEnumerator BlinkMovement()
	{
		while (true)
		{
			// Left and right swap every 0.4 seconds, so each direction shows once every 0.8
			// seconds.
			buttonRight.gameObject.SetActive(false);
			buttonLeft.gameObject.SetActive(true);
			
			buttonRightOff.gameObject.SetActive(true);
			buttonLeftOff.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(0.4f);
			
			buttonRight.gameObject.SetActive(true);
			buttonLeft.gameObject.SetActive(false);
			
			buttonRightOff.gameObject.SetActive(false);
			buttonLeftOff.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(0.4f);
		}
	}
	
	IEnumerator BlinkJump()
	{
		while (true)
		{
			// The shoot blink below shows its off state first, while this jump blink shows its on
			// state first.
			buttonX.gameObject.SetActive(true);
			buttonXOff.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(0.4f);
			
			buttonX.gameObject.SetActive(false);
			buttonXOff.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(0.4f);
		}
	}
	
	IEnumerator BlinkShoot()
	{
		while (true)
		{
			buttonSquare.gameObject.SetActive(false);
			buttonSquareOff.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(0.4f);
			
			buttonSquare.gameObject.SetActive(true);
			buttonSquareOff.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(0.4f);
		}
	}
}
