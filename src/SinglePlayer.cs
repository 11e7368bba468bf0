using UnityEngine;
using System.Collections;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

public class SinglePlayer : BaseGameMode
{
    /// <summary>
    /// Cached by InitializeGamePlayController from the level setup and hidden once tutorial mode is
    /// switched off. It stays null on levels without a rope, which is why the TutorialMode setter
    /// tests it first.
    /// </summary>
    private GameObject ropeOverPit;

    #region fields
    /// <summary>
    /// XP earned in the current run: 30 per muffin plus each killed enemy's XPPoints. It is pushed
    /// into the pause menu when the perk menu opens and is the base of the end-of-game XP award in
    /// OnLavaBossKilled.
    /// </summary>
    private int xpGathered;
    /// <summary>
    /// Muffins picked up in the current run. Exact values of it trigger level unlocks, tutorial
    /// steps and the Dracula appearance, and it sets the difficulty used to pick the next muffin
    /// spawn point.
    /// </summary>
    private int muffinsGathered;
    /// <summary>
    /// Shown instead of the muffin count by UpdateInGameMuffinCount when the beanstalk level is
    /// loaded.
    /// </summary>
    private float heightReached;
    /// <summary>
    /// Enemy kills counted only while tutorial mode is on and the player is alive. A death, a
    /// muffin pickup or InitTutorialMode sets it back to zero, so only four kills in a row without
    /// a pickup trigger the kill message.
    /// </summary>
    private int tutorialEnemyKills;
    /// <summary>
    /// Deaths during tutorial mode. The second death triggers the level-up hint, and the
    /// muffin-streak hint is gated on this count.
    /// </summary>
    private int tutorialPlayedDeadCount;
    /// <summary>
    /// Makes the restart button show the unspent-points hint on the first press and restart on the
    /// next press.
    /// </summary>
    private bool tutorialUnspentPointsShown;
    /// <summary>
    /// Set when a next-level unlock is written in CheckIfUnlockOccured, and exposed through
    /// AnimateLevelSelectButton.
    /// </summary>
    private bool animateLevelSelectButton = false;
    private int draculaAppearCount;
    /// <summary>
    /// Holds the exact enumerator of a perk-driven slowdown. StopCoroutine(IEnumerator) only stops
    /// that same instance, so OnPlayerDied needs this reference to cut the slowdown short.
    /// </summary>
    private IEnumerator perkSlowDownCR;
    #endregion

    #region syncvar methods

    /// <summary>
    /// Plain accessor for the run XP. OnLavaBossKilled reads the run XP through this property.
    /// </summary>
    public override int XpGathered 
    {
        get
        {
            return this.xpGathered;
        }

        set
        {
            this.xpGathered = value;
        }
    }

    /// <summary>
    /// Stops the player's running timer before starting a new one, so repeated calls restart a
    /// one-second window instead of stacking timers. Stopping by string name only affects
    /// coroutines that were also started by that name, which is why both calls use the string form.
    /// </summary>
    public override void OnGodModeTimer(PlayerController player)
    {
        player.StopCoroutine("GodModeTimer");
        player.StartCoroutine("GodModeTimer",1.0f);
    }
    
    /// <summary>
    /// enemyType selects the pool and poolIndex the pooled enemy in it. The flag is set directly on
    /// that enemy, with no message sent anywhere.
    /// </summary>
    public override void OnEnemyInRageMode(int enemyType, int poolIndex)
    {
        inst.enemyPools[enemyType][poolIndex].IsInRageMode = true;
    }
    
    public override int MuffinsGathered 
    {
        get
        {
            return this.muffinsGathered;
        }
        
        set
        {
           this.muffinsGathered = value;
        }
    }

    /// <summary>
    /// In this mode the getter reports 0 and any assigned value is discarded. The heightReached
    /// field is read separately by UpdateInGameMuffinCount.
    /// </summary>
    public override float HeightReached
    {
        get
        {
            return 0.0f;
        }

        set
        {
            return;
        }
    }

    /// <summary>
    /// Formation changes follow the plain run muffin count in single player.
    /// </summary>
    public override int MuffinsGatheredToChangeFormation
    {
        get
        {
            return muffinsGathered;
        }
    }
    
    #endregion

    #region base methods override

    /// <summary>
    /// Every tutorial branch in this class goes through this property. It is true only when the
    /// forest level is loaded and the first-play pref is still set.
    /// </summary>
    public bool TutorialMode
    {
        get
        {
            return (gc.LEVEL_ACTUALLY_LOADED == (int)GConst.Level.FOREST
                && prefsKeeper.FirstTimePlay);
        }

        set
        {
            // Writes the flag under the "noob at device" key. OnEnemyFallThroughHole reads that
            // key directly and treats a missing key as true.
            this.prefsKeeper.SetValueCS("noob at device", value);

            if (!value)

            {
                // Switching tutorial mode off also reports the device model and OS and hides the
                // tutorial rope, if the level has one.
                ConditionalCompile.GADeviceModelAndOS();

                if (ropeOverPit)

                {
                    ropeOverPit.SetActive(false);
                }
            }
        }
    }

    public bool AnimateLevelSelectButton
    {
        get
        {
            return animateLevelSelectButton;
        }
        set
        {
            animateLevelSelectButton = value;
        }
    }
    
    /// <summary>
    /// Incremented by OnPlayerDied. CheckAndShowTutorialMessage reads it to gate two of its
    /// messages.
    /// </summary>
    public int TutorialPlayerDeadCount
    {
        get { return tutorialPlayedDeadCount; }
        set { tutorialPlayedDeadCount = value; }
    }
    
    /// <summary>
    /// Write-only. The muffin pickup uses it to zero the tutorial kill streak.
    /// </summary>
    public int TutorialEnemyKilled
    {
        set { tutorialEnemyKills = value; }
    }
    
    /// <summary>
    /// Handler for the button on the tutorial level-unlock pop-up. Progress, perks and camera zoom
    /// are written to prefs before the gameplay scene is reloaded, because the reload tears down
    /// this scene's objects. LevelToLoad is set to the forest enum value plus one, and perks are
    /// stored so that tutorial progress carries over into the new visit.
    /// </summary>
    public void OnVisitLevelForestClicked(object sender, EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
        gc.pauseMenuController.SaveCurrentXpandHighscore();
        PrefsWriter.SetValue("LevelToLoad", (int)GConst.Level.FOREST + 1);

        //Write perks for possible tutorial mode persistance between visits to forest and gate
        gc.pauseMenuController.WritePerksToPrefs();

		// The zoom is saved per loaded level and only when a camera exists. The same block appears
		// on every path that leaves the scene.
		if(gc.currCamera)
		{
			prefsKeeper.SetValueCSPM("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED,
				gc.currCamera.ZoomInPercent);
		}
		
		ApplicationTools.LoadLevelGamePlay();
    }
    
    /// <summary>
    /// A muffin that falls into the pit is treated as picked up by the local player. It is still
    /// counted and respawned, or only respawned if the player is dead.
    /// </summary>
    public override void OnMuffinFallThroughHole(MuffinScript muffinScript)
    {
        DebugMuffin.LogError("a muffin felt into the pit");
        OnPlayerTouchedMuffin(gc.playerController, muffinScript);
    }
    
    /// <summary>
    /// Started by name from StartSpawningEnemies. It waits one second of scaled time before
    /// queueing the welcome tutorial message.
    /// </summary>
    IEnumerator ShowDelayedInGameTutorialMessage(int messageNr)
    {
        yield return new WaitForSeconds(1.0f);
        CheckAndShowTutorialMessage((int)GConst.TUT_MSG.WELCOME_MUFFINS_GONE);
    }
   
    /// <summary>
    /// playerID is ignored because there is a single local player.
    /// </summary>
    public override void OnPlayerChangeWeapon(int newCharacterType, int playerID)
    {
        gc.playerController.ChangeWeaponLocal((PlayerType.CharacterType)newCharacterType);
    }
    
    public override void OnPlayerStun(int playerID)
    {
        gc.playerController.Stun();
    }
    
    public override void OnFinishedUpdatingXPBar(PauseMenuController pauseMenuController, int displayPlayerLevel)
    {
    }
    
    /// <summary>
    /// The pumpkin reverses locally with the given value, with no sync step.
    /// </summary>
    public override void OnPumpkinHitCollider(Pumpkin pumpkin, float p)
    {
        pumpkin.ChangeDirectionLocal(p);
    }

    /// <summary>
    /// Freezes gameplay only when the pause menu isn't already up. In that case it exits the
    /// effect, resets the spawner, moves the camera into pause, feeds the run XP to the pause menu,
    /// hides the HUD, reinitializes music and deactivates the player and every enemy. The perk menu
    /// is then shown, and the score panels are hidden, in either case. OnPlayerDied and
    /// ReadyToStartLevel both call this.
    /// </summary>
    public override void ShowPerkSelectionMenu()
    {
        if(!gc.InPauseMenu)
        {
            gc.playerController.ForceExitJapaneseEffect(false);
            Instantiator.Instance.ResetEnemySpawner = true;
            gc.currCamera.EnterPauseMenu(true);
            gc.pauseMenuController.pauseCamera.enabled = true;
            gc.pauseMenuController.XpSet(xpGathered);
            gc.ShowGamePlayGUI(false);
            
            InitializeMusicManager();
            gc.playerController.Deactivate();
            DeactivateEnemies();
        }
        gc.pauseMenuController.ShowPerkSelectionMenu();
        
        gc.pauseMenuController.currentScore.transform.parent.gameObject.SetActive(false);
        gc.pauseMenuController.scorePlayerRed.transform.parent.gameObject.SetActive(false);
        // Moves the level text to the single-player position, because the score panels beside it
        // are hidden.
        gc.pauseMenuController.playerLevelText.transform.localPosition = gc.pauseMenuController.PlayerLevelTextPositionInSinglePlayer;
    }

