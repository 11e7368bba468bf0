/*
 * Drives one selectable character upgrade card on the pause menu's level-up screen. Awake and
 * OnEnable load the card's data, saved level and unlock status. UpdateProperties turns the
 * per-level percentage tables into progress bars, level text, stars and the upgrade price.
 * Clicking the slot button runs the Zoom coroutine. Zoom tweens the card between its scene pose
 * and zoomedInTransform and moves selection and key polling between the card and the menu's back
 * button. The static theMenuThatIsZooming keeps other cards from zooming while one is zoomed, and
 * the upgrade button spends saved level-up points to raise currentLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterCard : MonoBehaviour {
	public List<ProgressBar> properties;
	public List<ProgressBar> propertiesNextLevel;
	public Button buttonUpgrade;	
	public Button buttonSlot;
	public Renderer star1;
	public Renderer star2;
	public Renderer star3;	
	public Material starFullMaterial;
	public Material starEmptyMaterial;
	public Material thumbLockedMaterial;
	public Material characterMaterial;
	public TextMesh textLevelZoomedIn;
	public TextMesh textCharacterDescription;
	
	//Level related values
	public int[] pointsRequiredPerLevelUpgrade;
	
	//Min-Max Values
	public MinMaxValuePair[] minMaxValuesPerProperty;
	[System.Serializable]
	public class ValueWRTLevelArray
	{
		/// <summary>
		/// Percentages from 0 to 100 for one property, with one entry per level index.
		/// UpdateProperties divides them by 100 for the progress bars.
		/// </summary>
		public int[] percentActiveByLevel;
	}
	[System.Serializable]
	public class MinMaxValuePair
	{
		public float minValue;
		public float maxValue;
	}
	
	/// <summary>
	/// One entry per property bar, matched to properties by index. The length of entry 0's array
	/// sets the level count used by maxLevel, MaxLevel and the clamp in UpdateProperties.
	/// </summary>
	public ValueWRTLevelArray[] propertyValues;
	
	public int requiredPlayerLevelToUnlock = 1;	
	public int muffinsRequiredToUnlock;
	public PlayerType.CharacterType playerType;	
	/// <summary>
	/// When false, SetStarsLevel hides all stars, and zooming in shows the coming-soon description
	/// with no upgrade controls.
	/// </summary>
	public bool characterReady = true;
	
	public Transform zoomedInTransform;
	public Renderer thumbImageZoomedIn;
	public Renderer thumbImageZoomedOut;
	
	/// <summary>
	/// Raised from Zoom, with null args, when a locked card is clicked.
	/// </summary>
	public event System.EventHandler clickedWhenLocked;
	
	private Transform xForm;
	
	private enum CharacterStatus {
		Locked, Unlocked
	}
	
	public enum UpgradeMenuState {
		Zooming, ZoomedIn, ZoomedOut
	}
	private CharacterStatus characterStatus;
	protected int currentLevel;
	/// <summary>
	/// Number of levels, set in Awake to the length of propertyValues[0]. It is one more than
	/// MaxLevel, which is the highest level index, and it picks how many stars SetStarsLevel shows.
	/// </summary>
	private int maxLevel;
	
	public int CurrentLevel {
		get { return currentLevel; } 
	}
	
	/// <summary>
	/// Shows as many stars as maxLevel (1 to 3), then fills the first starsLevel of them;
	/// starsLevel 0 hides all three. For example, maxLevel 3 and starsLevel 2 give three visible
	/// stars with the first two full. Values outside 0 to 3 match no case and leave the materials
	/// as they were.
	/// </summary>
	protected virtual void SetStarsLevel(int starsLevel) {
		if(!characterReady) {
			star1.gameObject.SetActive(false);
			star2.gameObject.SetActive(false);
			star3.gameObject.SetActive(false);			
		} else {
			switch(maxLevel) {
			case 1:
				star1.gameObject.SetActive(true);
				star2.gameObject.SetActive(false);
				star3.gameObject.SetActive(false);				
				break;
			case 2:
				star1.gameObject.SetActive(true);
				star2.gameObject.SetActive(true);
				star3.gameObject.SetActive(false);				
				break;
			case 3:
				star1.gameObject.SetActive(true);
				star2.gameObject.SetActive(true);
				star3.gameObject.SetActive(true);				
				break;
			}
			switch(starsLevel) {
			case 0:
				star1.gameObject.SetActive(false);
				star2.gameObject.SetActive(false);
				star3.gameObject.SetActive(false);									
				break;
			case 1:
				star1.sharedMaterial = starFullMaterial;
				star2.sharedMaterial = starEmptyMaterial;
				star3.sharedMaterial = starEmptyMaterial;
				break;
			case 2:
				star1.sharedMaterial = starFullMaterial;					
				star2.sharedMaterial = starFullMaterial;
				star3.sharedMaterial = starEmptyMaterial;
				break;
			case 3:
				star1.sharedMaterial = starFullMaterial;					
				star2.sharedMaterial = starFullMaterial;
				star3.sharedMaterial = starFullMaterial;
				break;
			}
		}
	}
	
	/// <summary>
	/// Shared by all cards. It is set when a card starts zooming in and cleared only after that
	/// card zooms back out, so OnButtonSlotClicked ignores the other cards while one is zoomed in
	/// or moving.
	/// </summary>
	public static CharacterCard theMenuThatIsZooming = null;
	UpgradeMenuState currentState = UpgradeMenuState.ZoomedOut;
	public UpgradeMenuState CurrentState {
		get { return currentState; }
	}
	
	/// <summary>
	/// Created in Start as a copy of the card's original local pose under the same parent, and used
	/// as the zoom-out target.
	/// </summary>
	private Transform zoomedOutTransform;
	
	/// <summary>
	/// Toggles between zoomed-out and zoomed-in. The state stays Zooming for the whole tween so
	/// that repeated clicks are ignored, and it flips only after the wait ends.
	/// </summary>
	private IEnumerator Zoom() {
		// A locked card never moves: it raises clickedWhenLocked, shakes, plays the refusal sound
		// and ends after one second without changing state.
		if(characterStatus == CharacterStatus.Locked) {
			if(clickedWhenLocked != null)
				clickedWhenLocked(this, null);
		  	
		  	gameObject.PunchRotation ( Vector3.forward * 20, 1, 0f);	
			AudioUtils.PlayClipAtPoint(GamePlayController.Instance.pauseMenuController.upgradeNotPossibleSound, xForm.position);
			yield return new WaitForSeconds(1);
			yield break;
		}

		theMenuThatIsZooming = this;
		if(buttonUpgrade != null)
			buttonUpgrade.gameObject.SetActive(false);
		
		UpgradeMenuState stateBeforeZooming = currentState;
		
		currentState = UpgradeMenuState.Zooming;
		Transform destinationMenu;
		if(stateBeforeZooming == UpgradeMenuState.ZoomedOut) {
			destinationMenu = zoomedInTransform;
            // Shows the zoomed-in info panel two levels above the level text. It is hidden again
            // only after the zoom-out tween finishes.
            textLevelZoomedIn.transform.parent.parent.gameObject.SetActive(true);

			if(!characterReady) {
				buttonUpgrade.transform.parent.gameObject.SetActive(false);
				textLevelZoomedIn.gameObject.SetActive(false);
				textCharacterDescription.SetText("COMING_SOON_CHARACTER");
			}
			// Refreshed before the tween so the panel shows current values as the card arrives.
			UpdateProperties();
			
			GamePlayController.Instance.SetEnableCharCardsInBackground(false, this);
			
			AudioUtils.PlayClipAtPointWithPitchAndVolume(GamePlayController.Instance.pauseMenuController.cardFlipSound, xForm.position, 1, 1);
			
			GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.enabled = false;
			
			GamePlayController.Instance.pauseMenuController.buttonBuyPoints.enabled = false;
			// Rotation takes 0.7 s while move and scale take 0.5 s, so the wait below matches the
			// longest tween.
			gameObject.MoveTo ( destinationMenu.position, 0.5f, 0f, EaseType.easeOutExpo).ScaleTo(destinationMenu.localScale, 0.5f, 0f, EaseType.spring).RotateTo(destinationMenu.localEulerAngles, 0.7f, 0f, EaseType.easeOutQuint);			
			yield return new WaitForSeconds(0.7f);
		} else {
			GamePlayController.Instance.SetEnableCharCardsInBackground(true, this);
			
			AudioUtils.PlayClipAtPointWithPitchAndVolume(GamePlayController.Instance.pauseMenuController.cardFlipBackSound, xForm.position, 1, 1);
			
            destinationMenu = zoomedOutTransform;
        	// setSelectedOnEnable is switched off only while the back button is re-enabled, so
        	// enabling it here does not trigger selecting it; selection goes to the slot button
        	// further down.
        	GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.setSelectedOnEnable = false;
            GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.enabled = true;
            GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.setSelectedOnEnable = true;
            
            GamePlayController.Instance.pauseMenuController.buttonBuyPoints.enabled = true;
            gameObject.MoveTo ( destinationMenu.position, 0.5f, 0f, EaseType.easeOutExpo).ScaleTo(destinationMenu.localScale, 0.5f, 0f, EaseType.spring).RotateTo(destinationMenu.localEulerAngles, 0.5f, 0f, EaseType.spring);		
			yield return new WaitForSeconds(0.5f);
            textLevelZoomedIn.transform.parent.parent.gameObject.SetActive(false);
        }

		
		
		// stateBeforeZooming is ZoomedOut or ZoomedIn here, because clicks during Zooming never
		// start this coroutine.
		currentState = (stateBeforeZooming == UpgradeMenuState.ZoomedIn) ? UpgradeMenuState.ZoomedOut : UpgradeMenuState.ZoomedIn;
		
		if(buttonUpgrade != null) {
			// The upgrade button appears only when zoomed in on a ready card whose level is below
			// MaxLevel. It is added once to the slot button's excludeButtons, and that list is
			// cleared whenever the button is hidden.
			if(currentState == UpgradeMenuState.ZoomedIn && (currentLevel+1 <= MaxLevel) && characterReady) {
				buttonUpgrade.gameObject.SetActive(true);
				buttonUpgrade.ComputeRectangleBoundaries();
				if(!buttonSlot.excludeButtons.Contains(buttonUpgrade))
					buttonSlot.excludeButtons.Add(buttonUpgrade);											
				if(characterStatus == CharacterStatus.Locked) {					
                    textLevelZoomedIn.SetText(Language.Instance.GetText("CHARACTER_NAME_" + (int)playerType) + " - " + Language.LevelNumberLanguageOrder(Language.Instance.GetText("LEVEL"), " ", (currentLevel + 1).ToString()));
					SetStarsLevel(currentLevel+1);
				}
			} else {
				buttonUpgrade.gameObject.SetActive(false);
				buttonSlot.excludeButtons.Clear();
			}
		}	
		

		// Zoomed out: selection returns to this card's slot button, the static lock is released,
		// and the back button polls UpArrow and Escape again.
		if(currentState == UpgradeMenuState.ZoomedOut) {
			Button.focusedButton.Selected = false;
			buttonSlot.Selected = true;
			buttonSlot.ComputeRectangleBoundaries();
			theMenuThatIsZooming = null;
			
			buttonSlot.pollForKeys.Clear();
			GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.pollForKeys.Add(KeyCode.UpArrow);
			GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.pollForKeys.Add(KeyCode.Escape);
		} else {
			// Zoomed in: the upgrade button takes selection if it is shown, the slot button takes
			// over UpArrow and Escape from the back button, and the slot's boundaries cover the
			// whole screen.
			buttonSlot.Selected = false;
			if(buttonUpgrade.gameObject.activeInHierarchy)
				buttonUpgrade.Selected = true;
			
			buttonSlot.pollForKeys.Add(KeyCode.UpArrow);
			buttonSlot.pollForKeys.Add(KeyCode.Escape);
			
			GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.pollForKeys.Clear();
			buttonSlot.SetButtonBoundaries(new Rect(0, 0, Screen.width, Screen.height));
		}
						
		yield break;
	}

	/// <summary>
	/// Highest level index: with four per-level entries, MaxLevel is 3 while maxLevel is 4.
	/// </summary>
	public virtual int MaxLevel {
		get {
			return propertyValues[0].percentActiveByLevel.Length-1;
		} 
	}
	
	/// <summary>
	/// Awake reads only inspector data; the saved level and unlock status arrive later in OnEnable.
	/// </summary>
	void Awake() {
		foreach(var progBar in properties) {
			progBar.Init();
		}
		
		foreach(var progBar in propertiesNextLevel) {
			progBar.Init();
		}
		
		if(textCharacterDescription) {
			textCharacterDescription.SetText("CHARACTER_DESCRIPTION_" + ((int)playerType));
		}

		if(propertyValues.Length > 0) {
			maxLevel = propertyValues[0].percentActiveByLevel.Length;
		}
		
		buttonUpgrade.clicked += OnButtonUpgradeClicked;
		buttonSlot.clicked += OnButtonSlotClicked;
	}
	
	void Start() {
		xForm = transform;
		// The new object takes the card's parent and local pose, so it stays valid as the zoom-out
		// target after the card itself moves.
		zoomedOutTransform = new GameObject().transform;

		
		zoomedOutTransform.parent = xForm.parent;
		zoomedOutTransform.name = "Zoomed Out Transform for "+playerType;
		
		zoomedOutTransform.localPosition = xForm.localPosition;
		zoomedOutTransform.localEulerAngles = xForm.localEulerAngles;
		zoomedOutTransform.localScale = xForm.localScale;
	}
	
	void OnEnable() {
		// The saved level is keyed by the character type's name and defaults to 0. The card is
		// unlocked only when both the muffin count and the player level reach their requirements.
		currentLevel = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>(playerType.ToString(), 0);		
        this.characterStatus = GamePlayController.Instance.PrefKeeper.MuffinCount >= muffinsRequiredToUnlock 
			&& GamePlayController.Instance.PrefKeeper.PlayerLevel >= requiredPlayerLevelToUnlock ? CharacterStatus.Unlocked : CharacterStatus.Locked;
		
		if(characterStatus == CharacterStatus.Locked || currentState == UpgradeMenuState.ZoomedOut) {
			if(buttonUpgrade != null) 
				buttonUpgrade.gameObject.SetActive(false);
		}
		// UpdateProperties sets both thumbnails to characterMaterial, so SetStarsAndMaterial must
		// run after it to apply the locked or demo thumbnail.
		UpdateProperties();
		SetStarsAndMaterial();
	}
	
	protected virtual void SetStarsAndMaterial() {
		if(characterStatus == CharacterStatus.Locked) {
			thumbImageZoomedOut.sharedMaterial = thumbLockedMaterial;
			SetStarsLevel(0);
		} else {
              
                // In demo mode, cards at or beyond the allowed position in GConst.UNLOCK_ORDER
                // show a sketch texture and no stars. Using renderer.material gives this renderer
                // its own material instance, so the shared material is not changed.
                if (GConst.DemoModeCharacters && CardIndex(playerType) >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX)
                {
                    Texture demoSketch = ResourceLoader.LoadLvlUpCharacterThumbSketch(playerType);
                    thumbImageZoomedOut.renderer.material.SetTexture("_MainTex", demoSketch);
                    SetStarsLevel(0);
                }
                else
                {
                    SetStarsLevel(currentLevel + 1);
                    thumbImageZoomedOut.sharedMaterial = characterMaterial;
                }
		}
	}

    /// <summary>
    /// Position of the type in GConst.UNLOCK_ORDER. A type not in the list returns 0, the same as
    /// the first card.
    /// </summary>
    private int CardIndex(PlayerType.CharacterType playerType)
    {
        for (int i = 0; i < GConst.UNLOCK_ORDER.Length; i++)
        {
            if (GConst.UNLOCK_ORDER[i] == playerType)
                return i;
        }
        return 0;
    }

    /// <summary>
    /// Waits one frame before clearing the slot button's exclude list.
    /// </summary>
    public IEnumerator DeactivateUpgradeButtonsBoundariesDelayed() {
		yield return null;
		buttonSlot.excludeButtons.Clear();
		yield break;
	}
	
	protected virtual void UpdateProperties() {
		// Clamps a saved level that exceeds the table; for example, 7 with four entries becomes 3.
		currentLevel = Mathf.Clamp(currentLevel, 0, propertyValues[0].percentActiveByLevel.Length-1);
		for (int i = 0; i < properties.Count; i++) {
			properties[i].UpdateProgressBar(propertyValues[i].percentActiveByLevel[currentLevel]/100f);		
			// The next-level bar reads currentLevel+1 capped at maxLevel-1, the last entry. A
			// locked card caps it at currentLevel, so both bars match. With four entries and level
			// 3, the next bar also shows entry 3. propertyValues and propertiesNextLevel need at
			// least as many entries as properties.
			propertiesNextLevel[i].UpdateProgressBar(propertyValues[i].percentActiveByLevel[Mathf.Clamp(currentLevel+1, 0, (characterStatus==CharacterStatus.Locked)?(currentLevel):(maxLevel-1))]/100f);		
		}
		if(playerType == PlayerType.CharacterType.Health) {
			textLevelZoomedIn.SetText(Language.Instance.GetText("CHARACTER_NAME_" + (int)playerType) + ": " + (currentLevel+1));
		} else {
			textLevelZoomedIn.SetText(Language.Instance.GetText("CHARACTER_NAME_" + (int)playerType) + " - " + Language.LevelNumberLanguageOrder(Language.Instance.GetText("LEVEL"), " ", (currentLevel + 1).ToString()));
		}
		// Stars are 1-based: level index 0 fills one star.
		SetStarsLevel(currentLevel+1);
		thumbImageZoomedIn.material = characterMaterial;
		thumbImageZoomedOut.material = characterMaterial;
		
		// At the top level index, the upgrade button is hidden and its exclusion is cleared a
		// frame later. Otherwise its label shows the cost
		// pointsRequiredPerLevelUpgrade[currentLevel], so that array needs an entry for each level
		// below the top.
		if(currentLevel+1 > (propertyValues[0].percentActiveByLevel.Length-1) && buttonUpgrade != null) {
			buttonUpgrade.gameObject.SetActive(false);
			StartCoroutine(DeactivateUpgradeButtonsBoundariesDelayed());
		} else if(buttonUpgrade != null) {
			buttonUpgrade.buttonText.SetText(Language.Instance.GetText("UPGRADE") + "\n" + pointsRequiredPerLevelUpgrade[currentLevel] + " " + Language.Instance.GetText("POINTS"));
		}
	
	}
	
	
	protected void OnButtonUpgradeClicked (object sender, System.EventArgs args) {
		// The cost of going from level n to n+1 is pointsRequiredPerLevelUpgrade[n]. The remaining
		// points are written both to the pref store and to LevelUpPoints before the level rises.
		if(GamePlayController.Instance.PrefKeeper.LevelUpPoints >= pointsRequiredPerLevelUpgrade[currentLevel]) {
			if(GamePlayController.Instance.pauseMenuController.upgradeSound) {
				AudioUtils.PlayClipAtPoint(GamePlayController.Instance.pauseMenuController.upgradeSound, xForm.position);
			}
			
			var pointsLeft = GamePlayController.Instance.PrefKeeper.LevelUpPoints - pointsRequiredPerLevelUpgrade[currentLevel];
			GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", pointsLeft);
			GamePlayController.Instance.PrefKeeper.LevelUpPoints = pointsLeft;
			
			currentLevel++;
			
			UpdateProperties();
			// Analytics receives the new level 1-based, matching the displayed text.
			Analytics.logEvent("UPGRADEMENU", "UPGRADE", (currentLevel+1).ToString(), playerType.ToString(), 1);
			GamePlayController.Handler.OnCharacterLevelUpdate((int)playerType, currentLevel);
			if(GamePlayController.Instance)
				GamePlayController.Instance.pauseMenuController.RefreshPointsText();
		} else {
			// Outside Steam builds, the hint that points can be bought appears once; the
			// TutMsgShownMONEY flag stops it from repeating.
			if(!GConst.SteamBuild && !GamePlayController.Instance.PrefKeeper.GetValueCS<bool> ("TutMsgShownMONEY", false)) {
				GamePlayController.Instance.popUpSystem.AddSimpleMessage(
						Language.Instance.GetText("YOU_CAN_BUY_PTS_FOR_THAT"), 
						GamePlayController.Instance.eventsHandler.OnPopUpHideOnClickClicked, 
						GamePlayController.Instance.popUpSystem.popupSimple, false);
				GamePlayController.Instance.popUpSystem.ShowAllMessages();
				
				GamePlayController.Instance.PrefKeeper.SetValueCS<bool> ("TutMsgShownMONEY", true);
			}
			
			if(GamePlayController.Instance.pauseMenuController.upgradeNotPossibleSound) {
				AudioUtils.PlayClipAtPoint(GamePlayController.Instance.pauseMenuController.upgradeNotPossibleSound, xForm.position);
			}
		}
	}
	
	private void OnButtonSlotClicked(object sender, System.EventArgs args) {
        // In demo mode, an unlocked card past the demo limit opens the buy popup instead of
        // zooming. Locked cards still go to Zoom for its refusal.
        if (GConst.DemoModeCharacters && CardIndex(playerType) >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX && (characterStatus != CharacterStatus.Locked))
        {
            GamePlayController.Instance.pauseMenuController.ShowBuyMoreCharactersPopUp(true);
        }
        else
        {
            // Zooming starts only if no other card holds theMenuThatIsZooming and this card is not
            // in the middle of a tween.
            if (theMenuThatIsZooming == null || theMenuThatIsZooming == this)
                if (currentState != UpgradeMenuState.Zooming)
                    StartCoroutine(Zoom());
        }
	}
	
	/// <summary>
	/// Snaps straight to the zoomed-out pose without the sounds, panel and key handling of the Zoom
	/// coroutine. iTween.Stop() with no arguments stops every running iTween, not just this card's.
	/// </summary>
	public void QuickZoomOut() {
		iTween.Stop();
		
		currentState = UpgradeMenuState.ZoomedOut;
		buttonSlot.excludeButtons.Clear();
	    xForm.CopyTransform(zoomedOutTransform);
		theMenuThatIsZooming = null;
		
		buttonSlot.ComputeRectangleBoundaries();
	}
}
