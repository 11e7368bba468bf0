/*
 * Runs the start-of-game tutorial. Initialize shows hint objects already in the scene, while
 * InitializeMac and InitializeOuya create a prompt from a prefab instead. Each path starts one
 * CheckInput coroutine, which polls the player controller every frame. When it sees a move, jump
 * or shoot input, it plays a pop sound and removes the matching hint. Once no hint is left, it
 * starts enemy and muffin spawning. ForceHideTutorial skips the tutorial and starts spawning at
 * once.
 */
using UnityEngine;
using System.Collections;
using PSButtonsGUI = TutorialKeyboardGUI;

public class TutorialGUI : MonoBehaviour
{
	// Shown at the beginning of the game; each hint goes away once the player uses the indicated input.
	public GameObject tutorialMove;
	public GameObject tutorialShoot;
	public GameObject tutorialJump;
	
	public PSButtonsGUI psButtonsPrefab;
	public PSButtonsGUI keyboardButtonsPrefab;
	public PSButtonsGUI controllerOuyaButtonsPrefab;
	public PSButtonsGUI controllerGamestickButtonsPrefab;
	public PSButtonsGUI amazonStreamBoxButtonsPrefab;
	
	public GameObject tutorialMuffins;
	public Renderer[] tutorialMuffinsRenderers;
	
	IEnumerator CheckInput()
	{
		startedCheckingForInput = true;
		
		// Destroyed Unity objects compare as false, so the loop ends once every hint is destroyed,
		// including the prompt, which destroys its own object after its last text is hidden.
		while (tutorialJump || tutorialMove || tutorialShoot || psButtons)
		{
			if (tutorialMove || (psButtons && psButtons.textMove.gameObject.activeInHierarchy))
			 {
				// A nonzero horizontal movement counts as a move; a nonzero vertical movement,
				// checked below, counts as a jump.
				if (GamePlayController.Instance.playerController && GamePlayController.Instance.playerController.movementVector.x != 0)
				{
					AudioUtils.PlayClipAtPoint(GamePlayController.Instance.soundPop, Vector3.zero);
					
					if(psButtons)
						psButtons.HideMove();
					
					if (tutorialMove)
						Destroy(tutorialMove);
				}
			}
			if (tutorialJump || (psButtons && psButtons.textJump.gameObject.activeInHierarchy))
			{
				if (GamePlayController.Instance.playerController && GamePlayController.Instance.playerController.movementVector.y != 0)
				{
					AudioUtils.PlayClipAtPoint(GamePlayController.Instance.soundPop, Vector3.zero);

					if(psButtons)
						psButtons.HideJump();
					
					if (tutorialJump)
						Destroy(tutorialJump);
				}
			}
			if (tutorialShoot || (psButtons && psButtons.textShoot.gameObject.activeInHierarchy))
			{
				if (GamePlayController.Instance.playerController && GamePlayController.Instance.playerController.shootButton)
				{
					AudioUtils.PlayClipAtPoint(GamePlayController.Instance.soundPop, Vector3.zero);

					if(psButtons) 
						psButtons.HideShoot();
					
					if (tutorialShoot)
						Destroy(tutorialShoot);
				}
			}
			yield return null;
		}
		
		if(psButtons)
			Destroy(psButtons);
		
		// Spawning starts only after the loop ends.
		GamePlayController.Handler.StartSpawningEnemies();
		GamePlayController.Handler.StartSpawningMuffins();
		
		showingGUI = false;
	}
	
	public void ForceHideTutorial()
	{
		// CheckInput clears showingGUI when it finishes, so this does nothing afterwards and
		// spawning is not started a second time.
		if (showingGUI == true)
		{
			DeactivateAndDestroy();
			
			GamePlayController.Handler.StartSpawningEnemies();
			GamePlayController.Handler.StartSpawningMuffins();
			
			showingGUI = false;
		}
	}
	