    /// <summary>
    /// Runs the end-of-run sequence, and its order matters. The slowdown is undone first so the
    /// perk menu doesn't open with slowed enemies or lowered music pitch. Totals are then recorded
    /// and achievements checked, and the perk menu opens before the high-score pop-up is queued.
    /// </summary>
    public override void OnPlayerDied(PlayerController aPC)
    {
        // A coroutine started by name on the other object must be stopped through that same
        // object.
        gc.StopCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");

        // Performs by hand the restore steps ChangeGameSpeedCR would run after its wait, because
        // that coroutine is stopped here before it reaches them. The pitch is restored over 0.1 s
        // instead of 0.5 s.
        if(inSlowDownByPerk)
        {
            StopCoroutine(perkSlowDownCR);
            gc.SetGlobalEnemyAnimationSpeed(1.0f, inSlowDownByPerk);
            
            gc.musicManager.FadePitch(1.0f, 0.1f);

            gc.playerController.SetPlayerSpeedTrailEnabled(false);
            
            inSlowDownByPerk = false;
        }

        // On the Christmas level a carried gift sack is dropped visually and the chimney is
        // closed.
        if (gc.ChristmasLevelLoaded)
        {
            aPC.ShowSantaSack(false);
            ChangeChimneyState(false);
        }

        // MuffinCountSet returns whether this run's count reached a new level. That result decides
        // below whether the high-score pop-up is queued. The no-kill muffin streak is also reset
        // here.
        DifficultyManager.LastRunMuffinsCollected = muffinsGathered;
        
        //set enemy reached level->unlock
        bool enemyReachedNewLevel = gc.pauseMenuController.MuffinCountSet(muffinsGathered);

        MuffinsGatheredWithoutEnemyKill = 0;

        AchievementManager.EnemyLoadingTipsUpdate();
        AchievementManager.PlayerDeadLoadingTipsUpdate(aPC.CurrentPlayerType);
        AchievementManager.PlayerKillLoadingTipsUpdate(aPC.CurrentPlayerType);
        AchievementsCheck();
        // Started by name. SendAchievements waits one frame before sending, so the data recorded
        // above is in place first.
        StartCoroutine("SendAchievements");

        // Debug statistics only. Run XP is added to a per-level float pref whose key uses the
        // loaded level minus one.
        if (DebugMuffin.StatsDebugEnabled())
        {
            string s = "simpleXp" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1);
            float xp = PrefsWriter.GetValue<float>(s, 0.0f);
            PrefsWriter.SetValue<float>(s, xp + xpGathered);
        }

        ShowPerkSelectionMenu();
        
        if (enemyReachedNewLevel)
        {
            // The star count comes from the stored level high score. The pop-up text combines the
            // localized level name with the "SCENE" word in language-specific order, followed by a
            // colon.
            int currentLevel = gc.LEVEL_ACTUALLY_LOADED;
            int starsToShow = DifficultyManager.StarsToShowBasedOnLevelHighscore(
                currentLevel,
                prefsKeeper.LevelHighScore);

            gc.popUpSystem.AddHighScoreMessage(
                starsToShow,
                prefsKeeper.LevelHighScore,
                Language.LevelNumberLanguageOrder(Language.Instance.GetText(GConst.levelInfo[(GConst.Level)currentLevel].levelNameKey), 
                " ", Language.Instance.GetText ("SCENE")) + ":",
                prefsKeeper.LevelHighScore.ToString(),
                OnPopUpHideOnClickClicked, 
                GamePlayController.Instance.popUpSystem.popupHighScore, gc.popUpSystem.soundAchivement);
        
            gc.popUpSystem.ShowAllMessages();
        }

        //Tutorial
        if (TutorialMode)
        {
            // Each tutorial death also clears the kill streak. The level-up hint is requested on
            // exactly the second death, and its pref key keeps it to one showing.
            TutorialPlayerDeadCount++;
            tutorialEnemyKills = 0;

            if (tutorialPlayedDeadCount == 2)
            {
                CheckAndShowTutorialMessage((int)GConst.TUT_MSG.LET_CHARACTER_LVL_UP);
            }

            //exit tutorial mode when second level has been reached first time ( = third level is unlocked)
            if (prefsKeeper.GetLevelUnlock("LevelUnlocked" + GConst.levelInfo[(GConst.Level)gc.LEVEL_ACTUALLY_LOADED + 1].sceneName))
            {
                // Tutorial ends once the level after the loaded one is already unlocked. For
                // example, dying on the forest level after its successor was unlocked switches the
                // mode off and hides the rope.
                TutorialMode = false;
            }
        }

