/*
 * Runs the main menu's level-select lists and the side panels around them. The selection handlers
 * for the single-player list and the WL, GC and STEAM lists all go through
 * LvlScrollListItemChanged, which maps list item Index to level Index+2 and shows either a play
 * button with the scene name or the unlock requirements. The multiplayer handlers also send the
 * scroll position and selected index to the peer, and the receiving ScrollListIndexChanged methods
 * show the peer's choice as a material. Play handlers write "LevelToLoad" to prefs before loading,
 * and only the host may start a networked game. Character slot, player mode, language and link
 * panels switch by activating a back button's parent object and calling ShowOptionsMenu or
 * ShowMainMenu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;


public partial class MainMenuView : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener
{
    /// <summary>
    /// Shared by all four lists. Callers pass null for aPlayButton and matchButton on clients, so
    /// only hosts get a play button. Item Index maps to level Index+2, so item 0 is level 2. There
    /// are three cases: the last item is a coming-soon entry, a locked level shows its unlock
    /// requirements, and an unlocked level shows its name.
    /// </summary>
    private void LvlScrollListItemChanged(LevelScrollListitem aItem, Button aPlayButton, Button matchButton, TextMesh aLevelInfo, TextMesh aLevelName, UIScrollList aScrollList, bool useLocalPrefs)
    {
        if (ConditionalCompile.UseButtonNavigation)
        {
            // With button navigation the list's nav element takes focus. The previously focused
            // button is deselected first so only one element looks selected.
            ScrollListNavElement element = aScrollList.GetComponent<ScrollListNavElement>();
            if (Button.focusedButton != element)
            {
                Button.focusedButton.Selected = false;
            }
            element.Selected = true;
            element.UpdateAppearanceBasedOnSelected();

            // The highlight moves from the list's current SelectedItem to aItem.
            if (aScrollList.SelectedItem != null)
            {
                aScrollList.SelectedItem.SetHighlightEnabled(false);
            }
            
            aItem.SetHighlightEnabled(true);
        }

        if(availablePoints)
        {
            // Shows the points stored under "L.U.P.", or 0 if none are stored.
            availablePoints.text = PrefsWriter.GetValueCS<int>("L.U.P.", 0).ToString();
        }

        // The last entry has no level behind it. With Count 10, item 9 lands here, hides the play
        // button and the name, and shows COMING_SOON.
        if (aItem.Index == aScrollList.Count - 1)
        {
            if (aPlayButton)
            {
                aPlayButton.gameObject.SetActive(false);
            }

            aLevelInfo.gameObject.SetActive(true);
            aLevelInfo.SetText("COMING_SOON");
            
            aLevelName.gameObject.SetActive(false);

            ShowLevelXpMultiplier(false, aItem.Index);
        }
        else if ( !IsLevelUnlocked(aItem.Index + 2, useLocalPrefs) )
        {
            //A level that has not been unlocked yet was selected
            if(aPlayButton)
            {
                // Locked branch: level Index+2 is not unlocked, so play, matchmaking, name and XP
                // multiplier are all hidden.
                aPlayButton.gameObject.SetActive(false);
            }

            if (matchButton)
            {
                ShowAcceptMultiplayerMatchMakingButton(false, true);
            }

            aLevelName.gameObject.SetActive(false);

            ShowLevelXpMultiplier(false, 0); 

            // When GConst.UseChineseLmMob is set, the requirement text stays hidden.
            if (!GConst.UseChineseLmMob)
            {
                aLevelInfo.gameObject.SetActive(true);
            }
            else
            {
                aLevelInfo.gameObject.SetActive(false);
            }

            if (buttonForceUnlockLevel)
            {
                // The unlock button reads the cost of level Index+2. For example, item 3 shows the
                // levelUnlockCost of level 5 followed by the localized POINTS text.
                buttonForceUnlockLevel.buttonText.SetText(Language.Instance.GetText("UNLOCK") + "\n" + GConst.levelInfo[(GConst.Level)(aItem.Index + 2)].levelUnlockCost + " " + Language.Instance.GetText("POINTS"));
            }

            // The item just before the coming-soon entry gets the unlock-all message instead of
            // the muffin and player-level requirements.
            if (aItem.Index == aScrollList.Count - 2)
            {
                aLevelInfo.SetText(Language.Instance.GetText("UNLOCK_ALL_AND_YOU_CAN_PLAY_IT"));
            }
            else
            {
                // The localized template gets the muffin requirement first, then the player-level
                // requirement, both for level Index+2.
                aLevelInfo.SetText(string.Format(Language.Instance.GetText("GATHER_MUFFINS_OR_REACH_CHARACTER_LEVEL_TO_UNLOCK"), 
                    DifficultyManager.MuffinsRequiredToUnlockLevel(aItem.Index + 2), 
                    DifficultyManager.PlayerLevelRequiredToUnlockLevel(aItem.Index + 2)));
            }
        }
        else
        {
            if(aPlayButton)
            {
                aPlayButton.gameObject.SetActive(true);   
            }
            
            if (matchButton)
            {
                ShowAcceptMultiplayerMatchMakingButton(true, true);
            }

            aLevelInfo.gameObject.SetActive(false);
            aLevelName.gameObject.SetActive(true);

            // The XP multiplier is shown only for the single-player list.
            if (aScrollList == levelSelectScrollList)
            {
                ShowLevelXpMultiplier(true, aItem.Index);
            }

            // The label is the localized "SCENE" text followed by the localized name from the
            // level's levelNameKey.
            aLevelName.SetText(Language.Instance.GetText("SCENE") + " " + Language.Instance.GetText(GConst.levelInfo[(GConst.Level)(aItem.Index + 2)].levelNameKey));
        }
    }

    /// <summary>
    /// One text mesh is passed as both the info and the name text, so in each branch the later
    /// SetActive call decides whether it shows. The host first sends its scroll position to the
    /// other players through the "ScrollListIndexChangedRPC" RPC.
    /// </summary>
    void OnLevelScrollListSelectedItemChangedWL(object sender, System.EventArgs ea)
    {
        if (Network.isServer)
        {
            netView.RPC("ScrollListIndexChangedRPC", RPCMode.Others, levelSelectScrollListWL.ScrollPosition);
            LvlScrollListItemChanged((LevelScrollListitem)sender, buttonPlayLevelSelectWL, null, textMeshLevelInfoWL, textMeshLevelInfoWL, levelSelectScrollListWL, false);
        }
        else
        {
            LvlScrollListItemChanged((LevelScrollListitem)sender, null, null, textMeshLevelInfoWL, textMeshLevelInfoWL, levelSelectScrollListWL, false);
        }
    }
    /// <summary>
    /// The "scrollPos,index" string goes to peers only while the list has a selected item.
    /// ScrollListIndexChangedGC on the peer splits it again. The host is recognised through
    /// IsOnlineMultiPlayerServer.
    /// </summary>
    void OnLevelScrollListSelectedItemChangedGC(object sender, System.EventArgs ea)
    {
        if( levelSelectScrollListGC.SelectedItem != null)
        {
            TestGCWithRPC.Instance.SendMessageToAllPeersWithString(
                "ScrollListIndexChangedGC",
                StringUtils.GetCommaSeparatedParams(levelSelectScrollListGC.ScrollPosition,
                                                    ((LevelScrollListitem)sender).Index), false);
        }

        if (IsOnlineMultiPlayerServer)
        {
            LvlScrollListItemChanged((LevelScrollListitem)sender, buttonPlayLevelSelectGC, null, textMeshLevelInfoGC, textMeshLevelInfoGC, levelSelectScrollListGC, false);
        }
        else
        {
            LvlScrollListItemChanged((LevelScrollListitem)sender, null, null, textMeshLevelInfoGC, textMeshLevelInfoGC, levelSelectScrollListGC, false);
        }

        // The opponent's name with CONNECTED is shown only while an unlocked level is selected.
        if (!IsLevelUnlocked(((LevelScrollListitem)sender).Index + 2, false))
        {
            if (textMeshPlayerInfoGC)
            {
                textMeshPlayerInfoGC.gameObject.SetActive(false);
            }
        }
        else
        {
            if (textMeshPlayerInfoGC)
            {
                textMeshPlayerInfoGC.gameObject.SetActive(true);
                textMeshPlayerInfoGC.SetText(GeneralPurposeVariables.GCOpponentName + "\n" + Language.Instance.GetText("CONNECTED"));
            }
        }
    }

    /// <summary>
    /// Same flow as the GC handler, but it goes through SteamController. The checks after the
    /// shared call override the play button state that LvlScrollListItemChanged set.
    /// </summary>
    void OnLevelScrollListSelectedItemChangedSTEAM(object sender, System.EventArgs ea)
    {
        LevelScrollListitem levelItem = (LevelScrollListitem)sender;

        if( levelSelectScrollListSTEAM.SelectedItem != null)
        {
            SteamController.Instance.SetSelectedLevelIndex(
                StringUtils.GetCommaSeparatedParams(levelSelectScrollListSTEAM.ScrollPosition,
                                                    levelItem.Index));
        }

        if (SteamController.Instance.IsServer)
        {
            LvlScrollListItemChanged(levelItem, buttonPlayLevelSelectSTEAM, null, textMeshLevelInfoSTEAM, textMeshLevelInfoSTEAM, levelSelectScrollListSTEAM, false);
        }
        else
        {
            LvlScrollListItemChanged(levelItem, null, null, textMeshLevelInfoSTEAM, textMeshLevelInfoSTEAM, levelSelectScrollListSTEAM, false);
        }

        // The coming-soon entry is skipped, so it keeps the state the shared method gave it.
        if (levelItem.Index < levelSelectScrollListSTEAM.Count - 1)
        {
            if (!IsLevelUnlocked(levelItem.Index + 2, false))
            {
                //locked level
                textMeshPlayerInfoSTEAM.gameObject.SetActive(false);
                // A locked level hides the play button even on the host.
                buttonPlayLevelSelectSTEAM.gameObject.SetActive(false);
            }
            else
            {
                textMeshPlayerInfoSTEAM.gameObject.SetActive(true);
                // On the host, an unlocked level still needs a connected remote user and a known
                // opponent name before the play button returns.
                if (SteamController.Instance.RemoteUserConnected && GeneralPurposeVariables.STEAMopponentName != null)
                {
                    textMeshPlayerInfoSTEAM.gameObject.SetActive(true);
                    if (SteamController.Instance.IsServer)
                    {
                        buttonPlayLevelSelectSTEAM.gameObject.SetActive(true);
                    }

                    textMeshPlayerInfoSTEAM.SetText(GeneralPurposeVariables.STEAMopponentName
                        + "\n" + Language.Instance.GetText("CONNECTED"));
                }
                else
                {
                    buttonPlayLevelSelectSTEAM.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Only clients show the shut-down message; a host that disconnects sees nothing.
    /// </summary>
    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (Network.isServer == false)
        {
            textMeshMultiplayerStatus.gameObject.SetActive(true);
            textMeshMultiplayerStatus.SetText("SERVER_HAS_SHUT_DOWN");
        }
    }

    /// <summary>
    /// Receives the peer's "scrollPos,index" string. It stores the scroll position in
    /// receivedScrollPos and shows the peer's level on the other player's level button. float.Parse
    /// and int.Parse throw on malformed text.
    /// </summary>
    public void ScrollListIndexChangedGC( string data )
    {
        string[] stringParams = StringUtils.GetStringParamsFromString( data );
        receivedScrollPos = float.Parse(stringParams[0]);
        int index = int.Parse( stringParams[1] );
        // The renderer of the button's first child is looked up once and then reused.
        if( otherPlayerLevelRenderer == null )
        {
            otherPlayerLevelRenderer = buttonOtherPlayerLevel.transform.GetChild(0).renderer;
        }

        // An index at or past the end of levelMaterials steps back by one. With 8 materials, index
        // 8 (the coming-soon entry) shows material 7.
        if (index >= levelMaterials.Length)
        {
            index--;
        }


        // Locked levels show levelLockMaterial instead of the level's own material.
        if( IsLevelUnlocked( index + 2, false) )
        {
            otherPlayerLevelRenderer.material = levelMaterials[ index ];
        }
        else
        {
            otherPlayerLevelRenderer.material = levelLockMaterial;
        }

    }
    /// <summary>
    /// STEAM variant of ScrollListIndexChangedGC that uses TryParse, so bad text leaves the
    /// material unchanged. If the float parse fails, receivedScrollPos is still set to 0 by
    /// TryParse.
    /// </summary>
    public void ScrollListIndexChangedSTEAM(string data)
    {
        string[] stringParams = StringUtils.GetStringParamsFromString(data);
        int index = -1;
        if (float.TryParse(stringParams[0], out receivedScrollPos)
            && int.TryParse(stringParams[1], out index))
        {
            if (otherPlayerLevelRenderer == null)
            {
                otherPlayerLevelRenderer = buttonOtherPlayerLevelSTEAM.transform.GetChild(0).renderer;
            }

            if (index >= levelMaterials.Length)
            {
                index--;
            }


            if (IsLevelUnlocked(index + 2, false))
            {
                otherPlayerLevelRenderer.material = levelMaterials[index];
            }
            else
            {
                otherPlayerLevelRenderer.material = levelLockMaterial;
            }
        }
    } 

    /// <summary>
    /// Slot buttons are named by their integer index, and int.Parse throws for any other name. The
    /// chosen slot turns gray and the rest turn dark gray (50/255 per channel).
    /// </summary>
    void SetSelectedCharacterSlot(int aIndex)
    {
        foreach (Button btn in characterSlots.Items)
        {
            if (int.Parse(btn.name) == aIndex)
            {
                btn.renderer.material.SetColor("_Color", Color.gray);
            }
            else
            {
                btn.renderer.material.SetColor("_Color", new Color(50 / 255.0f, 50 / 255.0f, 50 / 255.0f));
            }
        }
    }

    /// <summary>
    /// The selected mode button gets _ColorMultiplier 5.3 and the others get 2.0.
    /// </summary>
    void SetSelectedPlayerMode(int aIndex)
    {
        foreach (Button btn in playerModes.Items)
        {
            if (int.Parse(btn.name) == aIndex)
            {
                btn.renderer.material.SetFloat("_ColorMultiplier", 5.3f);
            }
            else
            {
                btn.renderer.material.SetFloat("_ColorMultiplier", 2.0f);

            }
        }
    }

    /// <summary>
    /// Opens the slot panel and highlights the slot stored under "CharacterSlot" (default 0). Every
    /// slot label is rebuilt from its saved stats.
    /// </summary>
    void OnButtonCharacterSlotsPressed(object sender, System.EventArgs eventArgs)
    {
        ShowOptionsMenu(false);
        SetSelectedCharacterSlot(PrefsWriter.GetValue<int>("CharacterSlot", 0));
        buttonBackCharacterSlots.transform.parent.gameObject.SetActive(true);
        foreach (Button btn in characterSlots.Items)
        {
            SetCharacterSlotText(btn);
        }

        TweenKnights();
    }

    /// <summary>
    /// Prefs keys combine slot and mode. Slot 1 in mode 2 reads "PrestigeModeSlot_1", then
    /// "TOTAL_COUNTSlot_1_Mode_2" and "PLAYER_LEVELSlot_1_Mode_2".
    /// </summary>
    void SetCharacterSlotText(Button btn)
    {
        int slotIndex = int.Parse(btn.name);
        int mode = PrefsWriter.GetValue<int>("PrestigeModeSlot_" + slotIndex, 0);
        int muffins = PrefsWriter.GetValue<int>("TOTAL_COUNT" + "Slot_" + slotIndex + "_Mode_" + mode, 0);
        int level = PrefsWriter.GetValue<int>("PLAYER_LEVEL" + "Slot_" + slotIndex + "_Mode_" + mode, 1);
        // A slot with mode 0, no muffins and level 1 counts as unused and shows "SLOT n", numbered
        // from 1. Slot 0 always shows its stats.
        if (mode == 0 && muffins == 0 && level == 1 && slotIndex != 0) //NEW GAME
        {
            btn.buttonText.SetText(Language.Instance.GetText("SLOT") + " " + (slotIndex + 1));
        }
        else
        {
            btn.buttonText.SetText(GetPlayerMode(mode) + "\n\n" + Language.Instance.GetText("PLAYER_LEVEL") + "\n" + level + "\n\n" + Language.Instance.GetText("MUFFINS") + "\n" + muffins);
        }
    }

    void OnButtonLanguagePickerPressed(object sender, System.EventArgs eventArgs)
    {
        ShowOptionsMenu(false);
        // The button for Language.Instance.CurrentLanguage turns gray and the others dark gray.
        // Null entries in languageButtons are skipped.
        foreach (LanguageButton languageBtn in languageButtons)
        {
            if (languageBtn)
            {
                if (languageBtn.language == Language.Instance.CurrentLanguage)
                {
                    languageBtn.renderer.material.SetColor("_Color", Color.gray);
                }
                else
                {
                    languageBtn.renderer.material.SetColor("_Color", new Color(50 / 255.0f, 50 / 255.0f, 50 / 255.0f));
                }
            }
        }

        if (buttonBackLanguages)
        {
            buttonBackLanguages.transform.parent.gameObject.SetActive(true);
        }

        TweenKnights();
    }

    /// <summary>
    /// Fades the flag material's _Amount from 1 to 0 over two seconds. At timer 1.5 the amount is
    /// 0.75. The final set to 0 is needed because the last loop frame leaves a value above 0.
    /// </summary>
    IEnumerator ShowBurningFlag(Material flagMaterial)
    {
        AudioUtils.PlaySoundClip(audio, soundFairydust);
        flagMaterial.SetFloat("_Amount", 1.0f);
        float timer = 2.0f;
        while (timer > 0)
        {
            flagMaterial.SetFloat("_Amount", timer / 2.0f);
            timer -= Time.deltaTime;
            yield return null;
        }
        flagMaterial.SetFloat("_Amount", 0.0f);
    }

    /// <summary>
    /// Only showing runs the setup. Hiding just turns the panel off.
    /// </summary>
    private void ShowPlayerModes(bool value)
    {
        buttonBackPlayerModes.transform.parent.gameObject.SetActive(value);

        if (value)
        {
            SetSelectedPlayerMode(PrefsWriter.GetValueCS<int>("PlayerMode", 0));
            foreach (Button playerModeBtn in playerModes.Items)
            {
                int mode = int.Parse(playerModeBtn.name);
                // Modes above the stored "PrestigeMode" are hidden. For example, with PrestigeMode
                // 1, modes 0 and 1 stay and mode 2 is switched off.
                if (mode > PrefsWriter.GetValueCS<int>("PrestigeMode", 0))
                {
                    playerModeBtn.gameObject.SetActive(false);
                }
                else
                {
                    int progress = PlayerModeTools.GetGameModeProgress(mode);
                    // Each mode's label is its localized title plus the completion percent. A mode
                    // not covered by the switch keeps its current label.
                    switch (mode)
                    {
                        case (int)GConst.PlayerMode.RegularKnight:
                            playerModeBtn.buttonText.SetText(Language.Instance.GetText("CHARACTER_NAME_0") + "\n" + progress + "%");
                            break;
                        case (int)GConst.PlayerMode.Prince:
                            playerModeBtn.buttonText.SetText(Language.Instance.GetText("PRINCE") + "\n" + progress + "%");
                            break;
                        case (int)GConst.PlayerMode.King:
                            playerModeBtn.buttonText.SetText(Language.Instance.GetText("KING") + "\n" + progress + "%");
                            break;
                        case (int)GConst.PlayerMode.KingOfDarkness:
                            playerModeBtn.buttonText.SetText(Language.Instance.GetText("DARK_LORD") + "\n" + progress + "%");
                            break;
                        case (int)GConst.PlayerMode.Emperor:
                            playerModeBtn.buttonText.SetText(Language.Instance.GetText("EMPEROR") + "\n" + progress + "%");
                            break;
                    }
                    // A mode with 0% progress plays the burning-flag coroutine on its own
                    // material.
                    if (progress == 0)
                    {
                        StartCoroutine(ShowBurningFlag(playerModeBtn.renderer.material));
                    }
                }
            }
            TweenKnights();
        }
    }

    /// <summary>
    /// The chosen slot is highlighted and saved to "CharacterSlot" at once, with no confirm step.
    /// </summary>
    void OnCharacterSlotPressed(object sender, System.EventArgs ea)
    {
        int slotIndex = int.Parse(((Button)sender).name);
        SetSelectedCharacterSlot(slotIndex);
        PrefsWriter.SetValue<int>("CharacterSlot", slotIndex);
    }

    void OnButtonBackCharacterSlotsPressed(object sender, System.EventArgs eventArgs)
    {
        buttonBackCharacterSlots.transform.parent.gameObject.SetActive(false);
        ShowOptionsMenu(true);
    }

    void OnPlayerModePressed(object sender, System.EventArgs ea)
    {

        int modeIndex = int.Parse(((Button)sender).name);
        // Prestige is checked again here, so a mode above "PrestigeMode" does nothing.
        if (modeIndex <= PrefsWriter.GetValueCS<int>("PrestigeMode", 0))
        {
            PrefsWriter.SetValueCS<int>("PlayerMode", modeIndex);
            PrefsWriter.PlayMode = PlayMode.SinglePlayer;
            buttonBackPlayerModes.transform.parent.gameObject.SetActive(false);

            // Each named tween is stopped before a new one with the same name starts, so two
            // tweens don't drive the same object. The knight and muffin move off-screen over 0.5
            // seconds.
            iTween.StopByName(knightRed, "knightRedTween");
            knightRed.MoveTo(knightRedPosOutside.position, 0.5f, 0.0f, EaseType.easeOutExpo, "knightRedTween");
            iTween.StopByName(knightRed, "knightRedScaleTween");
            knightRed.ScaleTo(knightRedPosOutside.lossyScale, 0.5f, 0.0f, EaseType.easeOutExpo, "knightRedScaleTween");

            iTween.StopByName(muffinLarge, "muffinLargeTween");
            muffinLarge.MoveTo(muffinPosOutside.position, 0.5f, 0.0f, EaseType.easeOutExpo, "muffinLargeTween");

            ShowLevelSelectMenu(true);

        }
    }

    /// <summary>
    /// When overall game-mode progress equals product5Points, the beanstalk level is marked
    /// unlocked in the per-mode prefs. The write happens only when it is not already set.
    /// </summary>
    void SetBeanstalkStatus()
    {
        if (PlayerModeTools.GetGameModeProgress() == product5Points) 
        {
            var levelStatePrefskey = "LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Beanstalk].sceneName;
            if (PrefsWriter.GetValueCSPM<bool>(levelStatePrefskey, false) == false)
            {
                PrefsWriter.SetValueCSPM<bool>(levelStatePrefskey, true);
            }
        }
    }

    void OnButtonBackPlayerModesPressed(object sender, System.EventArgs eventArgs)
    {
        buttonBackPlayerModes.transform.parent.gameObject.SetActive(false);
        ShowMainMenu(true);
        // Leaving the mode picker clears the single-player PlayMode set in OnPlayerModePressed.
        PrefsWriter.PlayMode = PlayMode.NotSet;
    }

    void OnButtonAwesomeGamesClicked(object sender, System.EventArgs eventArgs)
    {
        StartCoroutine(ShowAwesomeGames());
        ShowOptionsMenu(false);
    }

    void OnButtonBackCustomizeKeysClicked(GameButton sender)
    {
        customizeControlsMenu.gameObject.SetActive(false);
        NGUICamera.gameObject.SetActive(false);
        ShowOptionsMenu(true);
    }

    void OnButtonCustomizeKeysClicked(object sender, System.EventArgs eventArgs)
    {
        customizeControlsMenu.gameObject.SetActive(true);
        NGUICamera.gameObject.SetActive(true);
        ShowOptionsMenu(false);
    }

    /// <summary>
    /// After a 0.5 second wait it plays the unlock sound and opens the panel with the Predators
    /// button hidden.
    /// </summary>
    IEnumerator ShowAwesomeGames()
    {
        TweenKnights();
        textAwesomeGames.SetText("CHECK_OUT_MORE_GAMES");
        yield return new WaitForSeconds(0.5f);
        AudioUtils.PlaySoundClip(audio, soundUnlock);
        buttonBackAwesomeGames.transform.parent.gameObject.SetActive(true);
        buttonPredators.gameObject.SetActive(false);
    }

    void OnButtonBackAwesomeGamesClicked(object sender, System.EventArgs eventArgs)
    {
        buttonBackAwesomeGames.transform.parent.gameObject.SetActive(false);
        ShowOptionsMenu(true);
    }

    void OnButtonAwesomeGamesPredatorsClicked(object sender, System.EventArgs eventArgs)
    {
        // Logs the page view first, then opens the store page.
        Analytics.logPageView("AWESOME", "PREDATORS");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.predators&hl=en");
    }

    void OnButtonAwesomeGamesAVPClicked(object sender, System.EventArgs e)
    {
        Analytics.logPageView("AWESOME", "AVP");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.avpevolution&hl=en");
    }

    void OnButtonAwesomeGamesGBClicked(object sender, System.EventArgs eventArgs)
    {
        Analytics.logPageView("AWESOME", "GUERILLABOB");
        Application.OpenURL(ConditionalCompile.GuerrillaBobStoreLink);
    }

    void OnButtonAwesomeGamesPocketRPGClicked(object sender, System.EventArgs eventArgs)
    {
        Analytics.logPageView("AWESOME", "SOUNDTRACK");
        Application.OpenURL("http://itunes.apple.com/us/album/muffin-knight-original-game/id474772848");
    }

    /// <summary>
    /// Only logs the page view and opens nothing.
    /// </summary>
    void OnButtonMoreGamesClicked(object sender, System.EventArgs eventArgs)
    {
        Analytics.logPageView("AWESOME", "MORE_GAMES");
    }

    /// <summary>
    /// The LAN broadcast is stopped first. The server role is read before MultiplayerDisconnect,
    /// while the connection is still up: the host returns to the local multiplayer menu and a
    /// client returns to the wifi lobby.
    /// </summary>
    void OnButtonBackLevelSelectClickedWL(object sender, System.EventArgs eventArgs)
    {
        lanBroadcastService.StopBroadCasting();
        ShowLevelSelectMenuWL(false, false);
        if (Network.isServer)
        {
            ShowLocalMultiplayerMenu(true);
        }
        else
        {
            ShowWifiLobby(true);
        }
        MultiplayerDisconnect();
    }
    void OnButtonBackLevelSelectClickedGC(object sender, System.EventArgs eventArgs)
    {
        ShowLevelSelectMenuGC(false, false);
        ShowMainMenu(true);
        ResetOnlineMultiplayerVariables();
    }
    /// <summary>
    /// Leaves the lobby, clears both sets of multiplayer state, and goes back to lobby search for
    /// the current game type.
    /// </summary>
    void OnButtonBackSTEAMLevelSelectClicked(object sender, System.EventArgs eventArgs)
    {
        ShowLevelSelectMenuSteam(false, false);
        SteamController.Instance.LeaveLobby();
        ResetOnlineMultiplayerVariables();
        ResetMultiplayerVariables();
        ShowSTEAMLobbySearch(true, GetGameType());
    }

    /// <summary>
    /// Clears the handshake flags with peers. Each flag is reset together with its Ack partner.
    /// </summary>
    private void ResetMultiplayerVariables()
    {
        otherEnteredMainMenu = false;
        otherEnteredMainMenuAck = false;

        levelsReceivedFromPeer = false;
        levelsReceivedFromPeerAck = false;

        showLevelSelect = false;
        showLevelSelectAck = false;
    }


    void OnButtonYouTubeClicked(object sender, System.EventArgs eventArgs)
    {
        Application.OpenURL("http://www.youtube.com/watch?v=Pmo4VE00s9w");
    }

    /// <summary>
    /// With Facebook integration on and no user logged in, the button starts a login instead of
    /// opening the page. A second press is needed after login.
    /// </summary>
    void OnButtonFacebookClicked(object sender, System.EventArgs eventArgs)
    {

        if (GConst.UseFacebookIntegration)
        {
            if (FacebookConnector.Instance.UserLoggedIn)
            {
                Application.OpenURL("http://www.facebook.com/MuffinKnight");
            }
            else
            {
                FacebookConnector.Instance.LoginWithReadPermission();
            }
        }
        else
        {
            Application.OpenURL("http://www.facebook.com/MuffinKnight");
        }
    }

    void OnButtonTwitterClicked(object sender, System.EventArgs eventArgs)
    {
        Application.OpenURL("http://twitter.com/#!/@evdelixgames");
    }

    void OnButtonQuitClicked(object sender, System.EventArgs eventArgs)
    {
        StartCoroutine(ExitCoroutine());
    }

    /// <summary>
    /// China Mobile builds use the billing SDK's exit UI. Other builds show the quit popup.
    /// </summary>
    private IEnumerator ExitCoroutine()
    {
        ConditionalCompile.ResetScreenTimeout();
        if (GConst.ChinaMobile)
        {
            CmBillingAndroid.Instance.ExitWithUI();
            yield return null;
        }
        else
        {
            popupQuit.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns to the mode picker if any prestige mode is unlocked, otherwise to the main menu, and
    /// clears PlayMode.
    /// </summary>
    void OnButtonBackLevelSelectClicked(object sender, System.EventArgs eventArgs)
    {
        ShowLevelSelectMenu(false);
        if(PrefsWriter.GetValueCS<int>("PrestigeMode", 0) > 0)
        {
            ShowPlayerModes( true );
        }
        else
        {
            ShowMainMenu(true);
        }
        PrefsWriter.PlayMode = PlayMode.NotSet;
    }

    /// <summary>
    /// If nothing is selected, level index 0 is used and an error is logged. Demo builds block
    /// index 4 and above unless RemotePrefs reports 1 for that level's LevelUnlocked key.
    /// </summary>
    void OnButtonPlayLevelSelectClickedWL(object sender, System.EventArgs eventArgs)
    {
        int selectedLevelIndex = 0;
        if (levelSelectScrollListWL.SelectedItem)
        {
            selectedLevelIndex = levelSelectScrollListWL.SelectedItem.Index;
        } 
        else
        {
            DebugMuffin.LogError("there is nothing selected in the levels scroll list");
        }

        if (GConst.DemoModeLevels && selectedLevelIndex >= 4
            && RemotePrefs.GetLevelStatus("LevelUnlocked"+GConst.levelInfo[(GConst.Level)(selectedLevelIndex)].sceneName) != 1 )
        {
            ShowBuyMoreLevelsMessage( true );
        }
        else
        {
            // The stored level is list index plus 2, so index 0 loads level 2.
            PrefsWriter.SetValue<int>("LevelToLoad", selectedLevelIndex + 2);
            if (Network.isServer)
            {
                // The host may start only with exactly maxNetworkPlayers connections. Clients get
                // the host-only message.
                if (Network.connections.Length == maxNetworkPlayers)
                {
                    PrefsWriter.SetValue<int>("ConnectionIndex", 0); //to not be -1 for LoadLevelAllPlayers
                    LoadLevelAllPlayers("GamePlay", PrefsWriter.GetValue<int>("LevelToLoad", 2));
                }
                else
                {
                    TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 3, Language.Instance.GetText("CANNOT_START_SERVER_WITHOUT_OTHER_PLAYER"));
                }
            }
            else
            {
                TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 3, Language.Instance.GetText("ONLY_SERVER_CAN_START_GAME"));
            }
        }
    }

    /// <summary>
    /// The string argument is ignored and the match is treated as found with 1.
    /// </summary>
    private void StartGameOnEditor(string s)
    {
        OnMatchmakerFoundMatch(1);
    }
    /// <summary>
    /// The GC host needs at least one connection. It sends "GamePlay,level" to peers as
    /// LoadLevelAllPlayersGC and then loads the same level locally. Non-hosts get no message here.
    /// </summary>
    void OnButtonPlayLevelSelectClickedGC(object sender, System.EventArgs eventArgs)
    {
        int selectedLevelIndex = 0;
        if (levelSelectScrollListGC.SelectedItem)
        {
            selectedLevelIndex = levelSelectScrollListGC.SelectedItem.Index;
        }
        else
        {
            DebugMuffin.LogError("there is nothing selected in the levels scroll list");
        }
        if (GConst.DemoModeLevels && selectedLevelIndex >= 4
            && RemotePrefs.GetLevelStatus("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(selectedLevelIndex)].sceneName) != 1)
        {
            ShowBuyMoreLevelsMessage(true);
        }
        else
        {
            PrefsWriter.SetValue<int>("LevelToLoad", selectedLevelIndex + 2);

            if (Network.isServer)
            {
                if (Network.connections.Length > 0)
                {
                    DebugConsole.LogRenrania(PrefsWriter.PlayMode.ToString());

                    string dataStr = StringUtils.GetCommaSeparatedParams(
                                                        "GamePlay", PrefsWriter.GetValue<int>("LevelToLoad", 2));
                    TestGCWithRPC.Instance.SendMessageToAllPeersWithString(
                        "GamePlayController",
                        "LoadLevelAllPlayersGC",
                        dataStr,
                        true);

                    //load level locally aswell
                    LoadLevelAllPlayersRPC("GamePlay", PrefsWriter.GetValue<int>("LevelToLoad", 2));
                }
                else
                {
                    textMeshNetworkRelatedMessages.gameObject.SetActive(true);
                    TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 2, Language.Instance.GetText("CANNOT_START_SERVER_WITHOUT_OTHER_PLAYER"));
                }

                
            }
        }
    }

    /// <summary>
    /// The STEAM host sends the same "GamePlay,level" message through SteamController and then
    /// loads locally, but only while a remote user is connected.
    /// </summary>
    void OnButtonPlayLevelSelectClickedSTEAM(object sender, System.EventArgs eventArgs)
    {
        int selectedLevelIndex = 0;
        if (levelSelectScrollListSTEAM.SelectedItem)
        {
            selectedLevelIndex = levelSelectScrollListSTEAM.SelectedItem.Index;
        }
        else
        {
            DebugMuffin.LogError("there is nothing selected in the levels scroll list");
        }
        if (GConst.DemoModeLevels && selectedLevelIndex >= 4
            && RemotePrefs.GetLevelStatus("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(selectedLevelIndex)].sceneName) != 1)
        {
            ShowBuyMoreLevelsMessage(true);
        }
        else
        {
            PrefsWriter.SetValue<int>("LevelToLoad", selectedLevelIndex + 2);

            if (SteamController.Instance.IsServer)
            {
                if (SteamController.Instance.RemoteUserConnected)
                {
                    string dataStr = StringUtils.GetCommaSeparatedParams(
                                                        "GamePlay", PrefsWriter.GetValue<int>("LevelToLoad", 2));
                    SteamController.Instance.SendStringMessage("LoadLevelAllPlayersGC", dataStr);
                    LoadLevelAllPlayersRPC("GamePlay", PrefsWriter.GetValue<int>("LevelToLoad", 2));
                }
                else
                {
                    textMeshNetworkRelatedMessages.gameObject.SetActive(true);
                    TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 2, Language.Instance.GetText("CANNOT_START_SERVER_WITHOUT_OTHER_PLAYER"));
                }
            }
        }
    }

    /// <summary>
    /// Unlocks the Bridge level, sets level 2 and connection 0, and loads gameplay straight away,
    /// skipping the menus.
    /// </summary>
    private void SkipToPlaying()
    {
        PrefsWriter.SetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Bridge].sceneName, true);
        PrefsWriter.SetValue<int>("LevelToLoad", 2);
        PrefsWriter.SetValue<int>("ConnectionIndex", 0);
        ShowLoadingScreen(0);
        ApplicationTools.LoadLevelGamePlay();
    }

    /// <summary>
    /// Demo builds block index 4 and above with no remote check.
    /// </summary>
    void OnButtonPlayLevelSelectClicked(object sender, System.EventArgs eventArgs)
    {
        int selectedLevelIndex = 0;
        if (levelSelectScrollList.SelectedItem)
        {
            selectedLevelIndex = levelSelectScrollList.SelectedItem.Index;
        }
        else
        {
            DebugMuffin.LogError("there is nothing selected in the levels scroll list");
        }
        if (GConst.DemoModeLevels && selectedLevelIndex >= 4)
        {
            ShowBuyMoreLevelsMessage(true);
        }
        else
        {
            // LevelToLoad and ConnectionIndex are written before the unlock check, so they change
            // even when the level stays locked.
            PrefsWriter.SetValue<int>("LevelToLoad", selectedLevelIndex + 2);
            PrefsWriter.SetValue<int>("ConnectionIndex", 0);

            // The level loads only if its per-mode LevelUnlocked flag is set. Otherwise a short
            // unlock hint is shown.
            if( PrefsWriter.GetValueCSPM("LevelUnlocked"+GConst.levelInfo[(GConst.Level)(selectedLevelIndex+2)].sceneName, false) )
            {
                ShowLoadingScreen(selectedLevelIndex);
                ApplicationTools.LoadLevelGamePlay();
            }
            else
            {
                TextMeshExtensions.DisplayTextMessage(textMeshNetworkRelatedMessages, this, 1, "Unlock with " + GConst.levelInfo[(GConst.Level)(selectedLevelIndex+2)].levelUnlockAtMuffin + " at level " + selectedLevelIndex);
            }
        }
    }

    /// <summary>
    /// Seconds the loading animation plays before the checkmark is shown.
    /// </summary>
    private float checkmarkHideDelay = 1.9f;
    /// <summary>
    /// Sets showingMatchMakingLoadingAnimation and plays the loading animation for
    /// checkmarkHideDelay seconds. The checkmark then takes the given value only if the find-match
    /// button is still active; otherwise both objects keep their state.
    /// </summary>
    IEnumerator ShowCheckmarkDelayed(bool value)
    {
        showingMatchMakingLoadingAnimation = true;
        checkmarkAcceptMultiplayerMatches.SetActive(false);
        checkmarkLoadingAnimation.SetActive(true);
        yield return new WaitForSeconds(checkmarkHideDelay);
        showingMatchMakingLoadingAnimation = false;
        if (buttonGCFindMatch.gameObject.activeInHierarchy)
        {
            checkmarkLoadingAnimation.SetActive(false);
            checkmarkAcceptMultiplayerMatches.SetActive(value);
        }
    }
}
