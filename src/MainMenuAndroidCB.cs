/*
 * Handles a purchase result passed in as a string. It stops the menu's purchase wait timer, then
 * picks the outcome by substring. A PURCHASED message for a points product adds that product's
 * points to the "L.U.P." value saved for the current character slot and copies the total into the
 * live game controller. The two unlock products clear a demo-mode flag and show a status message.
 * CANCELED and FAILED messages go to the menu view's handlers.
 */
using UnityEngine;

public class MainMenuAndroidCB : MonoBehaviour {

	/// <summary>
	/// Each identifier has a dot right before its number, so none contains another, and the
	/// Contains chain below matches at most one product.
	/// </summary>
	const string productIdentifier1 = "com.zenvavo.muffinknight.5points";
	const string productIdentifier2 = "com.zenvavo.muffinknight.15points";
	const string productIdentifier3 = "com.zenvavo.muffinknight.25points";
	const string productIdentifier4 = "com.zenvavo.muffinknight.50points";
	const string productIdentifier5 = "com.zenvavo.muffinknight.100points";
	
	const int product1Points = 5;
	const int product2Points = 15;
	const int product3Points = 25;
	const int product4Points = 50;
	const int product5Points = 100;
	
	public void OnAndroidCB (string msg)
	{
	MainMenuView.Instance.StopCoroutine("PurchaseWaitingTimer");
	// Slot 0 is used when no CharacterSlot value is saved; points are read and written per slot
	// through the CS variants.
	int slot = PrefsWriter.GetValue<int>("CharacterSlot",0);
		if(msg.Contains("PURCHASED")){
			if(msg.Contains(productIdentifier1)){
				// Example: a slot holding 12 points that buys the 15-point product saves 27.
				int points = PrefsWriter.GetValueCS<int>("L.U.P.",0,slot);
				points+=product1Points;
				PrefsWriter.SetValueCS<int>("L.U.P.",points,slot);				
				Analytics.logPageView("PURCHASE",productIdentifier1);
				try{
					// Any exception while reaching the live controller is swallowed; the new total
					// is already saved, so it stands either way.
					if(GamePlayController.Instance!=null){
						GamePlayController.Instance.PrefKeeper.LevelUpPoints=points;
					}
				}catch{}

			}else if(msg.Contains(productIdentifier2)){
				int points = PrefsWriter.GetValueCS<int>("L.U.P.",0,slot);				
				points+=product2Points;
				PrefsWriter.SetValueCS<int>("L.U.P.",points,slot);				
				Analytics.logPageView("PURCHASE",productIdentifier2);
				try{
					if(GamePlayController.Instance!=null){
						GamePlayController.Instance.PrefKeeper.LevelUpPoints=points;
					}
				}catch{}
				
			}else if(msg.Contains(productIdentifier3)){
				int points = PrefsWriter.GetValueCS<int>("L.U.P.",0,slot);
				points+=product3Points;
				PrefsWriter.SetValueCS<int>("L.U.P.",points,slot);				
				Analytics.logPageView("PURCHASE",productIdentifier3);
				try{
					if(GamePlayController.Instance!=null){
						GamePlayController.Instance.PrefKeeper.LevelUpPoints=points;
					}
				}catch{}
				
			}else if(msg.Contains(productIdentifier4)){
				int points = PrefsWriter.GetValueCS<int>("L.U.P.",0,slot);
				points+=product4Points;
				PrefsWriter.SetValueCS<int>("L.U.P.",points,slot);				
				Analytics.logPageView("PURCHASE",productIdentifier4);
				try{
					if(GamePlayController.Instance!=null){
						GamePlayController.Instance.PrefKeeper.LevelUpPoints=points;
					}
				}catch{}
				
			}else if(msg.Contains(productIdentifier5)){
				int points = PrefsWriter.GetValueCS<int>("L.U.P.",0,slot);
				points+=product5Points;
				PrefsWriter.SetValueCS<int>("L.U.P.",points,slot);				
				Analytics.logPageView("PURCHASE",productIdentifier5);
				try{
					if(GamePlayController.Instance!=null){
						GamePlayController.Instance.PrefKeeper.LevelUpPoints=points;
					}
				}catch{}
				
			}else if(msg.Contains("com.zenvavo.muffinknightfree.allcharacters")){
				PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS",false);
				TextMeshExtensions.SetText(MainMenuView.Instance.purchaseStatusMessage, Language.Instance.GetText("YOU_PURCHASED_OTHER_CHARACTERS"), true);
				// The finish button appears only when no pop-up is open and the status message is
				// visible.
				if (!MainMenuView.Instance.popUpWindow.gameObject.activeInHierarchy && MainMenuView.Instance.purchaseStatusMessage.gameObject.activeInHierarchy) {
					MainMenuView.Instance.buttonPurchaseFinish.gameObject.SetActive (true);
				}
				Analytics.logPageView ("PURCHASE","com.zenvavo.muffinknightfree.allcharacters");
			
			}else if(msg.Contains("com.zenvavo.muffinknightfree.alllevels")){
				PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS",false);
				TextMeshExtensions.SetText(MainMenuView.Instance.purchaseStatusMessage,Language.Instance.GetText("YOU_PURCHASED_MORE_LEVELS"), true);
				if (!MainMenuView.Instance.popUpWindow.gameObject.activeInHierarchy && MainMenuView.Instance.purchaseStatusMessage.gameObject.activeInHierarchy) {
					MainMenuView.Instance.buttonPurchaseFinish.gameObject.SetActive (true);
				}
				Analytics.logPageView("PURCHASE","com.zenvavo.muffinknightfree.alllevels");
			}
		
		}
		else if(msg.Contains("CANCELED")){
			MainMenuView.Instance.OnPurchaseCancelled(Language.Instance.GetText("PURCHASE_NOT_MADE"));
		
		}
		else if(msg.Contains("FAILED")){
			MainMenuView.Instance.OnPurchaseFailed(Language.Instance.GetText("PURCHASE_NOT_MADE"));
		}
		
	}
}
