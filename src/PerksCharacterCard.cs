/*
 * Turns a character card into a six-level perk card. All six stars are shown and filled one per
 * purchased perk. A row of six perk thumbnails shows bought perks from the menu's thumbsPerks list
 * and locks the rest. UpdateProperties replaces the base progress bars with the next perk's name,
 * description and price. MaxLevel is fixed at 6, so the base Zoom shows the purchase button for
 * levels 0 to 5.
 */
using UnityEngine;

public class PerksCharacterCard : CharacterCard {

	public Renderer star4;
	public Renderer star5;
	public Renderer star6;
	
	public Renderer[] perkThumbsRenderers;
	
	/// <summary>
	/// Ignores characterReady and maxLevel: all six stars are visible and the first starsLevel of
	/// them are filled; for example, 4 gives four full and two empty.
	/// </summary>
	protected override void SetStarsLevel(int starsLevel) {
		star1.gameObject.SetActive(true);
		star2.gameObject.SetActive(true);
		star3.gameObject.SetActive(true);
		star4.gameObject.SetActive(true);
		star5.gameObject.SetActive(true);
		star6.gameObject.SetActive(true);
		
		switch(starsLevel) {
			case 0:
				star1.sharedMaterial = starEmptyMaterial;							
				star2.sharedMaterial = starEmptyMaterial;							
				star3.sharedMaterial = starEmptyMaterial;								
				star4.sharedMaterial = starEmptyMaterial;									
				star5.sharedMaterial = starEmptyMaterial;	
				star6.sharedMaterial = starEmptyMaterial;
				break;
			case 1:
				star1.sharedMaterial = starFullMaterial;							
				star2.sharedMaterial = starEmptyMaterial;							
				star3.sharedMaterial = starEmptyMaterial;								
				star4.sharedMaterial = starEmptyMaterial;									
				star5.sharedMaterial = starEmptyMaterial;	
				star6.sharedMaterial = starEmptyMaterial;
				break;
			case 2:
				star1.sharedMaterial = starFullMaterial;					
				star2.sharedMaterial = starFullMaterial;							
				star3.sharedMaterial = starEmptyMaterial;								
				star4.sharedMaterial = starEmptyMaterial;									
				star5.sharedMaterial = starEmptyMaterial;	
				star6.sharedMaterial = starEmptyMaterial;
				break;
			case 3:
				star1.sharedMaterial = starFullMaterial;					
				star2.sharedMaterial = starFullMaterial;							
				star3.sharedMaterial = starFullMaterial;								
				star4.sharedMaterial = starEmptyMaterial;									
				star5.sharedMaterial = starEmptyMaterial;	
				star6.sharedMaterial = starEmptyMaterial;
				break;
			case 4:
				star1.sharedMaterial = starFullMaterial;					
				star2.sharedMaterial = starFullMaterial;							
				star3.sharedMaterial = starFullMaterial;								
				star4.sharedMaterial = starFullMaterial;									
				star5.sharedMaterial = starEmptyMaterial;	
				star6.sharedMaterial = starEmptyMaterial;
				break;
			case 5:
				star1.sharedMaterial = starFullMaterial;					
				star2.sharedMaterial = starFullMaterial;							
				star3.sharedMaterial = starFullMaterial;								
				star4.sharedMaterial = starFullMaterial;									
				star5.sharedMaterial = starFullMaterial;	
				star6.sharedMaterial = starEmptyMaterial;
				break;
			case 6:
				star1.sharedMaterial = starFullMaterial;					
				star2.sharedMaterial = starFullMaterial;							
				star3.sharedMaterial = starFullMaterial;								
				star4.sharedMaterial = starFullMaterial;									
				star5.sharedMaterial = starFullMaterial;	
				star6.sharedMaterial = starFullMaterial;
				break;
		}
	}
	
	public override int MaxLevel {
		get {
			return 6;
		}
	}
	
	/// <summary>
	/// Unlike the base card, the star count equals currentLevel (perks bought) and locked status is
	/// ignored. At level 2 the zoomed-out thumb is thumbsPerks[2], perk slots 0 and 1 get
	/// thumbsPerks[1] and [2], and slots 2 to 5 are locked. So thumbsPerks needs seven entries and
	/// perkThumbsRenderers needs six.
	/// </summary>
	protected override void SetStarsAndMaterial() {
		SetStarsLevel(currentLevel);
		thumbImageZoomedOut.sharedMaterial = GamePlayController.Instance.pauseMenuController.thumbsPerks[currentLevel];
		for(int i = 0 ; i < currentLevel ; i++)
			perkThumbsRenderers[i].sharedMaterial = GamePlayController.Instance.pauseMenuController.thumbsPerks[i+1];
		
		for(int i = currentLevel ; i < 6 ; i++)
			perkThumbsRenderers[i].sharedMaterial = thumbLockedMaterial;
	}
	
	protected override void UpdateProperties() {
		// Levels run from 0 to 6. Below 6 the text names perk currentLevel+1 as the next purchase;
		// at 6 the button's parent is hidden. Progress bars are not updated and the base method is
		// not called.
		currentLevel = Mathf.Clamp(currentLevel, 0, 6);
		if(currentLevel <= 5) {
			textLevelZoomedIn.SetText(Language.Instance.GetText("NEXT") + ": " + Language.Instance.GetText("PERK_NAME_" + (currentLevel+1)));
			textCharacterDescription.SetText("PERK_DESCRIPTION_" + currentLevel);
		} else {
			buttonUpgrade.transform.parent.gameObject.SetActive(false);
		}
		
		SetStarsAndMaterial();
		if(currentLevel > 5 && buttonUpgrade != null) {
			buttonUpgrade.gameObject.SetActive(false);
			StartCoroutine(DeactivateUpgradeButtonsBoundariesDelayed());
		} else if(buttonUpgrade != null) {
			// Price of the next perk, so pointsRequiredPerLevelUpgrade needs six entries.
			buttonUpgrade.buttonText.SetText(Language.Instance.GetText("PURCHASE") + "\n" + pointsRequiredPerLevelUpgrade[currentLevel] + " " + Language.Instance.GetText("POINTS"));
		}
	}
}
