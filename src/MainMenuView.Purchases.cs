using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AMG.MetroStore;
#if UNITY_ANDROID
using AmazonAppStore.Android;
#endif

public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
	void OnButtonGCFindMatchClicked(object sender, EventArgs eventArgs)
	{
		if (PrefsWriter.GetValue("FIRST_TIME_PRESSING_AUTOMATCH_2",true)) 
		{
			PrefsWriter.SetValue("FIRST_TIME_PRESSING_AUTOMATCH_2",false);
			
			popUpWindow.SetTitle(Language.Instance.GetText( "WARNING" ));
			popUpWindow.SetMessage(Language.Instance.GetText("THIS_WILL_STOP_SINGLEPLAYER"));
			popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
			popUpWindow.gameObject.SetActive(true);
		}
		else
		{
			if(!checkmarkLoadingAnimation.activeInHierarchy)
			{	
				NetworkReachability connection = Application.internetReachability;
				findMatchPressed = ! findMatchPressed;
				if(connection == NetworkReachability.ReachableViaCarrierDataNetwork) 
				{
					popUpWindow.SetBackGroundButtonAction(FindMatch);
					popUpWindow.SetTitle(string.Empty);
					popUpWindow.SetMessage(Language.Instance.GetText( "FOR_BEST_EXPERIENCE_WIFI_IS_RECOMMENDED" ));
					popUpWindow.gameObject.SetActive(true);
					return;
				}
				FindMatch(null,null);
			}
		}
	}
	void FindMatch(object sender, EventArgs eventArgs)
	{
		if(popUpWindow.gameObject.activeInHierarchy)
		{
			popUpWindow.gameObject.SetActive(false);
		}
		if(findMatchPressed && Steamworks.SteamInterface != null)
		{
			isProgrammaticRequest = true;
			
			SteamController.Instance.EnableLobbySearching();
			SteamController.Instance.SearchForLobbies(1 , GConst.GetLastUnlockedLevelIndex());
		}
		else
		{
			CancelProgrammaticRequest();
		}

		ShowAcceptMultiplayerMatchMakingButton(true, false);
	}
	private void CancelProgrammaticRequest()
	{
		// Cancel any programmatic request that was already in flight.
		isProgrammaticRequest = false;
		if (SteamController.Instance) SteamController.Instance.StopSearchingLobbies();
	}
	private void ShowBuyMoreLevelsMessage(bool value)
	{
		if(value)
		{	
			if(GConst.ChinaMobile)
			{
				CmBillingAndroid.Instance.RunBillingView(true, false, "com.zenvavo.muffinknightfree.alllevels");
				OnButtonBackLevelSelectClicked(this, EventArgs.Empty);
			}
			else
			{
				if(popupBuyAllLevels)
				{
					popupBuyAllLevels.gameObject.SetActive(true);
				}
				else
				{
					if(GConst.OuyaBuild)
					{
						popupBuyAllLevels = Instantiate(popupBuyAllLevelsOuyaPrefab) as PopUpScreenshotsLevels;
						if(moreLevelsOuyaProduct != null)
						{
							popupBuyAllLevels.buttonUnlockAllLevels.buttonText.SetText(Language.Instance.GetText("UNLOCK")+"\n$"+ (moreLevelsOuyaProduct.priceInCents/100.0f));
						}
					}
					else if (GConst.UseAmazonIAP){
						popupBuyAllLevels = Instantiate(popupBuyAllLevelsAmazonPrefab) as PopUpScreenshotsLevels;
					}else{
						popupBuyAllLevels = Instantiate(popupBuyAllLevelsPrefab) as PopUpScreenshotsLevels;
					}
					MonoBehaviourExtensions.AddNewTextMeshesToLanguageUpdates(popupBuyAllLevels.gameObject);
					popupBuyAllLevels.buttonDismissPopup.clicked+= new EventHandler(OnButtonDismissPopupClicked);
					if (GConst.UseAmazonIAP){
						popupBuyAllLevels.buttonGetFullVersion.clicked+= new EventHandler(OnButtonDismissPopupClicked);
					}else{
						popupBuyAllLevels.buttonGetFullVersion.clicked+= new EventHandler(OnButtonGetFullVersionClicked);
					}
					
					if(popupBuyAllLevels.buttonUnlockAllLevels)
					{
						popupBuyAllLevels.buttonUnlockAllLevels.clicked+= new EventHandler(OnButtonUnlockAllLevelsClicked);
					}
					buttonBackLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonDismissPopup);
					buttonPlayLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonDismissPopup);
					if(buttonGCFindMatch)
					{
						buttonGCFindMatch.excludeButtons.Add(popupBuyAllLevels.buttonDismissPopup);
						if(popupBuyAllLevels.buttonGetFullVersion)
						buttonGCFindMatch.excludeButtons.Add(popupBuyAllLevels.buttonGetFullVersion);
						buttonGCFindMatch.excludeButtons.Add(popupBuyAllLevels.buttonUnlockAllLevels);
					}
					if(popupBuyAllLevels.buttonGetFullVersion)
					{
						buttonBackLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonGetFullVersion);
						buttonPlayLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonGetFullVersion);
					}
					if(popupBuyAllLevels.buttonUnlockAllLevels)
					{
						buttonBackLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonUnlockAllLevels);
						buttonPlayLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonUnlockAllLevels);
					}
									
					if(popupBuyAllLevels.buttonGetFullVersion != null && 
					   popupBuyAllLevels.buttonUnlockAllLevels != null)
					{
						GConst.PrepForKorean (popupBuyAllLevels.buttonGetFullVersion.transform.parent, popupBuyAllLevels.buttonUnlockAllLevels.transform.parent.gameObject, -1.023897f);
					}
				}

				buttonBackLevelSelect.enabled = false;
				buttonBackLevelSelectGC.enabled = false;
				buttonBackLevelSelectWL.enabled = false;
				
				if(popupBuyAllLevels.buttonUnlockAllLevels)
				{
					popupBuyAllLevels.buyLevelsText.SetText(textUnlockAllLevelsPrice);
				}
			}
		}
		else if(popupBuyAllLevels)
		{
			popupBuyAllLevels.gameObject.SetActive(false);
		}
	}

	void PopulateDemoPopUpPricesOuya(List<OuyaSDK.Product> productList)
	{		
		foreach( OuyaSDK.Product product in productList )
		{
			if(product.identifier == "com.zenvavo.muffinknightfree.alllevels")
			{
				textUnlockAllLevelsPrice = Language.Instance.GetText("UNLOCK")+"\n" + ( product.priceInCents/100.0f) + " USD";
				if(popupBuyAllLevels)
				{
					popupBuyAllLevels.buyLevelsText.SetText(textUnlockAllLevelsPrice);
				}
			}
		}		
	}	
	
	public void ShowBuyPointsMenu(bool value, List<StoreKitProduct> products = null, AMGListingInformation listingInfo = null)
	{
		TweenKnights();
		if(buyPointsMenuCurrentPoints)
		{
			buyPointsMenuCurrentPoints.SetText(Language.Instance.GetText("POINTS")+"\n"+PrefsWriter.GetValueCS<int>( "L.U.P.", 0));
		}
		
		groupBuyPointsMenu.SetActive(value);
	}	
	
	public void ShowBuyPointsMenuOuya(bool value, List<OuyaSDK.Product> products = null)
	{
		TweenKnights();
		if(buyPointsMenuCurrentPoints)
		{
			buyPointsMenuCurrentPoints.SetText(Language.Instance.GetText("POINTS")+"\n"+PrefsWriter.GetValueCS<int>( "L.U.P.", 0));
		}

		if(products != null)
		{
			products.Sort(delegate(OuyaSDK.Product p1, OuyaSDK.Product p2) 
			       {
				double price1 = Convert.ToDouble(p1.priceInCents);
				double price2 = Convert.ToDouble(p2.priceInCents);
				return price1.CompareTo(price2);
			});
			
			for(int i = 0; i < products.Count; i++)
			{
				string priceText = Language.Instance.GetText( "BUY" )+" "+products[i].name+"\n$"+(products[i].getPriceInCents()/ 100.0f);
				
				if(products[i].identifier == "com.zenvavo.muffinknight.5points.m")
				{
					buttonBuyPoints5.buttonText.SetText(priceText);
				}
				else if(products[i].identifier == "com.zenvavo.muffinknight.15points.m")
				{
					buttonBuyPoints15.buttonText.SetText(priceText);
				}
				else if(products[i].identifier == "com.zenvavo.muffinknight.25points.m")
				{
					buttonBuyPoints25.buttonText.SetText(priceText);
				}
				else if(products[i].identifier == "com.zenvavo.muffinknight.50points.m")
				{
					buttonBuyPoints50.buttonText.SetText(priceText);
				}
				else if(products[i].identifier == "com.zenvavo.muffinknight.100points.m")
				{
					buttonBuyPoints100.buttonText.SetText(priceText);
				}
			}
		}
		
		groupBuyPointsMenu.SetActive(value);
	}
	
	private string GetPriceAndCurrency(string price, string currencyString)
	{		
		if(currencyString.Equals("$"))
		{
			return currencyString+price;
		}
		else
		{
			return price+" "+CurrencyTable.GetSymbolStringforCurrency(currencyString);
		}
	}
    void OnButtonGetFullVersionClicked(object sender, EventArgs eventArgs)
    {
    	buttonBackLevelSelect.enabled = true;
		buttonBackLevelSelectGC.enabled = true;
		buttonBackLevelSelectWL.enabled = true;
		Application.OpenURL("http://itunes.apple.com/us/app/muffin-knight/id447610616?mt=8");
    	ShowBuyMoreLevelsMessage(false);
    }
    void OnButtonUnlockAllLevelsClicked(object sender, EventArgs eventArgs)
    {
    	buttonBackLevelSelect.enabled = true;
		buttonBackLevelSelectGC.enabled = true;
		buttonBackLevelSelectWL.enabled = true;
		
		if(lanBroadcastService)
		{
			lanBroadcastService.StopBroadCasting();
		}
		
		MultiplayerDisconnect();
		
		ShowLevelSelectMenu(false);
		ShowLevelSelectMenuWL(false, false);
		ShowWaitingForTransaction(true);
    	ShowBuyMoreLevelsMessage(false);
    }
    void OnButtonDismissPopupClicked(object sender, EventArgs eventArgs)
    {
       	buttonBackLevelSelect.enabled = true;
		buttonBackLevelSelectGC.enabled = true;
		buttonBackLevelSelectWL.enabled = true;
       	ShowBuyMoreLevelsMessage(false);
    }
	
	public void ShowWaitingForTransaction(bool value)
	{
		ActivateStatusMessage(value);
	}
	
	IEnumerator PurchaseWaitingTimer(float timeout)
	{
		float timer = timeout;
		while(timer > 0)
		{
			timer-=Time.deltaTime;
			
			if(timer < timeout / 2)
			{
				purchaseStatusMessage.SetText(Language.Instance.GetText( "WAIT_FOR_TRANSACTION_TO_FINISH" )+Mathf.CeilToInt(timer));
			}
			yield return null;
		}
		
		purchaseStatusMessage.SetText(Language.Instance.GetText( "PURCHASE_TAKING_TO_LONG" ));
		buttonPurchaseFinish.gameObject.SetActive(true);
	}
	
	IEnumerator ConnectingToServerWaitingTimer(float timeout)
	{
		float timer = timeout;
		while(timer > 0)
		{
			timer-=Time.deltaTime;
			yield return null;
		}
		
		purchaseStatusMessage.SetText(Language.Instance.GetText( "CANNOT_CONNECT_TO_SERVER" ));
		buttonPurchaseFinish.gameObject.SetActive(true);
	}
	
	void OnButtonBuyPoints5Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct("com.zenvavo.muffinknight.5points.m");
	}

	void OnButtonBuyPoints15Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct("com.zenvavo.muffinknight.15points.m");
	}
	
	void OnButtonBuyPoints25Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct("com.zenvavo.muffinknight.25points.m");
	}
	
	void OnButtonBuyPoints50Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct("com.zenvavo.muffinknight.50points.m");
	}
	void OnButtonBuyPoints100Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct("com.zenvavo.muffinknight.100points.m");
	}
	
	void ActivateStatusMessage(bool value)
	{
		Transform[] statusTransforms = purchaseStatusMessage.transform.parent.GetComponentsInChildren<Transform>(true);
		foreach(Transform statusTransform in statusTransforms)
		{
			statusTransform.gameObject.SetActive(value);
		}
	}
	
	void PurchaseProduct(string productId)
	{
		ShowBuyPointsMenu(false);
		ShowWaitingForTransaction(true);
		buttonPurchaseFinish.gameObject.SetActive(false);
		purchaseStatusMessage.SetText(Language.Instance.GetText( "WAIT_FOR_TRANSACTION_TO_FINISH" ));
		StartCoroutine("PurchaseWaitingTimer", 30f);
		if(GConst.OuyaBuild)
		{
			OuyaSDK.requestPurchase(new OuyaSDK.Purchasable(productId));
		}
		else if(GConst.UseAmazonIAP)
		{
			AmazonIAPManager.purchaseFailedEvent -= OnPurchaseFailed;
			AmazonIAPManager.purchaseFailedEvent += OnPurchaseFailed;
			AmazonIAP.initiatePurchaseRequest(productId);
		}
		else if(GConst.ChinaMobile)
		{
			CmBillingAndroid.Instance.RunBillingView(true, false, productId);
		}
		else
		{
			StoreKitManager.purchaseFailedEvent -= OnPurchaseFailed;
			StoreKitManager.purchaseFailedEvent += OnPurchaseFailed;
			StoreKitBinding.purchaseProduct(productId, 1);
		}
	}
	
	void OnButtonForceUnlockPressed(object sender, EventArgs ea)
	{
		if(GConst.DemoModeLevels && levelSelectScrollList.SelectedItem.Index >= 4)
		{
			ShowBuyMoreLevelsMessage(true);
			return;
		}
		int availablePoints = PrefsWriter.GetValueCS<int>( "L.U.P.", 0);
		selectedLevel = levelSelectScrollList.SelectedItem.Index+2;
		int unlockCost = GConst.levelInfo[(GConst.Level)selectedLevel].levelUnlockCost;
		string levelName = Language.Instance.GetText( "LEVEL" )+" "+ Language.Instance.GetText(GConst.levelInfo[(GConst.Level)selectedLevel].levelNameKey );
		if(unlockCost > availablePoints)
		{
			ShowConfirmStatusMessage(Language.Instance.GetText( "BUY_SOME_POINTS" ), string.Format(Language.Instance.GetText( "YOU_HAVE_INSUFICIENT_POINTS_TO_UNLOCK" ), levelName,unlockCost - availablePoints), OnAcceptBuyMorePoints, OnDeclineUnlockLevelOrBuyPoints);
		}
		else
		{
			ShowConfirmStatusMessage(Language.Instance.GetText( "UNLOCK_AWESOME_LEVEL" ),string.Format(Language.Instance.GetText( "YOU_ARE_ABOUT_TO_UNLOCK" ), availablePoints, levelName, unlockCost), OnAcceptUnlockLevel, OnDeclineUnlockLevelOrBuyPoints);
		}
	}
	
	void OnAcceptUnlockLevel(object sender, EventArgs args)
	{
		int availablePoints = PrefsWriter.GetValueCS<int>( "L.U.P.", 0);
		int unlockCost = GConst.levelInfo[(GConst.Level)selectedLevel].levelUnlockCost;
		PrefsWriter.SetValueCSPM<bool>("LevelUnlocked"+GConst.levelInfo[(GConst.Level)selectedLevel].sceneName, true);
		
		availablePoints -= unlockCost;
		PrefsWriter.SetValueCS<int>( "L.U.P.", availablePoints);
		
		EnableDisableSliderElements(levelSelectScrollList, true);
		Analytics.logPageView("UNLOCKEDLEVEL",GConst.levelInfo[(GConst.Level)selectedLevel].levelNameKey);
		OnLevelScrollListSelectedItemChanged(levelSelectScrollList.SelectedItem, null);
		popUpMessage.Hide();
	}
	void OnDeclineUnlockLevelOrBuyPoints(object sender, EventArgs args)
	{
		popUpMessage.Hide();
	}
	void OnAcceptBuyMorePoints(object sender, EventArgs args)
	{
		popUpMessage.Hide();
		OnButtonBuyPointsPressed(sender,args);
		
	}
	
	void ShowConfirmStatusMessage(string title, string description, EventHandler onPositiveButtonPressed, EventHandler onNegativeButtonPressed)
	{
		popUpMessage.title = title;
		popUpMessage.description = description;
		popUpMessage.onPositiveButtonPressed = onPositiveButtonPressed;
		popUpMessage.onNegativeButtonPressed = onNegativeButtonPressed;
		popUpMessage.popUpWindow = popupWithDescriptionAndConfirmButtons;
		popUpMessage.soundAppear = soundPop;
		popUpMessage.Show();
	}
	
	void OnButtonBuyPointsPressed(object sender, EventArgs ea)
	{
		ShowLevelSelectMenu(false);
		if(GConst.OuyaBuild)
		{
			ShowWaitingForTransaction(true);
			buttonPurchaseFinish.gameObject.SetActive(false);
			purchaseStatusMessage.SetText(Language.Instance.GetText( "CONNECTING_TO_SERVER" ));
			ouyaRequestType = OuyaRequestType.IAPInitialization;
			List<OuyaSDK.Purchasable> products = new List<OuyaSDK.Purchasable>();
			foreach(string points in new string[] { "5", "15", "25", "50", "100" })
			{
				products.Add(new OuyaSDK.Purchasable("com.zenvavo.muffinknight." + points + "points.m"));
			}
			OuyaSDK.requestProductList(products);
		}
		else
		{
			ShowBuyPointsMenu(true);
		}
	}
	
	public void OnPurchaseFailed(string error)
	{
		StopCoroutine("PurchaseWaitingTimer");
		
		purchaseStatusMessage.SetText("Purchase failed");
		buttonPurchaseFinish.gameObject.SetActive(true);
	}
	
	public void OnPurchaseFailedAndroid(string error)
	{
		OnPurchaseFailed(error);
	}
	
	public void OnPurchaseCancelledAndroid(string productId, string payload)
	{
		OnPurchaseCancelled(productId);
	}
	
	public void OnPurchaseCancelled(string error)
	{
		StopCoroutine("PurchaseWaitingTimer");
		
		purchaseStatusMessage.SetText(Language.Instance.GetText( "PURCHASE_CANCELED" ));
		buttonPurchaseFinish.gameObject.SetActive(true);
	}

	void ShowTransactionStatusOuya(string message, bool success)
	{
		if(success)
		{
			OuyaSDK.Product ouyaProduct = GetOuyaProductForProductId(message);
			if(ouyaProduct != null)
			{
				int pointsOwed = GetPointsForProductOuya(ouyaProduct);
				//Save the new amount of points
				int currentPoints = PrefsWriter.GetValueCS<int>( "L.U.P.", 0);
				currentPoints += pointsOwed;
				PrefsWriter.SetValueCS<int>( "L.U.P.", currentPoints);
				
				message = string.Format(Language.Instance.GetText( "YOU_HAVE_RECEIVED_LEVEL_UP_POINTS" ), pointsOwed);
				if(availablePoints)
				{
					availablePoints.text = PrefsWriter.GetValueCS<int>( "L.U.P.", 0).ToString();
				}
			}else{
				message = "There is no product matching\nthat Product Identifier";
			}
		}
		
		buttonPurchaseFinish.gameObject.SetActive(true);
		purchaseStatusMessage.SetText(message);
	}
	
	OuyaSDK.Product GetOuyaProductForProductId(string prodId)
	{
		if(ouyaProductsToBuy != null)
		{
			foreach(OuyaSDK.Product product in ouyaProductsToBuy)
			{
				if(product.identifier.Equals(prodId))
				{
					return product;
				}
			}
			return null;
		}else{
			return null;
		}
	}
	
	int GetPointsForProductOuya(OuyaSDK.Product product)
	{
		if(product.identifier.Equals("com.zenvavo.muffinknight.5points.m"))
		{
			return product1Points;
		}else
		if(product.identifier.Equals("com.zenvavo.muffinknight.15points.m"))
		{
			return product2Points;
		}else
		if(product.identifier.Equals("com.zenvavo.muffinknight.25points.m"))
		{
			return product3Points;
		}else		
		if(product.identifier.Equals("com.zenvavo.muffinknight.50points.m"))
		{
			return product4Points;
		}else		
		if(product.identifier.Equals("com.zenvavo.muffinknight.100points.m"))
		{
			return product5Points;
		}
		else
		{
			return 0;
		}
	}
	
	/***************************COSTUMIZE BUTTONS POSITION*******************************/
	void OnButtonResetButtonPositionsClicked(object sender, EventArgs eventArgs)
	{
		ResetButtonPositions();
	}
	void OnButtonBackButtonPositionsClicked(object sender, EventArgs eventArgs)
	{
		GUILayoutCreator layoutCreator = buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
		if(layoutCreator)
		{
			layoutCreator.CalculateCollidersAndSaveButtonsPositions();
		}
		else
		{
			DebugMuffin.LogError("LayoutManager Not Found");
		}
		
		ShowCustomizeButtonsPositionsMenu(false);
		ShowOptionsMenu(true);
	}
	void OnMogaBackClicked(object sender, EventArgs eventArgs)
	{
		buttonBackMoga.transform.parent.gameObject.SetActive(false);
		buttonBackMogaPro.transform.parent.gameObject.SetActive(false);
		ShowOptionsMenu(true);
	}
	
	/*************************WHEN MENU ITEMS ARE PRESSED*****************************/
	void OnButtonSinglePlayerClicked(object sender, EventArgs eventArgs)
	{

		ShowMainMenu(false);
		if(PrefsWriter.GetValueCS<int>( "PrestigeMode", 0) > 0)
		{
			ShowPlayerModes(true);
		}
		else
		{
			PrefsWriter.PlayMode = PlayMode.SinglePlayer;
			ShowLevelSelectMenu(true);
		}

		iTween.StopByName(knightRed, "knightRedTween");
		iTweenExtensions.MoveTo(knightRed, knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		
		iTween.StopByName(knightRed, "knightRedScaleTween");
		iTweenExtensions.ScaleTo(knightRed, knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		iTweenExtensions.MoveTo(muffinLarge, muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
	}
	void OnButtonMultiplayerClicked(object sender, EventArgs eventArgs)
	{
		if(GConst.SteamBuild)
		{
			OnButtonOnlineMultiplayerClicked(sender,eventArgs);
		}
		else 
		{
			ShowMultiplayerLocalModeMenu(sender, eventArgs);
		}
	}
	void OnButtonLocalMultiplayerClicked(object sender, EventArgs eventArgs)
	{
		PrefsWriter.SetValueCS<int>( "PlayerMode", PrefsWriter.GetValueCS<int>("PrestigeMode", 0));
		
		ShowLocalModeMenu(false);
		ShowLocalMultiplayerMenu(true);
	}
	void OnButtonOnlineMultiplayerClicked(object sender, EventArgs eventArgs)
	{
		if(GConst.SteamBuild)
		{
			if(Steamworks.SteamInterface != null)
			{
				ShowMainMenu(false);
				ShowSteamModeMenu(true);
				TweenMultiplayer();
				PrefsWriter.SetValueCS<int>("PlayerMode", PrefsWriter.GetValueCS<int>("PrestigeMode", 0));
				ShowOnlineModeMenu(false);
			}
			else 
			{
				popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
				popUpWindow.SetTitle("ERROR");
				popUpWindow.SetMessage(Language.Instance.GetText("STEAM_NOT_RUNNING"));
				popUpWindow.gameObject.SetActive(true);
			}
		}
		else 
		{
			buttonMultiplayerOnline.gameObject.SetActive(false);
			ShowOnlineModeMenu(false);
			ShowLocalMultiplayerMenu(true);
			ShowMainMenu(false);
		}
	}
	void OnButtonOptionsClicked(object sender, EventArgs eventArgs)
	{
		ShowMainMenu(false);

		iTween.StopByName(knightRed, "knightRedTween");
		iTweenExtensions.MoveTo(knightRed, knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		
		iTween.StopByName(knightRed, "knightRedScaleTween");
		iTweenExtensions.ScaleTo(knightRed, knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		iTweenExtensions.MoveTo(muffinLarge, muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		
		ShowOptionsMenu(true);
	}
	void OnButtonGameCenterClicked(object sender, EventArgs eventArgs)
	{
		Achievements.SocialNetworkRefreshAchievements();
		if(buttonMultiplayerOnline.gameObject.activeInHierarchy)
		{
			slidingMenuMultiplayer.HideSlidingElements();
		}
	}
	void OnButtonAchievementsClicked(object sender, EventArgs eventArgs)
	{
		Achievements.SocialNetworkShowAchievements();
	}
	void OnButtonLeaderboardsClicked(object sender, EventArgs eventArgs)
	{
		Achievements.SocialNetworkShowLeaderboards();
	}
	
	void OnButtonBackOptionsClicked(object sender, EventArgs eventArgs)
	{
		ShowOptionsMenu(false);
		ShowMainMenu(true);
	}
	
	void OnButtonNearMeClicked(object sender, EventArgs eventArgs)
	{
	}
	
	void OnButtonTheAppsClicked(object sender, EventArgs eventArgs)
	{
		Application.OpenURL("http://m.cafe.naver.com/ArticleList.nhn?search.clubid=23596857&search.menuid=138&search.boardtype=L");
	}
	
	void OnButtonRestorePurchasesClicked(object sender, EventArgs eventArgs)
	{
		if(GConst.UseAmazonIAP)
		{
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= OnUpdatePurchseSuccessful;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += OnUpdatePurchseSuccessful;
			AmazonIAP.initiatePurchaseUpdatesRequest();
		}
		else
		{
			StoreKitManager.restoreTransactionsFinishedEvent -= OnRestoreTransactionFinishedSuccessfull;
			StoreKitManager.restoreTransactionsFinishedEvent += OnRestoreTransactionFinishedSuccessfull;
			StoreKitManager.restoreTransactionsFailedEvent -= OnRestoreTransactionFailed;
			StoreKitManager.restoreTransactionsFailedEvent += OnRestoreTransactionFailed;
			StoreKitBinding.restoreCompletedTransactions();
		}
	}
	
	void OnButtonSoundTogglePressed(object sender, EventArgs ea)
	{
		PrefsWriter.SetValue("SoundOn",!PrefsWriter.GetValue<bool>("SoundOn",true));
		AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn",true);
		SetCheckMarkEnabled(checkmarkSoundFx,PrefsWriter.GetValue<bool>("SoundOn",true));
		if(PrefsWriter.GetValue<bool>("SoundOn",true))
		{
			Analytics.logEvent("SETTINGS", "SOUND", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "SOUND", "OFF");
		}
	}
	
	public void OnUpdatePurchseSuccessful(List<string> skus, List<AmazonReceipt> receipts)
	{		
		for(int i = 0; i < receipts.Count; i++)
		{
			if(receipts[i].sku.Equals("com.zenvavo.muffinknightfree.alllevels"))
			{
				PrefsWriter.SetValue("DEMO_MODE_LVLS", false);
			}else
			if(receipts[i].sku.Equals("com.zenvavo.muffinknightfree.allcharacters"))
			{
				PrefsWriter.SetValue("DEMO_MODE_CHARACTERS", false);
			}
		}
	}	
	
	public void OnRestoreTransactionFinishedSuccessfull()
	{
		if(popUpWindow)
		{
			popUpWindow.SetBackGroundButtonAction(OnPopUpRestoreTransactionsHideClicked);
			popUpWindow.SetTitle(string.Empty);
			popUpWindow.SetMessage(Language.Instance.GetText( "TRANSACTIONS_RESTORED" )+"\n\n\n");
			popUpWindow.gameObject.SetActive(true);
			ShowOptionsMenu(false);
		}
	}
	
	public void OnRestoreTransactionFailed()
	{
		if(popUpWindow)
		{
			popUpWindow.SetBackGroundButtonAction(OnPopUpRestoreTransactionsHideClicked);
			popUpWindow.SetTitle(string.Empty);
			popUpWindow.SetMessage(Language.Instance.GetText( "TRANSACTIONS_RESTORED_FAILED" ));
			popUpWindow.gameObject.SetActive(true);
			ShowOptionsMenu(false);
		}
	}
	
	public void OnRestoreTransactionFailed(string msg)
	{
		if(popUpWindow)
		{
			popUpWindow.SetBackGroundButtonAction(OnPopUpRestoreTransactionsHideClicked);
			popUpWindow.SetTitle(Language.Instance.GetText("TRANSACTIONS_RESTORED_FAILED"));
			popUpWindow.SetMessage(msg);
			popUpWindow.gameObject.SetActive(true);
			ShowOptionsMenu(false);
		}
	}
	
	/*****************************************************************     
	 ****************************   OPTIONS   ************************** 
	******************************************************************/
	void OnButtonMusicTogglePressed(object sender, EventArgs ea)
	{
		bool musicOn = !PrefsWriter.GetValue<bool>("MusicOn",true);
		PrefsWriter.SetValue("MusicOn",musicOn);
		MusicManager.MusicOn = musicOn;
		if(musicOn)
		{
			musicManager.StopCoroutine("FadeGameplayMusic");
			musicManager.StartCoroutine("FadeGameplayMusic", false);
		}
		else
		{
			musicManager.StopCoroutine("FadeGameplayMusic");
			musicManager.StopMusic();
		}
		if(musicOn)
		{
			Analytics.logEvent("SETTINGS", "MUSIC", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "MUSIC", "OFF");
		}
		SetCheckMarkEnabled(checkmarkMusic,PrefsWriter.GetValue<bool>("MusicOn",true));
	}

	void OnButtonJoystickUpTogglePressed(object sender, EventArgs ea)
	{
		bool joyUpOn = !PrefsWriter.GetValue<bool>("JoystickUpJumps",false);
		
		PrefsWriter.SetValue("JoystickUpJumps",joyUpOn);
		InputPoller.jumpWithJoystickUp = joyUpOn;

		if(checkmarkJoystickUp)
			SetCheckMarkEnabled(checkmarkJoystickUp,PrefsWriter.GetValue<bool>("JoystickUpJumps",false));
		if(checkmarkJoystickUpMac)
			SetCheckMarkEnabled(checkmarkJoystickUpMac,PrefsWriter.GetValue<bool>("JoystickUpJumps",false));

		if(joyUpOn)
		{
			Analytics.logEvent("SETTINGS", "JoystickUp", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "JoystickUp", "OFF");
		}
	}

	void SetCheckMarkEnabled(MeshRenderer checkMark, bool value)
	{
		MeshRenderer checkMarkSkin = checkMark.transform.GetChild(0).GetComponent<MeshRenderer>();
		if(checkMarkSkin)
			checkMarkSkin.enabled = value;


		checkMark.enabled = value;
	}
}