	public void DeactivateAndDestroy()
	{
		if (tutorialMove)
		{
			Destroy(tutorialMove);
		}
		if (tutorialShoot)
		{
			Destroy(tutorialShoot);
		}
		if (tutorialJump)
		{
			Destroy(tutorialJump);
		}
		if (tutorialMuffins)
		{
			Destroy(tutorialMuffins);
		}
		if(psButtons)
		{
			// Deactivated first so the prompt vanishes right away, because Destroy is deferred to
			// the end of the frame and removes only the component.
			psButtons.gameObject.SetActive(false);
			Destroy(psButtons);
		}
		
		// Removing this component also stops a running CheckInput, so its end-of-loop spawning
		// cannot follow a forced hide.
		Destroy(this);
	}

	public void ShowMuffinsText()
	{
		if (tutorialMuffins)
		{
			// The renderers are enabled one by one as well as activating the object, because
			// HideMuffinsText disabled each one.
			foreach (Renderer r in tutorialMuffinsRenderers)
			{
				r.enabled = true;
			}
			
			tutorialMuffins.gameObject.SetActive(true);
		}
	}
	
	void HideMuffinsText()
	{
		if (tutorialMuffins)
		{
			foreach(Renderer r in tutorialMuffinsRenderers)
			{
				r.enabled = false;
			}
			
			tutorialMuffins.gameObject.SetActive(false);
		}
	}
	
	bool showingGUI = false;
	bool initialized = false;
	bool initializedMac = false;
	
	PSButtonsGUI psButtons;
	
	public bool ShowingGUI
	{
		get
		{
			return showingGUI;
		}
	}
	
	public bool Initialized
	{
		get
		{
			return initialized;
		}
	}
	
	public bool InitializedMac
	{
		get
		{
			return initializedMac;
		}
	}
	
	bool startedCheckingForInput = false;
	
	public void Initialize()
	{
		showingGUI = true;
		
		if (tutorialMove)
		{
			tutorialMove.SetActive(true);
		}
		if (tutorialShoot)
		{
			tutorialShoot.SetActive(true);
		}
		if (tutorialJump)
		{
			tutorialJump.SetActive(true);
		}
		
		// The muffin hint starts hidden and only appears through ShowMuffinsText.
		HideMuffinsText();
		
		// The flag is set inside CheckInput, so calling more than one initializer starts only one
		// polling loop.
		if (!startedCheckingForInput)
		{
			StartCoroutine(CheckInput());
		}
		
		initialized = true;
	}
	
	public void InitializeMac()
	{
		showingGUI = true;
		
		// The keyboard prompt replaces the scene hints, which are deactivated but kept; CheckInput
		// still destroys them when the matching input arrives.
		psButtons = Instantiate(keyboardButtonsPrefab) as PSButtonsGUI;
		
		MonoBehaviourExtensions.AddNewTextMeshesToLanguageUpdates(psButtons.gameObject);
		psButtons.ShowButtonsGUI(true, true, true);
		
		if (tutorialMove)
		{
			tutorialMove.SetActive(false);
		}
		if (tutorialShoot)
		{
			tutorialShoot.SetActive(false);
		}
		if (tutorialJump)
		{
			tutorialJump.SetActive(false);
		}
		
		HideMuffinsText();
		
		if (!startedCheckingForInput)
		{
			StartCoroutine(CheckInput());
		}
		
		initializedMac = true;
	}

	public void InitializeOuya()
	{
		showingGUI = true;
		
		psButtons = Instantiate(controllerOuyaButtonsPrefab) as PSButtonsGUI;
		
		MonoBehaviourExtensions.AddNewTextMeshesToLanguageUpdates(psButtons.gameObject);
		psButtons.ShowButtonsGUI(true, true, true);
		
		// Unlike the Mac path, the scene hints are destroyed outright here, and neither
		// initialized flag is set.
		if (tutorialMove)
		{
			Destroy(tutorialMove);
		}
		if (tutorialShoot)
		{
			Destroy(tutorialShoot);
		}
		if (tutorialJump)
		{
			Destroy(tutorialJump);
		}
		
		HideMuffinsText();
		
		if (!startedCheckingForInput)
		{
			StartCoroutine(CheckInput());
		}
	}
	
	public void HideMac()
	{
		// psButtons must already have been created by InitializeMac or InitializeOuya.
		psButtons.gameObject.SetActive(false);
	}
}