        // A Dracula animation in progress is told about the death so it can react.
        if (gc.HalloweenLevelLoaded && gc.Dracula)
        {
            gc.Dracula.PlayerDiedWhileAnimating();
        }
    }

    IEnumerator SendAchievements()
    {
        //wait a frame so player data is processed
        yield return null;
        AchievementManager.SendCachedAchivements();
    }

    /// <summary>
    /// Removing the enemy from activeEnemies keeps it out of the loops in DeactivateEnemies and
    /// ChangeGameSpeedCR. OnEnemyFallThroughHole relies on this before it respawns the enemy.
    /// </summary>
    public override void OnEnemyDeactivated(EnemyModel enemyModel)
    {
        enemyModel.SimpleDeactivate();
        inst.activeEnemies.Remove(enemyModel);
    }

    public override void OnEnemyReceivedFatalDamage(EnemyModel enemyModel, WeaponTable.AttackInfo sendData)
    {
        enemyModel.Die(sendData);
    }
    
    public override void OnEnemyHitCollider(EnemyModel enemyModel, int newDir)
    {
        enemyModel.ChangeDirectionLocal(newDir);
    }

    /// <summary>
    /// Gets a spawn index and direction from the spawner, then overrides them for the holiday
    /// levels. On Halloween, and on Christmas only for spawn point 1, the direction is a coin flip,
    /// because Random.Range(-1, 1) &gt; 0 holds about half the time. On Halloween the spawn
    /// position also follows the player's side: x below 0 picks index 0 and otherwise index 1.
    /// OnEnemyFallThroughHole calls this through the handler to respawn angry enemies.
    /// </summary>
    public override void OnInstantiatorSpawnedEnemy(int enemyType, int enemyPoolIndex, int spawnPointIndex, bool angryEnemy)
    {
        int dir = 0;
        int rndSpawnPosIndex = Instantiator.Instance.
            GetSpawnPointIndexAndMovementDirection(spawnPointIndex, out dir);
        
        
        if (GamePlayController.Instance.HalloweenLevelLoaded
            || (GamePlayController.Instance.ChristmasLevelLoaded &&
            spawnPointIndex == 1))
        {
            if (UnityEngine.Random.Range(-1.0f, 1.0f) > 0.0f)
            {
                dir = 1; //enemies come from left going right
            }
            else
            {
                dir = -1; //enemies come from right going left
            }
        }

        if (GamePlayController.Instance.HalloweenLevelLoaded)
        {
            if (GamePlayController.Instance.playerController.XForm.position.x < 0.0f)
            {
                rndSpawnPosIndex = 0; //spawn enemies bottom left
            }
            else
            {
                rndSpawnPosIndex = 1; //spawn enemies bottom right
            }
        }
        
        Instantiator.Instance.SpawnEnemySimple(enemyType, enemyPoolIndex, rndSpawnPosIndex, 
			                                       dir, angryEnemy);
    }

    public void ShowDracula()
    {
    }

    /// <summary>
    /// Single player needs neither the sync component nor its network view. Unity's Destroy is
    /// deferred to the end of the frame, so networkPlayerSync can still be read on the next line.
    /// </summary>
    public override void OnNetworkSyncScriptAwake(MonoBehaviour networkPlayerSync)
    {
        //destroy network component in single player
        Destroy(networkPlayerSync);
        Destroy(networkPlayerSync.networkView);
    }
    
    /// <summary>
    /// The mine is identified by its pool index on the owning player.
    /// </summary>
    public override void OnMineExploded(PlayerController ownerID, int PoolIndex)
    {
        ownerID.DetonateMine(PoolIndex);
    }
    
    /// <summary>
    /// The boss laugh and the enemy's hit animation are cosmetic, and the damage is handled by
    /// TouchedByEnemy. The animation time is set to 0 so the clip replays from its start even when
    /// it is already playing.
    /// </summary>
    public override void OnPlayerHitByEnemy(EnemyModel aEnemy, PlayerController aPC)
    {
        if (gc.Diablo)
        {
            gc.Diablo.StartLaughing();
        }

        if (aEnemy.Anim != null)
        {
            aEnemy.Anim["HitPlayer"].time = 0.0f;
            aEnemy.Anim.Play("HitPlayer");
        }

        aPC.TouchedByEnemy(aEnemy);
    }

    /// <summary>
    /// The beanstalk level shows height with one decimal instead of a muffin count, so 12.34 shows
    /// as "12.3". The second SetText argument is true in both branches.
    /// </summary>
    public override void UpdateInGameMuffinCount()
    {
        if (!gc.BeanStalkLevelLoaded)
        {
            gc.inGameMuffinCount.SetText(muffinsGathered.ToString(), true);
		}
		else
		{
            gc.inGameMuffinCount.SetText(heightReached.ToString("0.0"), true);
		}
    }

    /// <summary>
    /// Handles a muffin pickup in this order: despawn and respawn the muffin, then return early if
    /// the player is dead, otherwise switch character and add the rewards, then run the unlock
    /// checks and tutorial steps. Because the respawn comes before the alive check, a muffin picked
    /// up by a dead player, or fallen into the pit while the player is dead, still comes back. It
    /// gives no XP or count in that case.
    /// </summary>
    public override void OnPlayerTouchedMuffin(PlayerController aPC, MuffinScript aMuffin)
    {
        //Notifiy the Diablo fight about the pick up (we didn't pick up the wrong thing :)
        if (gc.Diablo)
        {
            gc.Diablo.OneMuffinWasPicked();
        }
        
        //cache muffinPos
        Vector3 textPos = aMuffin.transform.position;

        // The score text shows 30, which matches the XP added further down. The muffin's position
        // is read before the respawn below takes an object from the same pool.
        Instantiator.Instance.SpawnScoreText(aMuffin.transform.position, 30);
        Instantiator.Instance.DeactivateMuffin(aMuffin.PoolIndex);
        // The next position comes from GetValidMuffinSpawnPosition, which advances
        // CurrentMuffinSpawnPoint. SantaIsComing later reads the name of that advanced point.
        Vector3 newMuffinSpawnPosition = GetValidMuffinSpawnPosition();
        
        aMuffin.gameObject.SetActive(false);

        if (gc.ChristmasLevelLoaded)
        {
            // The Santa coroutine is stopped before it is restarted, so only one delivery sequence
            // runs. A stopped sequence that hadn't spawned its muffin yet is replaced by this one.
            StopCoroutine("SantaIsComing");
            StartCoroutine("SantaIsComing", newMuffinSpawnPosition);
            ChangeChimneyState(false);
        }
        else
        {
            Instantiator.Instance.
                SpawnMuffin(0, 
                            inst.muffinPools[0].GetNextObject().PoolIndex, 
                            newMuffinSpawnPosition.x, 
                            newMuffinSpawnPosition.y, 
                            newMuffinSpawnPosition.z);
        }
        
        // Dead players get the respawn but no character switch, XP, count or unlocks.
        if (!aPC.Alive)
        {
            return;
        }
        
        AudioUtils.PlaySoundClip(aPC.AudioSource, aPC.transformSound);

        // Called before CheckIfUnlockOccured. A character unlocked on this pickup is therefore
        // handed out on the next pickup, when GetNewRandomCharacterType returns the pending
        // UnlockedCharacterIndex.
        PlayerType.CharacterType nextType = GetNewRandomCharacterType(aPC);

        if (gc.ChristmasLevelLoaded)
        {
            aPC.ShowSantaSack(false);
        }

        // A player in Bull form doesn't switch now. The chosen type is stored on the Bull as
        // PreviousPlayerCharacterType and announced as floating text two units above the muffin.
        if (aPC.CurrentPlayerType.PlayerCharacterType == PlayerType.CharacterType.Bull)
        {
            ((Bull)aPC.CurrentPlayerType).PreviousPlayerCharacterType = nextType;
            Instantiator.Instance.SpawnFloatingText(textPos + Vector3.up * 2.0f, 
                                                    Language.Instance.GetText("CHARACTER_NAME_" + (int)nextType));
        }
        else
        {
            aPC.ChangeWeaponLocal(nextType);
        }

        // The appear voice clip is played only if the chosen character has one.
        if (aPC.characters[(int)nextType].soundAppear)
        {
            VoiceManager.PlayLadyTaunt(aPC.AudioSource, aPC.characters[(int)nextType].soundAppear);
        }
        
        // Each living pickup adds 30 XP and one muffin, so three pickups without kills give 90 XP.
        // Both streak counters also grow.
        xpGathered += 30;
        muffinsGathered++;

        MuffinsGatheredWithoutEnemyDead++;
        MuffinsGatheredWithoutEnemyKill++;
        
        gc.inGameMuffinIcon.PunchScale(Vector3.one * 0.06f, 1.0f, 0.0f, true);

        UpdateInGameMuffinCount();
        
        CheckIfUnlockOccured();
        
        //Tutorial
        if (TutorialMode)
        {
            
            // In tutorial mode a pickup also clears the kill streak.
            TutorialEnemyKilled = 0;

            // On exactly the second muffin, and only while the level indexed one below the loaded
            // level is still locked, the streak message is requested and the tutorial GUI shows
            // its muffin text. The message itself shows only when the death count is 1, 5, 9 and
            // so on.
            if (muffinsGathered == 2)
            {
                if (!prefsKeeper.GetLevelUnlock("LevelUnlocked" 
                + GConst.levelInfo[(GConst.Level)(gc.LEVEL_ACTUALLY_LOADED - 1)].sceneName))
                {
                    CheckAndShowTutorialMessage((int)GConst.TUT_MSG.ANGRY_WALK_MUFFINS);
                    if(gc.TutorialGUIManager)
                    {
                        gc.TutorialGUIManager.ShowMuffinsText();
                    }
                }
            }

            // The tutorial GUI is removed on exactly the third muffin of the run.
            if (muffinsGathered == 3)
            {
                if (gc.TutorialGUIManager)
                {
                    gc.TutorialGUIManager.DeactivateAndDestroy();
                }
            }
        }

        // On Halloween Dracula appears on every fifth muffin: 5, 10, 15 and so on.
        if (gc.HalloweenLevelLoaded && gc.Dracula 
            && muffinsGathered % 5 == 0)
        {
            gc.Dracula.ShowDracula();
        }
    }
    
    /// <summary>
    /// Plays the Santa delivery animation for the current spawn point and spawns the muffin after
    /// two seconds. The animation object is hidden eight seconds after the spawn. The number after
    /// the first underscore in the spawn point's name selects the clip, so a point named "Spawn_3"
    /// plays "spawn3". A name without an underscore or without an integer there throws. Without the
    /// Santa animation object the muffin spawns at once.
    /// </summary>
    private IEnumerator SantaIsComing(Vector3 spawnPosition)
    {
        if (gc.SantaIsComingAnime)
        {
            gc.SantaIsComingAnime.gameObject.SetActive(true);
            
            string name = inst.CurrentMuffinSpawnPoint.name.Split(new char[]{'_'})[1];
            int spawnpoint = int.Parse(name);
            
            gc.SantaIsComingAnime["spawn" + spawnpoint].time = 0.0f;
            gc.SantaIsComingAnime.Play("spawn" + spawnpoint);
            if (gc.SoundSantaIsComing)
            {
                // The arrival sound is played through the door animation's audio source.
                AudioUtils.PlaySoundClip(gc.DoorAnimation.audio, gc.SoundSantaIsComing);
            }
            yield return new WaitForSeconds(2.0f);

            Instantiator.Instance.
                SpawnMuffin(0, 
                            inst.muffinPools[0].GetNextObject().PoolIndex, 
                            spawnPosition.x, 
                            spawnPosition.y, 
                            spawnPosition.z);
            
            yield return new WaitForSeconds(8.0f);

            gc.SantaIsComingAnime.gameObject.SetActive(false);
        }
        else
        {
            Instantiator.Instance.
                SpawnMuffin(0, 
                            inst.muffinPools[0].GetNextObject().PoolIndex, 
                            spawnPosition.x, 
                            spawnPosition.y, 
                            spawnPosition.z);
        }
    }

    IEnumerator MuffinPickupTest(PlayerController aPC, MuffinScript aMuffin)
    {
        yield return null;
    }
    
    void AnalyticsLog()
    {
        int level = GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1;
        float actualTime = PrefsWriter.GetValue<float>("time" + level, 0.0f) + Time.timeSinceLevelLoad/60.0f;
        float actualxp = PrefsWriter.GetValue<float>("simpleXp" + level.ToString(), 0.0f);
        if (actualTime > 29.0f && actualTime < 30.0f && PrefsWriter.GetValue<float>("time30" + level, -1.0f) == -1.0f)
        {
            PrefsWriter.SetValue<float>("time30" + level, (xpGathered + actualxp) / actualTime);
            Analytics.logEvent("STATS", "LEVEL" + level, "XPRATIO", "30", Mathf.RoundToInt((xpGathered + actualxp) / actualTime));    
        }
        if (actualTime > 59.0f && actualTime < 60.0f && PrefsWriter.GetValue<float>("time60" + level, -1.0f) == -1.0f)
        {
            PrefsWriter.SetValue<float>("time60" + level, (xpGathered + actualxp) / actualTime);
            Analytics.logEvent("STATS", "LEVEL" + level, "XPRATIO", "60", Mathf.RoundToInt((xpGathered + actualxp) / actualTime));    
        }
        if (actualTime > 119.0f && actualTime < 120.0f && PrefsWriter.GetValue<float>("time120" + level, -1.0f) == -1.0f)
        {
            PrefsWriter.SetValue<float>("time120" + level, (xpGathered + actualxp) / actualTime);
            Analytics.logEvent("STATS", "LEVEL" + level, "XPRATIO", "120", Mathf.RoundToInt((xpGathered + actualxp) / actualTime));    
        }
        if (actualTime > 179.0f && actualTime < 180.0f && PrefsWriter.GetValue<float>("time180" + level, -1.0f) == -1.0f)
        {
            PrefsWriter.SetValue<float>("time180" + level, (xpGathered + actualxp) / actualTime);
            Analytics.logEvent("STATS", "LEVEL" + level, "XPRATIO", "180", Mathf.RoundToInt((xpGathered + actualxp) / actualTime));    
        }
        if (muffinsGathered == 10 && PrefsWriter.GetValue<float>("TOTAL_COUNTDEBUG10" + level, -1.0f) == -1.0f)
        {
            PrefsWriter.SetValue<float>("TOTAL_COUNTDEBUG10" + level, actualTime);
            Analytics.logEvent("STATS", "LEVEL" + level, "MUFFIN", "10", Mathf.RoundToInt(actualTime));
        }
        if (muffinsGathered == 15 && PrefsWriter.GetValue<float>("TOTAL_COUNTDEBUG15" + level, -1.0f) == -1.0f)
        {
            PrefsWriter.SetValue<float>("TOTAL_COUNTDEBUG15" + level, actualTime);
            Analytics.logEvent("STATS", "LEVEL" + level, "MUFFIN", "15", Mathf.RoundToInt(actualTime));
        }
        if (muffinsGathered == 20 && PrefsWriter.GetValue<float>("TOTAL_COUNTDEBUG20" + level, -1.0f) == -1.0f)
        {
            PrefsWriter.SetValue<float>("TOTAL_COUNTDEBUG20" + level, actualTime);
            Analytics.logEvent("STATS", "LEVEL" + level, "MUFFIN", "20", Mathf.RoundToInt(actualTime));
        }
    }
    
    /// <summary>
    /// playerId is ignored and the single local player is used.
    /// </summary>
    public override void OnPlayerTurnEdgesRedForImmunity(float injuryImmunityTime, int playerId)
    {
        gc.playerController.TurnEdgesRedForImmunity(injuryImmunityTime);
    }

    /// <summary>
    /// In single player a forced disconnect only hides the status message.
    /// </summary>
    public override void OnButtonForceDisconnectPressed(object sender, EventArgs ea)
    {
        gc.popUpSystem.HideStatusMessage(true);
    }
    /// <summary>
    /// Hides the pop-up, records in prefs that the game was rated, then opens the rating page.
    /// </summary>
    public void OnRateGamePressed(object sender, EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
        PrefsWriter.SetValue("GameWasRatedForVersion_1.0.2", true);
        ConditionalCompile.GoToGameRatingPage();
    }

    public void OnPopupDismissed(object sender, EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
    }

    public void ShowRateTheGamePopup()
    {
    }

    public void ShowFacebookPopUp()
    {
    }
    /// <summary>
    /// Hides the pop-up before opening the external page.
    /// </summary>
    public void OnFacebookGamePressed(object sender, EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
        Application.OpenURL("http://social.example/gamepage");
    }

    public void ShowTwitterPopUp()
    {
    }
    public void OnTwitterGamePressed(object sender, EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
        Application.OpenURL("http://microblog.example/studio");
    }

    /// <summary>
    /// Raises the prestige level on the player and stores it clamped to 0..4, so an in-memory level
    /// of 5 is stored as 4. The prefs are then pushed through iCloudPrefsManager, and the camera
    /// zoom is saved.
    /// </summary>
    void SetNextPrestigeMode()
    {
        //start new game with next PrestigeMode
        gc.playerController.PrestigeModeLevel += 1;
        int mode = Mathf.Clamp(gc.playerController.PrestigeModeLevel, 0, 4);
        prefsKeeper.SetValueCS("PrestigeMode", mode);
        iCloudPrefsManager.SetPlayerPrefs();

		if(gc.currCamera)
		{
			prefsKeeper.SetValueCSPM("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED,
				gc.currCamera.ZoomInPercent);
		}
    }
    
    /// <summary>
    /// Both outcomes end at the prestige selection in the main menu. If the last level in GConst is
    /// still locked, a message including the current prestige title is shown first, and dismissing
    /// it loads the menu.
    /// </summary>
    public void OnEndMessageDismissed(object sender, EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
        
        if (!prefsKeeper.GetLevelUnlock
            ("LevelUnlocked" + GConst.levelInfo[(GConst.Level)(GConst.Level_Count - 1)].sceneName))
        {
            gc.popUpSystem.AddSimpleMessage(
                string.Format(Language.Instance.GetText("STORY_END_UNLOCK_BEANSTALK"), CurrentPrestigeModeTitle()),
                new EventHandler(OnUnlockLastLevelDismissed), gc.popUpSystem.popupSimple, false);
            gc.popUpSystem.ShowAllMessages();
        }
        else
        {
            ApplicationTools.LoadLevelMainMenuAtPrestigeModeSelect();
        }
    }
    
    public void OnUnlockLastLevelDismissed(object sender, EventArgs args)
    {
        gc.popUpSystem.HidePopUpMessage();
        
        ApplicationTools.LoadLevelMainMenuAtPrestigeModeSelect();
    }
    
    /// <summary>
    /// Builds the end-of-game pop-up for reaching the next prestige rank. Each case loads the
    /// thumbnail and logs the page view of the rank after the current one; for example, a current
    /// PRINCE shows the King thumb. Any level without a case falls to the Boy thumb. The texts are
    /// built while PrestigeModeLevel still holds the current level, and SetNextPrestigeMode raises
    /// it afterwards. Dismissing the pop-up leads to OnEndMessageDismissed.
    /// </summary>
    void ShowEndGamePopup()
    {
        AudioClip soundTrophy = ResourceLoader.LoadAudioClip("SFX/EndGame");
        Texture prestigeModeTexture;
        switch(gc.playerController.PrestigeModeLevel)
        {
        case (int)GConst.PRESTIGE_MODE_TYPES.BOY:
             Analytics.logPageView("PRESTIGE", "PRINCE");
            prestigeModeTexture = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_Prince");
            break;
        case (int)GConst.PRESTIGE_MODE_TYPES.PRINCE:
            Analytics.logPageView("PRESTIGE", "KING");
            prestigeModeTexture = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_King");
            break;
        case (int)GConst.PRESTIGE_MODE_TYPES.KING:
            Analytics.logPageView("PRESTIGE", "DARK LORD");
            prestigeModeTexture = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_DarkLord");
            break;
        case (int)GConst.PRESTIGE_MODE_TYPES.DARK_LORD:
            Analytics.logPageView("PRESTIGE", "EMPEROR");
            prestigeModeTexture = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_Emperor");
            break;
        default:
            Analytics.logPageView("PRESTIGE", "BOY");
            prestigeModeTexture = ResourceLoader.LoadTexture("CharacterThumbs/Thumb_Prestige_Boy");
            break;
        }
        gc.popUpSystem.HidePopUpMessage();
        
        string prestigeModeTextNextPrestige = string.Empty;
        string rankTitleUnlocked = string.Empty;
        // At the EMPEROR rank there is no next title, so the final-rank text is used and the
        // unlocked-rank line stays empty.
        if (gc.playerController.PrestigeModeLevel == (int)GConst.PRESTIGE_MODE_TYPES.EMPEROR)
        {
            prestigeModeTextNextPrestige = Language.Instance.GetText("STORY_END_FINAL_RANK");
            rankTitleUnlocked = string.Empty;
        }
        else
        {
            prestigeModeTextNextPrestige = string.Format(Language.Instance.GetText("STORY_END_NEXT_RANK"), 
                NextPrestigeModeTitle());
				rankTitleUnlocked = NextPrestigeModeTitle() + " " + Language.Instance.GetText("MODE") + " " + Language.Instance.GetText("UNLOCKED");
		}
		
		SetNextPrestigeMode();

        gc.popUpSystem.AddCharacterUnlockWithDescriptionMessage(prestigeModeTexture,
            -1,
            null, 
            Language.Instance.GetText("STORY_END_TEXT") + "\n\n" + prestigeModeTextNextPrestige,
            rankTitleUnlocked, 
            new EventHandler(OnEndMessageDismissed), 
            gc.popUpSystem.popupWithThumbAndDescription, soundTrophy, true);
    
        gc.popUpSystem.ShowAllMessages();

        gc.popUpSystem.ShowAllMessages();
    }

    /// <summary>
    /// Awards end-of-game XP and shows the prestige pop-up. This happens only when PlayerMode is at
    /// least the stored PrestigeMode, which defaults to 0 when missing.
    /// </summary>
    public override void OnLavaBossKilled()
    {
        //if this prestige mode was never reached before (enemyReachedNewPrestigeLevel), we update current level
        if (prefsKeeper.PlayerMode >= prefsKeeper.GetValueCS("PrestigeMode", 0))
        {
            // The same MuffinCountSet call as on death also records this run's muffins here.
            bool enemyReachedNewPrestigeLevel = gc.pauseMenuController.MuffinCountSet(muffinsGathered);
            int currentLevel = prefsKeeper.PlayerLevel;

            int baseXp = 0;
            int xp = 0;

            //multiply xp based on difficulty
            if(GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier < 1.0f)
            {
                // A difficulty multiplier below 1 scales both values down, so 1000 XP at 0.8 gives
                // 800. A multiplier of 1 or more leaves baseXp unchanged and scales xp, so 1000 XP
                // at 1.5 gives 1500. CeilToInt rounds fractional results up.
                baseXp = Mathf.CeilToInt(XpGathered * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
                xp = baseXp;
            }
            else
            {
                baseXp = XpGathered;
                xp = Mathf.CeilToInt(baseXp * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
            }
            //multiply xp based on prestige level
            if(GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
            {
                    // The prestige bonus is computed from the raw run XP and not from the
                    // difficulty-scaled value. With 1000 XP and a table entry of 1.5 it adds 500,
                    // and the table is indexed by prestige level minus one.
                    xp += Mathf.CeilToInt(XpGathered * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - XpGathered);
            }
            
            //multiply xp in multiplayer
            if(GamePlayController.Handler is MultiPlayerGC || GamePlayController.Handler is MultiplayerSTEAM)
            {
                // When the active handler is a multiplayer one, 20 percent of the raw run XP is
                // added, so 1000 XP adds 200.
                xp += Mathf.CeilToInt(XpGathered * 1.2f - XpGathered);
            }
            
            int originalScore = prefsKeeper.XP;
            // The award is added on top of the stored XP total before the end pop-up is built.
            gc.pauseMenuController.UpdatePointsAndStuff(currentLevel, xp + originalScore);

            ShowEndGamePopup();
        }
    }

    /// <summary>
    /// With a pop-up open the button only closes it. In tutorial mode, while level-up points are
    /// unspent and no character has been upgraded, the first press shows the unspent-points hint
    /// and sets the flag, and later presses restart.
    /// </summary>
    public override void OnButtonRestartPressed()
    {
        if (gc.popUpSystem.IsShowingMessage)
        {
            gc.popUpSystem.HidePopUpMessage();
        }
        else
        {
            if (TutorialMode)
            {
                if (prefsKeeper.LevelUpPoints > 0 && AllCharactersAtLvl1())
                {
                    if (tutorialUnspentPointsShown)
                    {
                        RestartLevel();
                    }
                    else
                    {
                        CheckAndShowTutorialMessage((int)GConst.TUT_MSG.POINT_TO_CHARACTER_LVL_UP_LOWKEY); //low key  (tutorial #8 - 6th in game)
                        tutorialUnspentPointsShown = true;
                    }
                }
                else
                {
                    RestartLevel();
                }
            }
            else
            {
                RestartLevel();
            }
        }
    }

    /// <summary>
    /// Returns false as soon as any upgrade menu item has a CurrentLevel above 0. An empty list
    /// returns true.
    /// </summary>
    bool AllCharactersAtLvl1()
    {
        foreach (var character in GamePlayController.Instance.pauseMenuController.characterUpgradeMenus.Items)
        {
            if (character.CurrentLevel > 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// No other players need to load in single player, so the wait is a single frame.
    /// </summary>
    protected override IEnumerator WaitToLoadPlayersCoroutine()
    {
        yield return null;
    }
    
    /// <summary>
    /// Perk slots 0 to 5 are read from prefs keys "PERK_0" to "PERK_5". Only a stored 1 activates a
    /// slot, and a missing key reads as 0, which leaves it inactive.
    /// </summary>
    public override void InitializePerks()
    {
        for (int i = 0; i < 6; i++)
        {
            gc.playerController.SetPerkActive(
                i,
                prefsKeeper.GetValueCSPM<int>("PERK_" + i, 0) == 1);
        }
    }
    
    /// <summary>
    /// Resets the one player: stops the death animation, moves it to a random spawn position,
    /// clears its particles and shows it.
    /// </summary>
    protected override IEnumerator InitPlayers()
    {
        gc.playerController.CurrentPlayerType.StopAnimDie();
        gc.playerController.XForm.position = gc.GetRndSpawnPosition();
        gc.playerController.ClearParticles();
        gc.playerController.ShowAndSpawn();
        
        yield return null;
    }
    
    /// <summary>
    /// Walks from the end so the indexing stays valid even if an entry leaves the list during
    /// SimpleDeactivate. The list is cleared afterwards either way.
    /// </summary>
    protected override void DeactivateEnemies()
    {
        for (int i = inst.activeEnemies.Count - 1; i >= 0; i--)
        {
            inst.activeEnemies[i].SimpleDeactivate();
        }
        
        Instantiator.Instance.activeEnemies.Clear();
    }

    /// <summary>
    /// Picks where the next muffin appears. With no current spawn point it starts from the spawn
    /// set nearest the player, using squared distance against a starting bound of 10000, so only
    /// sets within 100 units can be chosen. Later calls chain from the current point, and the
    /// difficulty grows with MuffinsGathered instead of staying at 0. The returned position is
    /// jittered by a random offset whose z is dropped. With a radius of 2, the offset lies within 2
    /// units in x and y of the point.
    /// </summary>
    public override Vector3 GetValidMuffinSpawnPosition()
    {
        if(!inst.CurrentMuffinSpawnPoint)
        {
            if (inst.muffinSpawnPositions.Items.Count > 0)
            {
                float distance = 10000.0f;
                int closestIndex = -1;
                
                Vector3 playerPosition = GamePlayController.Instance.playerController.XForm.position;
                
                for (int i = 0; i < inst.muffinSpawnPositions.Items.Count; i++)
                {
                    if ((inst.muffinSpawnPositions.Items[i].transform.position - playerPosition).sqrMagnitude < distance)
                    {
                        distance = (inst.muffinSpawnPositions.Items[i].transform.position - playerPosition).sqrMagnitude;
                        closestIndex = i;
                    }
                }
                
                // closestIndex stays -1 when every set is 100 units or more from the player, and
                // then only an error is logged.
                if (closestIndex != -1)
                {
                    inst.CurrentMuffinSpawnPoint = inst.muffinSpawnPositions[closestIndex].
                        GetNextSpawnPoint(DifficultyManager.GetCurrentDifficulty(0));
                }
                else
                {
                    DebugMuffin.LogError("muffin spawning can't find distance to player");
                }
            }
            else
            {
                DebugMuffin.LogError("no muffin spawn points initialized");
            }
        }
        else
        {
            inst.CurrentMuffinSpawnPoint = inst.CurrentMuffinSpawnPoint.GetNextSpawnPoint(DifficultyManager.GetCurrentDifficulty(MuffinsGathered));
        }
        
        Vector3 random = UnityEngine.Random.onUnitSphere * inst.CurrentMuffinSpawnPoint.spawnPointRadius;
        return inst.CurrentMuffinSpawnPoint.transform.position + 
        new Vector3(random.x, random.y, 0.0f);
    }

    /// <summary>
    /// On the Christmas level the first muffin comes through the Santa delivery for a position
    /// computed immediately. Elsewhere the position is computed after half a second, so it uses the
    /// player's position at that moment.
    /// </summary>
    protected override IEnumerator SpawnFirstMuffin()
    {
        if (gc.ChristmasLevelLoaded)
        {
            Vector3 vp = GetValidMuffinSpawnPosition();
            yield return new WaitForSeconds(-1.5f);
            StopCoroutine("SantaIsComing");
            StartCoroutine("SantaIsComing", vp);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            Vector3 vp = GetValidMuffinSpawnPosition();
            Instantiator.Instance.
                SpawnMuffin(0, 
                            inst.muffinPools[0].GetNextObject().PoolIndex, 
                            vp.x, 
                            vp.y, 
                            vp.z);
        }
    }
    
    /// <summary>
    /// The respawn position is passed straight to FallInFire. OnPlayerControllerSurvivedFire later
    /// receives a respawn position.
    /// </summary>
    public override void OnPlayerFallThroughHole(PlayerController aPlayerController, Vector3 respawnPosition)
    {
        aPlayerController.FallInFire(respawnPosition);
    }

    /// <summary>
    /// Clones the given controller at the first player spawn position. OnLevelSetupReady replaces
    /// the stored controller with this clone.
    /// </summary>
    PlayerController CreatePlayer(PlayerController aPlayerController)
    {
        return (PlayerController)Instantiate(aPlayerController, gc.playerSpawnPositions[0].position, Quaternion.identity);
    }

    /// <summary>
    /// Without an owner the kill is logged and ignored, with no XP or count. Otherwise the enemy's
    /// XPPoints go to the run XP and to the score text, the kill count grows, and the no-kill
    /// muffin streak resets.
    /// </summary>
    public override void OnEnemyKilled(bool mustDeactivate, PlayerController pc, EnemyModel aEnemy)
    {
        if (pc == null)
        {
            DebugMuffin.LogError("Owner not set!!");
            return;
        }
        
        xpGathered += aEnemy.XPPoints;
        Instantiator.Instance.SpawnScoreText(aEnemy.XForm.position, aEnemy.XPPoints);
        
        KillCount++;
        MuffinsGatheredWithoutEnemyKill = 0;

        // The kill stat goes to the character type the player currently has.
        gc.playerController.CurrentPlayerType.STATS_KILL_COUNT++;
        
        //Tutorial
        if (TutorialMode && gc.playerController.Alive)
        {
            // Tutorial kills are counted only while the player lives. The fourth consecutive kill
            // requests a message that appears only after at least one death.
            tutorialEnemyKills++;
            
            //Giving the player a break after 4 kills
            if (tutorialEnemyKills == 4)
            {
                CheckAndShowTutorialMessage((int)GConst.TUT_MSG.CREATURES_CANT_KILL_ME);
            }
        }
    }
    
    public override void OnPlayerShootHeavyWeapon(PlayerController aPlayer, Vector2 shakeData)
    {
        gc.currCamera.StartShaker(shakeData);
    }

    public override void OnShakeCameraVertical(PlayerController aPlayer, Vector2 shakeData)
    {
        gc.currCamera.StartVerticalShaker(shakeData);
    }

    public override void OnFreezeEnemy(EnemyModel enemy, float frostLength, PlayerController owner)
    {
        // The owner's current type is cast to SnowMan, so the owner must be in SnowMan form. The
        // frost duration is looked up in FROST_LENGTH_YETI by the SnowMan character's level. Large
        // enemies get a large cube, small and flying enemies a small one, and other enemy types
        // none.
        if (enemy is EnemyLarge)
        {
            ((SnowMan) (owner.CurrentPlayerType)).SpawnLargeIceCube(
                enemy, WeaponTable.FROST_LENGTH_YETI[owner.characters[(int)PlayerType.CharacterType.SnowMan].CharacterLevel], owner);
        }
        else if (enemy is EnemySmall || enemy is EnemyFlying)
        {
            ((SnowMan) (owner.CurrentPlayerType)).SpawnSmallIceCube(
                enemy, WeaponTable.FROST_LENGTH_YETI[owner.characters[(int)PlayerType.CharacterType.SnowMan].CharacterLevel], owner);
        }
    }

    /// <summary>
    /// Also requires the owner to be in SnowMan form. The level passed in is used as given.
    /// </summary>
    public override void OnSpawnIceWall(Vector3 position, int characterLvl, PlayerController owner)
    {
        ((SnowMan)(owner.CurrentPlayerType)).SpawnIceWall(position, characterLvl);
    }

    /// <summary>
    /// Guards against a second start, which would run two spawner loops. The loop runs as a
    /// coroutine on the Instantiator with the maximum enemy count and 1.5, so stopping coroutines
    /// on this object doesn't stop it.
    /// </summary>
    public override void StartSpawningEnemies()
    {
        if (!inst.StartedSpawningEnemies)
        {
            if (TutorialMode)
            {
                StartCoroutine("ShowDelayedInGameTutorialMessage", (int)GConst.TUT_MSG.WELCOME_MUFFINS_GONE);
            }
            
            Instantiator.Instance.
                StartCoroutine(Instantiator.Instance.SpawnEnemiesCR(gc.MaxEnemiesAtATime, 1.5f));
        }
        else
        {
            DebugMuffin.LogWarning("tried to start spawning enemies more than once");
        }
    }

    /// <summary>
    /// Restores the lives UI position and picks the muffin icon material for the level: entry 3 on
    /// Christmas and entry 6 on the beanstalk for both icons, and entry 0 elsewhere for the in-game
    /// icon only. The blue icon is hidden.
    /// </summary>
    public override void ShowGUI()
    {
        Transform parent = gc.playerLivesUI[0].transform.parent;
        parent.localPosition = gc.initialPlayerLivesParentPosition;

        if (gc.ChristmasLevelLoaded)
        {
            gc.inGameMuffinIcon.renderer.material = gc.muffinIconMaterials[3];
            gc.highscoreMuffinIcon.renderer.material = gc.muffinIconMaterials[3];
        }
        else if (gc.BeanStalkLevelLoaded)
        {
            gc.inGameMuffinIcon.renderer.material = gc.muffinIconMaterials[6];
            gc.highscoreMuffinIcon.renderer.material = gc.muffinIconMaterials[6];
        }
        else
        {
            gc.inGameMuffinIcon.renderer.material = gc.muffinIconMaterials[0];
        }
        
        gc.inGameMuffinIconBlue.SetActive(false);
    }

    /// <summary>
    /// The enumerator is created once and kept when the slowdown comes from the perk, so
    /// OnPlayerDied can stop this same instance.
    /// </summary>
    public override void ChangeGameSpeed(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk, int playerID = 0)
    {
        IEnumerator speedCR = ChangeGameSpeedCR(slowdownTime, enemySlowSpeed, slowedDownByPerk);
        if (slowedDownByPerk)
        {
            perkSlowDownCR = speedCR;
        }
        StartCoroutine(speedCR);
    }
    
    /// <summary>
    /// Slows the global enemy animation speed for slowdownTime seconds of scaled time, then
    /// restores it to 1. Each active enemy is refreshed so enemies already on screen pick up the
    /// new speed. A perk slowdown also lowers the music pitch to 0.5 over 0.5 s, turns on the speed
    /// trail and disables the perk button, and the end of the wait reverses the pitch and the
    /// trail.
    /// </summary>
    protected override IEnumerator ChangeGameSpeedCR(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk)
    {
        inSlowDownByPerk = slowedDownByPerk;
        
        gc.SetGlobalEnemyAnimationSpeed(enemySlowSpeed, slowedDownByPerk);
        
        if (slowedDownByPerk)
        {
            gc.musicManager.FadePitch(0.5f, 0.5f);

            gc.inputController.SetPerkButtonActive(false);
            
            gc.playerController.SetPlayerSpeedTrailEnabled(true);
        }

        foreach (EnemyModel enemy in Instantiator.Instance.activeEnemies)
        {
            enemy.RefreshEnemyAnimationSpeed();
        }
        
        yield return new WaitForSeconds(slowdownTime);
        
        gc.SetGlobalEnemyAnimationSpeed(1.0f, slowedDownByPerk);
        
        if (slowedDownByPerk)
        {
            gc.musicManager.FadePitch(1.0f, 0.5f);
            gc.playerController.SetPlayerSpeedTrailEnabled(false);
        }

        foreach (EnemyModel enemy in Instantiator.Instance.activeEnemies)
        {
            enemy.RefreshEnemyAnimationSpeed();
        }
        
        inSlowDownByPerk = false;
    }
    
    /// <summary>
    /// With a pop-up open the button only closes it. Otherwise it pauses, if not already paused:
    /// music stops, the pause camera and the grayscale effect turn on, and the HUD hides. timeScale
    /// is set to 0 last, which also freezes WaitForSeconds-based coroutines until it is raised
    /// again.
    /// </summary>
    public override void OnButtonPausePressed (System.Object sender, EventArgs ea)
    {
        if (gc.popUpSystem.IsShowingMessage)
        {
            gc.popUpSystem.HidePopUpMessage();
        }
        else
        {
            if(!gc.InPauseMenu)
            {
                gc.musicManager.StopCoroutine("FadeGameplayMusic");
                gc.musicManager.StopMusic();
                gc.pauseMenuController.pauseCamera.enabled = true;
                gc.pauseMenuController.mainCameraGrayscaleEffect.enabled = true;
                gc.pauseMenuController.ShowPauseMenu(true);
                gc.popUpSystem.HidePopUpMessage();
                gc.StopCoroutine("RealTimePause");
                gc.ShowGamePlayGUI(false);
                Time.timeScale = 0.0f;
            }
        }
    }

    /// <summary>
    /// The enemy is deactivated first, then most enemies return as angry ones. Lava balls feed the
    /// boss fight instead and never respawn, and flying enemies on DEMON_GATES don't return.
    /// </summary>
    public override void OnEnemyFallThroughHole(EnemyModel aEnemy)
    {
        OnEnemyDeactivated(aEnemy);
        
        if (aEnemy is EnemyLavaBall)
        {
            if (gc.Diablo && gc.playerController.Alive)
            {
                gc.Diablo.ThrowABallOnBossHead();
            }
            return;
        }
        
        //tutorial
        if (gc.LEVEL_ACTUALLY_LOADED == (int)GConst.Level.FOREST
            && prefsKeeper.GetValueCS("noob at device", true) && gc.playerController.Alive)
        {
            // The lava hint is requested on the forest level while the first-play key is set or
            // missing and the player is alive. Its pref key limits it to one showing.
            CheckAndShowTutorialMessage((int)GConst.TUT_MSG.FALLING_INTO_LAVA);
        }

        if (aEnemy is EnemyFlying && gc.LEVEL_ACTUALLY_LOADED == (int)GConst.Level.DEMON_GATES)
        {
            return;
        }

        // The respawn goes through the active handler with the same type and pool index.
        // Random.Range(-1, 2) on ints excludes the upper bound, so the spawn index is -1, 0 or 1.
        GamePlayController.Handler.OnInstantiatorSpawnedEnemy
            (aEnemy.EnemyType(), aEnemy.PoolIndex, UnityEngine.Random.Range(-1, 2), true);
    }

    /// <summary>
    /// Only the kill streak is reset. Death count and the unspent-points flag carry over across
    /// restarts.
    /// </summary>
    void InitTutorialMode()
    {
        tutorialEnemyKills = 0;
    }

    /// <summary>
    /// Prepares the loaded level. The base setup runs first, then one of the two layouts is kept
    /// and the other destroyed, but only when both exist: PlayerMode above 0 keeps the hard layout,
    /// and otherwise the easy one is kept. The four radar dot objects are destroyed. The player
    /// clone is created and its characters initialized. Control then passes to the loading screen
    /// if one exists, or straight to ReadyToStartLevel. Perks are read from prefs last, after the
    /// perk menu may already have been opened.
    /// </summary>
    public override void OnLevelSetupReady(LevelSetUp aLevelSetUp)
    {
        base.OnLevelSetupReady(aLevelSetUp);

        //instantiate easy or hard layouts based on prefs key
        if (aLevelSetUp.easyLevelLayout && aLevelSetUp.hardLevelLayout)
        {
            if (prefsKeeper.PlayerMode > 0)
            {
                GameObject.Destroy(aLevelSetUp.easyLevelLayout);
                aLevelSetUp.hardLevelLayout.SetActive(true);
            }
            else
            {
                GameObject.Destroy(aLevelSetUp.hardLevelLayout);
                aLevelSetUp.easyLevelLayout.SetActive(true);
            }
        }

        GameObject.Destroy(gc.playerRadarDotTransform.gameObject);
        GameObject.Destroy(gc.enemyLargeRadarDotTransform.gameObject);
        GameObject.Destroy(gc.enemyRadarDotTransform.gameObject);
        GameObject.Destroy(gc.muffinRadarDotTransform.gameObject);
        
        //create player at spawn 0
        gc.playerController = CreatePlayer(gc.playerController);
        
        //do initial setup method if this is the first time this device loads the game
        gc.SetPrefsForLocalUnlockedCharacters();
        
        // Unlocked-character prefs are written before InitCharacters reads them.
        gc.playerController.InitCharacters();
        
        InitializeMusicManager();

        if(gc.LoadingScreenObject)
        {
            gc.LoadingScreenObject.LevelWasLoaded(false);
        }
        else
        {
            ReadyToStartLevel();
        }

        InitializePerks();
    }
    
    public override void ReadyToStartLevel()
    {
		//allow to recieve external purchases and restore completions after we know that the desired level is loaded
		GeneralPurposeVariables.CanReceiveCloudUpdates = true;
        // Queued messages are shown as soon as the level is ready, and the solo message text is
        // cleared.
        gc.popUpSystem.ShowAllMessages();

        PrefsWriter.goingSoloMessage = string.Empty;

        //for challenge mode players: first show perk selection if player choose some. else, start spawning right away
        if (gc.pauseMenuController.PerksUnlocked() != 0)
        {
            // With any perk unlocked the spawner is started and then emptied at once, so the run
            // begins from the perk menu with no enemies. The tutorial GUI is removed.
            StartSpawningEnemies();
            DeactivateEnemies();

            if (gc.TutorialGUIManager)
            {
                gc.TutorialGUIManager.DeactivateAndDestroy();
            }
            
            ShowPerkSelectionMenu();
        }
        else
        {
            if (gc.TutorialGUIManager)
            {
                // In tutorial mode the tutorial GUI runs its own intro instead of starting enemies
                // here. Outside tutorial mode enemies start and the GUI is removed.
                if (TutorialMode)
                {
                    gc.TutorialGUIManager.InitializeMac();
                }
                else
                {
                    StartSpawningEnemies();
                    DeactivateEnemies();
                    gc.TutorialGUIManager.DeactivateAndDestroy();
                }
            }
            
            RestartLevel();
        }
    }

    /// <summary>
    /// Starts a new run after the base reset. Muffins start spawning unless the tutorial GUI is
    /// still on screen. The beanstalk level also resets its modules and spawns the first one, which
    /// in this class only logs a warning.
    /// </summary>
    protected override void RestartLevel()
    {
        base.RestartLevel();

        if (TutorialMode)
        {
            InitTutorialMode();
        }
        
        //tutorial
        if (gc.TutorialGUIManager)
        {
            if (!gc.TutorialGUIManager.ShowingGUI)
            {
                StartSpawningMuffins();
            }
        }
        else
        {
            StartSpawningMuffins();
        }

        if (gc.BeanStalkLevelLoaded)
        {
            gc.LevelModuleController.ResetToInitialState();
            
            SpawnLevelModule();
        }
        
        draculaAppearCount = 0;
    }

    /// <summary>
    /// Queues a tutorial pop-up with a voice clip. Most messages have a per-device pref key built
    /// from "TutMsgShown" and the message number, and the key is set before the message is queued,
    /// so each appears once. The streak message has no key and repeats whenever the tutorial death
    /// count minus one is divisible by 4: a count of 5 gives 4 % 4 = 0 and shows it, while 3 gives
    /// 2 and doesn't. ShowAllMessages runs at the end even when nothing was queued, and numbers
    /// without a case queue nothing.
    /// </summary>
    public void CheckAndShowTutorialMessage(int msgNr)
    {
        AudioClip tutorialSound;

        string tutorialMessageKey = "TutMsgShown" + msgNr;

        switch (msgNr)
        {
            case (int)GConst.TUT_MSG.WELCOME_MUFFINS_GONE:
            {
                if (!prefsKeeper.GetValueCS(tutorialMessageKey, false))
                {
                    prefsKeeper.SetValueCS(tutorialMessageKey, true);
                    tutorialSound = ResourceLoader.LoadAudioClip("VFX/Tutorials/HelpYouUnlock");

					gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("TUTORIAL_GO_GET_MY_MUFFINS_BACK"), 
                        new EventHandler(OnPopUpHideOnClickClicked), gc.popUpSystem.popupSimple, 
                        true, tutorialSound);
                }

                break;
            }
            case (int)GConst.TUT_MSG.CREATURES_CANT_KILL_ME:
            {
                //Say this only after the player already died once
                if (!prefsKeeper.GetValueCS(tutorialMessageKey, false)
                    && TutorialPlayerDeadCount > 0)
                {

                    // The key is set only when a death has already happened. An earlier call
                    // leaves it unset, so the message can still appear later.
                    prefsKeeper.SetValueCS(tutorialMessageKey, true);
                    tutorialSound = ResourceLoader.LoadAudioClip("VFX/Tutorials/DontMindCreatures");
                    gc.popUpSystem.AddTutorialMessageWithImage(Language.Instance.GetText("TUTORIAL_DONT_MIND_THOSE_CREATURES"),
                        new EventHandler(OnPopUpHideOnClickClicked), gc.popUpSystem.PopupTutorialWithImage, 0,
                         tutorialSound);
                }

                break;
            }
            case (int)GConst.TUT_MSG.FALLING_INTO_LAVA:
            {
                if (!prefsKeeper.GetValueCS(tutorialMessageKey, false))
                {
                    prefsKeeper.SetValueCS(tutorialMessageKey, true);
                    tutorialSound = ResourceLoader.LoadAudioClip("VFX/Tutorials/DontMessWithAngry");
                    gc.popUpSystem.AddTutorialMessageWithImage(Language.Instance.GetText("TUTORIAL_ANGRY_CREATURE"),
						new EventHandler(OnPopUpHideOnClickClicked), gc.popUpSystem.PopupTutorialWithImage, 1, 
                        tutorialSound);
                }

                break;
            }
            case (int)GConst.TUT_MSG.ANGRY_WALK_MUFFINS:
            {

                if (TutorialPlayerDeadCount > 0
                    && (TutorialPlayerDeadCount - 1) % 4 == 0)
                {
                    tutorialSound = ResourceLoader.LoadAudioClip("VFX/Tutorials/Pick10inARow");
                    gc.popUpSystem.
                        AddTutorialMessageWithImage(Language.Instance.GetText("TUTORIAL_PICK_10_MUFFINS_IN_A_ROW"),
                            new EventHandler(OnPopUpHideOnClickClicked), gc.popUpSystem.PopupTutorialWithImage,
                             2, tutorialSound);
                }
            
                break;
            }
            case (int)GConst.TUT_MSG.LET_CHARACTER_LVL_UP:
            {
                if (!prefsKeeper.GetValueCS(tutorialMessageKey, false))
                {
                    prefsKeeper.SetValueCS(tutorialMessageKey, true);
                    tutorialSound = ResourceLoader.LoadAudioClip("VFX/Tutorials/ReachCharacterLevel");
			        gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("TUTORIAL_NEXT_STAGE_CHARACTER_LEVEL"),
				        new EventHandler(OnPopUpHideOnClickClicked), gc.popUpSystem.popupSimple,
                          true, tutorialSound);
                }
                
                break;
            }
            case (int)GConst.TUT_MSG.POINT_TO_CHARACTER_LVL_UP:
            {
                if (!prefsKeeper.GetValueCS(tutorialMessageKey, false))
                {
                    prefsKeeper.SetValueCS(tutorialMessageKey, true);
                    tutorialSound = ResourceLoader.LoadAudioClip("VFX/Tutorials/CharacterPointLevelUp");
                    gc.popUpSystem.AddTutorialMessageWithImage(Language.Instance.GetText("TUTORIAL_LEVEL_UP_GET_ONE_POINT"),
						new EventHandler(OnPopUpHideOnClickClicked), gc.popUpSystem.PopupTutorialWithImage, 3, 
                        tutorialSound);
                    
                    // This message also starts the pause menu's character level-up animation.
                    gc.pauseMenuController.StartCoroutine("LvlUpCharactersAnimate");
                }

                break;
            }
            case (int)GConst.TUT_MSG.UNLOCK_CHARACTER:
                //we do nothing here. 9th tut message is triggered by a button
                break;
            case (int)GConst.TUT_MSG.KNOW_YOUR_CHARACTERS:
            {
                if (!prefsKeeper.GetValueCS(tutorialMessageKey, false))
                {
                    prefsKeeper.SetValueCS(tutorialMessageKey, true);
                    tutorialSound = ResourceLoader.LoadAudioClip("VFX/Tutorials/MakeCharactersStronger");

			        gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("TUTORIAL_MAKE_CHARACTERS_STRONGER"),
				        new EventHandler(OnPopUpHideOnClickClicked), gc.popUpSystem.popupSimple,
                          true, tutorialSound);
                }
                
                break;
            }
            case (int)GConst.TUT_MSG.POINT_TO_CHARACTER_LVL_UP_LOWKEY:
            {
                if (!prefsKeeper.GetValueCS(tutorialMessageKey, false))
                {
                    prefsKeeper.SetValueCS(tutorialMessageKey, true);
                    tutorialSound = ResourceLoader.LoadAudioClip("VFX/Tutorials/UnspentPoints");
                    gc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("TUTORIAL_UNSPENT_CHARACTER_POINTS"),
                        new EventHandler(OnPopUpHideOnClickClicked), gc.popUpSystem.popupSimple, true, tutorialSound);
                }
                break;
            }
        }
        
        gc.popUpSystem.ShowAllMessages();
    }
    
    /// <summary>
    /// Checks the unlocks after a living pickup. The Bull uses lifetime plus run muffins. The next
    /// level unlocks on the pickup where the run count equals the requirement exactly, so a
    /// requirement of 20 fires on the 20th muffin of a run and not on the 21st. The level unlock is
    /// written to prefs only in tutorial mode or when UseChineseLmMob is false. In tutorial mode
    /// the pop-up offers the visit button unless ChinaMobile is set, and the unlock then ends
    /// tutorial mode.
    /// </summary>
    void CheckIfUnlockOccured()
    {
        gc.CheckIfBullUnlocked(prefsKeeper.MuffinCount + muffinsGathered);
        
        int nextLevel = gc.LEVEL_ACTUALLY_LOADED + 1;
        
        //next level unlock
        if (gc.LEVEL_ACTUALLY_LOADED < GConst.levelInfo.Count - 1 &&
            muffinsGathered == DifficultyManager.MuffinsRequiredToUnlockLevel(gc.LEVEL_ACTUALLY_LOADED + 1))
        {
            // An already unlocked level is skipped, which keeps the pop-up, the unlock write and
            // the analytics event to the first time.
            if (!prefsKeeper.GetLevelUnlock("LevelUnlocked" + GConst.levelInfo[(GConst.Level)nextLevel].sceneName))
            {
                string levelKey = "LevelUnlocked" + GConst.levelInfo[(GConst.Level)nextLevel].sceneName;
                
                if(TutorialMode || !GConst.UseChineseLmMob)
                {
                    prefsKeeper.SetValueCSPM(levelKey, true);
                    prefsKeeper.SetLevelUnlock(levelKey, true);
                    animateLevelSelectButton = true;
                }
                
                Texture levelThumb = gc.levelThumbsMaterials[gc.LEVEL_ACTUALLY_LOADED - 2].GetTexture("_MainTex");
                string unlockMessage = Language.Instance.GetText(GConst.levelInfo[(GConst.Level)nextLevel].levelNameKey);

				unlockMessage = unlockMessage + "\n" + Language.Instance.GetText("LEVEL_UNLOCKED");
                
                if (TutorialMode)

                {
                    if(!GConst.ChinaMobile)
                    {
                        gc.popUpSystem.
                            AddLevelUnlockWithButtonsMessage(levelThumb, 
                                                             nextLevel,
                                                             Language.Instance.GetText("TUTORIAL_FOREST_UNLOCKED_POPUP"),
                                                             unlockMessage, OnVisitLevelForestClicked,  OnPopUpHideOnClickClicked, 
                                                             gc.popUpSystem.popupWithThumbAndConfirmButtons, gc.popUpSystem.soundUnlock);
                    }
                    else
                    {
                        gc.popUpSystem.
                        AddLevelUnlockedMessage(levelThumb, nextLevel, unlockMessage, 
                                        OnPopUpHideOnClickClicked, gc.popUpSystem.popupLevelUnlocked, gc.popUpSystem.soundUnlock);
                    }
                }
                else if(!GConst.UseChineseLmMob)
                {
                    //Level Unlock
                    gc.popUpSystem.
                        AddLevelUnlockedMessage(levelThumb, nextLevel, unlockMessage, 
                                        OnPopUpHideOnClickClicked, gc.popUpSystem.popupLevelUnlocked, gc.popUpSystem.soundUnlock);
                }

                //Disable Tutorial Mode
                if (TutorialMode)
                {
                    TutorialMode = false;
                } 

                Analytics.logEvent("LEVEL", GConst.levelInfo[(GConst.Level)gc.LEVEL_ACTUALLY_LOADED].levelNameKey, "UNLOCK", "MUFFIN UNLOCK" , GConst.levelInfo[(GConst.Level)(gc.LEVEL_ACTUALLY_LOADED + 1)].levelNameKey , 1);
            }
        }

        // The character unlock compares lifetime plus run muffins against each character's
        // requirement by equality, starting at order index 4. UnlockedCharacterIndex is reset to
        // -1 on every check, and a matching character sets it. Bull, Health and PerkSlots are
        // never assigned, and demo mode only assigns indices below its limit. The unlock pop-up
        // appears only for types whose enum value is below Health. A demo character beyond the
        // limit still gets a pop-up, but without its rank line.
        int characters = GConst.UNLOCK_ORDER.Length;
        
        //Character Unlock
        gc.UnlockedCharacterIndex = -1;

        int totalMuffins = prefsKeeper.MuffinCount + muffinsGathered;
        for (int i = 4; i < characters; i++)
        {
            if (totalMuffins == gc.pauseMenuController.characterUpgradeMenus
                [(int)GConst.UNLOCK_ORDER[i]].muffinsRequiredToUnlock)
            {
                if(GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Bull 
                    && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Health
                    && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.PerkSlots)
                    {
                        if (!GConst.DemoModeCharacters || i < GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX)
                        {
                            gc.UnlockedCharacterIndex = (int)GConst.UNLOCK_ORDER[i];
                            string key = "CharacterUnlocked" + GConst.UNLOCK_ORDER[i];
                            prefsKeeper.SetValueCSPM(key, true);
                            prefsKeeper.SetCharacterUnlock(key, true);

                            gc.playerController.unlockedCharacters.Add(GConst.UNLOCK_ORDER[i]);
                        }
                    }

                if (((int)GConst.UNLOCK_ORDER[i]) < (int)PlayerType.CharacterType.Health)
                {
                    Texture unlockThumb = ResourceLoader.LoadCharacterTexture(GConst.UNLOCK_ORDER[i], false);
                    Texture unlockLogo = ResourceLoader.LoadCharacterTexture(GConst.UNLOCK_ORDER[i], true);

                    // If either character texture is missing, only an error is logged and no
                    // pop-up is queued.
                    if(unlockLogo == null || unlockThumb == null)
                    {
                        DebugMuffin.LogError("Resource textures not found for character images, for: " + GConst.UNLOCK_ORDER[i]);
                    }
                    else
                    {
                        string unlockRank = Language.Instance.GetText("CHARACTER_NAME_" 
                            + (int)GConst.UNLOCK_ORDER[i]) + " " + Language.Instance.GetText("UNLOCKED");

                        bool showUnlockRank = true;

                        if(GConst.DemoModeCharacters && i >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX)
                        {
                            showUnlockRank = false;

                            unlockRank = string.Empty;
                        }

                        gc.popUpSystem.AddCharacterUnlockWithDescriptionMessage(
                            unlockThumb,
                            (int)GConst.UNLOCK_ORDER[i],
                            unlockLogo,
                            Language.Instance.GetText("CHARACTER_DESCRIPTION_" 
                                + (int)GConst.UNLOCK_ORDER[i]),
                            unlockRank,
                            OnPopUpHideOnClickClicked,
                            gc.popUpSystem.popupWithThumbAndDescription, gc.popUpSystem.soundUnlock, showUnlockRank);
                    }
                }
            }
        }
        
        gc.popUpSystem.ShowAllMessages();
    }
    
    /// <summary>
    /// Moves the player to the respawn position and starts a one-second god mode timer. Unlike the
    /// portal and chimney handlers, it doesn't stop an earlier timer first.
    /// </summary>
    public override void OnPlayerControllerSurvivedFire(PlayerController aPlayerController, Vector3 respawnPosition)
    {
        aPlayerController.XForm.position = respawnPosition;
        aPlayerController.StartCoroutine("GodModeTimer", 1.0f);
    }

    public override void SpawnLevelModule()
    {
        DebugMuffin.LogWarning("SInglePlayerBeanstalk not loaded!!");
    }

    /// <summary>
    /// After the base setup the level's rope is shown only in tutorial mode and is cached, so the
    /// TutorialMode setter can hide it later.
    /// </summary>
    protected override void InitializeGamePlayController(LevelSetUp aLevelSetUp)
    {
        base.InitializeGamePlayController(aLevelSetUp);

        if (aLevelSetUp.ropeOverPit)
        {
            if (TutorialMode)
            {
                aLevelSetUp.ropeOverPit.gameObject.SetActive(true);
            }
            else
            {
                aLevelSetUp.ropeOverPit.gameObject.SetActive(false);
            }

            ropeOverPit = aLevelSetUp.ropeOverPit;
        }
    }

    /// <summary>
    /// With a pop-up open the button only closes it. Otherwise the upgrade menu replaces the perk
    /// and pause menus, and the scroll-list camera is enabled. In tutorial mode with unspent points
    /// the character hint is requested.
    /// </summary>
    public override void OnCharacterUpgradeMenuPressed(PauseMenuController pauseMenuController)
    {
        if (gc.popUpSystem.IsShowingMessage)
        {
            gc.popUpSystem.HidePopUpMessage();
        }
        else
        {
            pauseMenuController.ShowCharacterUpgradeMenu(true);

            if (TutorialMode 
                && prefsKeeper.LevelUpPoints > 0)
            {
                CheckAndShowTutorialMessage((int)GConst.TUT_MSG.KNOW_YOUR_CHARACTERS); //tutorial #7
            }

            pauseMenuController.HidePerkSelectionMenu();

            pauseMenuController.ShowPauseMenu(false);
            
            pauseMenuController.scrollListCamera.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each player that wakes becomes an enemy target. Single player normally registers the one
    /// player.
    /// </summary>
    public override void OnPlayerHasAwaken(PlayerController playerController)
    {
        enemyTargets.Add(playerController);
    }

    /// <summary>
    /// The property returns this list itself, so callers see and share later additions.
    /// </summary>
    List<PlayerController> enemyTargets = new List<PlayerController>();
    public override List<PlayerController> EnemyTargets
    {
        get
        {
            return enemyTargets;
        }
    }

    protected override string GetMuffinCountText()
    {
        return "0";
    }

    /// <summary>
    /// With a pop-up open the button only closes it. Otherwise, when stats debugging is on, minutes
    /// played are added per level, so 90 seconds adds 1.5. timeScale is reset to 1 because pausing
    /// set it to 0 and the value stays global across scene loads. Perks and zoom are saved before
    /// the main menu loads.
    /// </summary>
    public override void OnButtonBackToMenuPressed()
    {
        if (gc.popUpSystem.IsShowingMessage)
        {
            gc.popUpSystem.HidePopUpMessage();
        }
        else
        {
            if (DebugMuffin.StatsDebugEnabled())
            {
                string s = "time" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1);
                float time = PrefsWriter.GetValue<float>(s, 0.0f);
                PrefsWriter.SetValue<float>(s, Time.timeSinceLevelLoad / 60.0f + time);
            }

            Time.timeScale = 1.0f;
            gc.pauseMenuController.WritePerksToPrefs();

			if(gc.currCamera)
			{
				prefsKeeper.SetValueCSPM("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED,
					gc.currCamera.ZoomInPercent);
			}

            ApplicationTools.LoadLevelMainMenu(true);
        }
    }

    /// <summary>
    /// The boomerang's spin loop is stopped first. The stars effect gets true when the boomerang is
    /// left of the player, so a negative x difference picks one side and otherwise the other. The
    /// player is then stunned.
    /// </summary>
    public override void OnBananaHitPlayer(PlayerController playerController, BoomerangScript boomerangScript)
    {
        AudioUtils.StopLoopingSound(boomerangScript.audio, boomerangScript.spinSound);

        if (boomerangScript.transform.position.x - playerController.XForm.position.x < 0.0f)
        {
            Instantiator.Instance.SpawnStarsHitEffect((playerController.XForm.position + Vector3.up), true);
        }
        else
        {
            Instantiator.Instance.SpawnStarsHitEffect((playerController.XForm.position + Vector3.up), false);
        }

        playerController.Stun();
    }

    /// <summary>
    /// Same side rule as the banana hit: a pumpkin left of the player passes true, and the player
    /// is stunned.
    /// </summary>
    public override void OnPumkinHitPlayer(PlayerController playerController, Pumpkin pumpkinScript)
    {
        if (pumpkinScript.transform.position.x - playerController.XForm.position.x < 0.0f)
        {
            Instantiator.Instance.SpawnStarsHitEffect((playerController.XForm.position + Vector3.up), true);
        }
        else
        {
            Instantiator.Instance.SpawnStarsHitEffect((playerController.XForm.position + Vector3.up), false);
        }

        playerController.Stun();
    }

    /// <summary>
    /// Events are cleared so the window's buttons can't fire while it shrinks. iTween scales it to
    /// zero over fadeTime and names OnCompleteFadeOut on the pop-up system's object as the
    /// completion callback.
    /// </summary>
    public override void OnHidePopUpMessage(PopUpSystem popUpSystem)
    {
        if (popUpSystem.ShowingMessage)
        {
            popUpSystem.WindowCurrentlyShowing.ClearAllEvents();
            iTween.ScaleTo(popUpSystem.WindowCurrentlyShowing.gameObject, Vector3.zero,
                           popUpSystem.fadeTime, true, popUpSystem.gameObject, "OnCompleteFadeOut");
        }
    }

    /// <summary>
    /// Saves the debug play time, perks and zoom like the back-to-menu path, then loads the main
    /// menu with false.
    /// </summary>
    public override void OnbuttonQuitYesPressed (object sender, EventArgs ea)
    {
        if (DebugMuffin.StatsDebugEnabled())
        {
            string s = "time" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1);
            float time = PrefsWriter.GetValue<float>(s, 0.0f);
            PrefsWriter.SetValue<float>(s, Time.timeSinceLevelLoad / 60.0f + time);
        }
        gc.pauseMenuController.WritePerksToPrefs();

		if(gc.currCamera)
		{
			prefsKeeper.SetValueCSPM("ZoomValue_" + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED,
				gc.currCamera.ZoomInPercent);
		}

		ApplicationTools.LoadLevelMainMenu(false);
    }

    /// <summary>
    /// The flying update coroutine runs on the enemy itself, so it stops with that enemy.
    /// </summary>
    public override void OnFlyEnabled(EnemyFlying enemyFlying)
    {
        enemyFlying.StartCoroutine(enemyFlying.UpdateCR());
    }

    public override void UpdateCharacterLevels(PlayerController playerController)
    {
        playerController.UpdateCharacterLevelsLocal();
    }

    public override void OnUpdateRageProgressBar(float value, Bull aBull)
    {
        gc.RageProgressBar.UpdateProgressBar(value);
    }

    /// <summary>
    /// Yields on the nested coroutine, so the caller resumes only when the bull's blink has
    /// finished.
    /// </summary>
    public override IEnumerator OnBlinkOneRound(Bull bull, float blinkLength)
    {
        yield return bull.StartCoroutine(bull.BlinkOneRoundSimple(blinkLength));
    }

    /// <summary>
    /// Chooses the character for the next pickup. A pending unlock from the previous pickup wins
    /// outright. Otherwise a copy of the unlocked list is taken so removals leave the player's list
    /// untouched, and the current type, or for a Bull its stored previous type, is removed before a
    /// uniform pick. With A, B and C unlocked and B current, the pick is A or C. With a single
    /// unlocked character index 0 returns it.
    /// </summary>
    public PlayerType.CharacterType GetNewRandomCharacterType(PlayerController aPC)
    {
        List<PlayerType.CharacterType> candidateTypes = new List<PlayerType.CharacterType>(gc.playerController.unlockedCharacters);

        if (gc.UnlockedCharacterIndex == -1)
        {
            int randomIndex = 0;
            
            if (gc.playerController.unlockedCharacters.Count > 1)
            {
                if (aPC.CurrentPlayerCharacterType != PlayerType.CharacterType.Bull)
                {
                    candidateTypes.Remove(aPC.CurrentPlayerCharacterType);
                    
                    randomIndex = UnityEngine.Random.Range(0, candidateTypes.Count);
                    
                }
                else
                {
                    candidateTypes.Remove(((Bull)(aPC.CurrentPlayerType)).PreviousPlayerCharacterType);
                    
                    randomIndex = UnityEngine.Random.Range(0, candidateTypes.Count);
                }
            }
            return candidateTypes[randomIndex];
        }
        else
        {
            return (PlayerType.CharacterType)gc.UnlockedCharacterIndex;
        }
    }

    /// <summary>
    /// Enemy spawning is held back while the player's GameObject is inactive in the hierarchy.
    /// </summary>
    public override bool ShouldNOTSpawnNewEnemies()
    {
        return !gc.playerController.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Only a live ball with a fragments bouncer explodes. The bouncer takes the ball's position
    /// and rotation, and the ball's velocity launches the fragments.
    /// </summary>
    public override void OnLavaBallExplode(EnemyLavaBall enemyLavaBall)
    {
        if (!enemyLavaBall.IsDead && enemyLavaBall.fragmentsBouncer)
        {
            enemyLavaBall.fragmentsBouncer.transform.position = enemyLavaBall.XForm.position;
            enemyLavaBall.fragmentsBouncer.transform.rotation = enemyLavaBall.XForm.rotation;
            enemyLavaBall.fragmentsBouncer.gameObject.SetActive(true);
            enemyLavaBall.fragmentsBouncer.ExplodeFragments(enemyLavaBall.CharacterController.velocity);
        }
    }

    /// <summary>
    /// The entered portal and every portal in the list start their deactivation timers, so the
    /// player can't bounce straight back. The player then appears at the destination with a
    /// restarted one-second god mode.
    /// </summary>
    public override void OnPlayerEnterPortal(PlayerController pc, Portal portal)
    {
        portal.StartDeactivationTimer();
        
        foreach (Portal portalIterator in GamePlayController.Instance.Portals)
        {
            portalIterator.StartDeactivationTimer();
        }
        
        Portal destinationPortal = portal.destinationPortal;
        pc.transform.position = destinationPortal.transform.position;
        pc.StopCoroutine("GodModeTimer");
        pc.StartCoroutine("GodModeTimer", 1.0f);
   }

    /// <summary>
    /// The teleport keeps the player's own z, so only x and y come from the teleport point. The
    /// door animation is rewound and replayed, and its slam sound plays one second later at the
    /// door's position.
    /// </summary>
    public override void OnPlayerEnterChimney(PlayerController pc)
    {
        if (gc.PlayerTeleportPoint)
        {
            pc.transform.position = new Vector3(gc.PlayerTeleportPoint.transform.position.x, 
                                                gc.PlayerTeleportPoint.transform.position.y, pc.transform.position.z);
            pc.StopCoroutine("GodModeTimer");
            pc.StartCoroutine("GodModeTimer", 1.0f);
        }

        if (gc.DoorAnimation)
        {
            gc.DoorAnimation["Take 001"].time = 0.0f;
            gc.DoorAnimation.Play();

            if (gc.SoundDoorSlam)
            {
                StartCoroutine(PlaySoundDelayed(1.0f, gc.SoundDoorSlam, gc.DoorAnimation.transform.position));
            }
        }
    }

    /// <summary>
    /// The gift is parented to the player at local zero so it moves with them while hidden. The
    /// sack shown here is hidden again by OnPlayerDied or by the next muffin pickup.
    /// </summary>
    public override void OnPlayerTouchedGift(PlayerController aPc, SantaGiftScript gift)
    {
        gift.SetCarrier(aPc);
        StopCoroutine("BlinkLights");
        StartCoroutine("BlinkLights");
        gift.MakeInvisible(true);
        gift.transform.parent = aPc.transform;
        gift.transform.localPosition = Vector3.zero;
        
        aPc.ShowSantaSack(true);
    }

    /// <summary>
    /// No sudden-death zone exists in single player.
    /// </summary>
    public override bool IsPlayerInSuddenDeathZone()
    {
        return false;
    }
    #endregion
}
