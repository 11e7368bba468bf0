/*
 * Each run goes through the same steps. Awake takes the GamePlayController and its prefs from the
 * same object. OnLevelSetupReady copies the level's references into the Instantiator singleton and
 * into gc. RestartLevel resets the counters, applies perks, clears enemies and then spawns players
 * through a coroutine chain. The KillCount setter drives the rage bar and hands the switch to the
 * Bull to the subclass's OnPlayerChangeWeapon. Subclasses supply the run counters, the player and
 * enemy setup coroutines and the many abstract event handlers that the base methods call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// The events handler of a play mode. GamePlayController adds one mode to its own object and passes
// it every gameplay event (through GamePlayController.Handler); the modes decide what happens.
// The base keeps what all modes share: handing the level over, restarting a run, the rage bar,
// saving perks and character levels, resuming from the pause menu.
public abstract class BaseGameMode : MonoBehaviour
{
	// kills that fill the rage bar and turn the player into the Bull
	protected const int RAGE_MODE_KILL_COUNT = 10;
	
	/// <summary>
	/// Set once in Awake from the same GameObject. Nearly every method dereferences it, so none of
	/// them can run before Awake.
	/// </summary>
	protected GamePlayController gc;
	/// <summary>
	/// Taken from gc.PrefKeeper in Awake. Perk values and character levels are written through it.
	/// </summary>
	protected PrefsKeeper prefsKeeper;
	protected bool inSlowDownByPerk = false;
	
	/// <summary>
	/// Backing field of KillCount, which can reset it to 0 right after storing a new value.
	/// </summary>
	private int killCount = 0;
	
	/// <summary>
	/// Reads Instantiator.Instance anew on each access instead of caching it.
	/// </summary>
	protected Instantiator inst
	{
		get { return Instantiator.Instance; }
	}
	
	/// <summary>
	/// An override must call base.Awake, or gc and prefsKeeper stay null.
	/// </summary>
	protected virtual void Awake()
	{
		gc = GetComponent<GamePlayController>();
		prefsKeeper = gc.PrefKeeper;
	}
	
	#region run counters
	/// <summary>
	/// Only these first three are zeroed by ResetPlayerPoints, through the subclass's setters.
	/// </summary>
	public abstract int XpGathered { get; set; }
	public abstract int MuffinsGathered { get; set; }
	public abstract float HeightReached { get; set; }
	public abstract int MuffinsGatheredToChangeFormation { get; }
	public abstract List<PlayerController> EnemyTargets { get; }
	
	/// <summary>
	/// The base only resets these two streak counters in RestartLevel; it never increments them.
	/// </summary>
	public int MuffinsGatheredWithoutEnemyKill { get; set; }
	public int MuffinsGatheredWithoutEnemyDead { get; set; }
	
	// Kills fill the rage bar (once the Bull is unlocked); a full bar turns the player into the Bull.
	public int KillCount
	{
		get { return killCount; }
		set
		{
			// The value is stored first and the checks below may overwrite it. With rage mode off
			// it is kept as given and the bar is left alone.
			killCount = value;
			
			if (gc.RageModeEnabled)
			{
				// While the player is already the Bull, kills do not build up.
				if (gc.playerController.CurrentPlayerCharacterType == PlayerType.CharacterType.Bull)
				{
					killCount = 0;
				}
				else if (killCount >= RAGE_MODE_KILL_COUNT && gc.playerController.Alive)
				{
					killCount = 0;
					EnterRageMode(gc.playerController);
				}
				else
				{
					// The float cast avoids integer division, which would make 1 to 9 kills show
					// as 0. For example, 7 kills give 0.7.
					gc.RageProgressBar.UpdateProgressBar((float)killCount / RAGE_MODE_KILL_COUNT);
				}
			}
		}
	}
	
	/// <summary>
	/// Indexes characters by the enum value, so that array must be ordered by CharacterType. The
	/// switch itself goes through the abstract OnPlayerChangeWeapon, so each mode decides how it
	/// happens.
	/// </summary>
	private void EnterRageMode(PlayerController pc)
	{
		// The cast throws InvalidCastException if that slot does not hold a Bull.
		Bull bull = (Bull)pc.characters[(int)PlayerType.CharacterType.Bull];
		// Read before the switch, so it records the character the player had before becoming the
		// Bull.
		bull.PreviousPlayerCharacterType = pc.CurrentPlayerCharacterType;
		OnPlayerChangeWeapon((int)PlayerType.CharacterType.Bull, pc.PlayerID);
	}
	
	public virtual void ResetPlayerPoints()
	{
		XpGathered = 0;
		MuffinsGathered = 0;
		HeightReached = 0f;
	}
	#endregion
	
	#region level setup and runs
	/// <summary>
	/// Entry point once the level's setup object is ready; by default it only does the handover
	/// below.
	/// </summary>
	public virtual void OnLevelSetupReady(LevelSetUp aLevelSetUp)
	{
		InitializeGamePlayController(aLevelSetUp);
	}
	
	// Hands the level's pools, spawn points, emitters and special objects to the controllers.
	protected virtual void InitializeGamePlayController(LevelSetUp aLevelSetUp)
	{
		inst.smallEnemiesPool = aLevelSetUp.smallEnemiesPool;
		inst.bigEnemiesPool = aLevelSetUp.bigEnemiesPool;
		inst.flyingEnemiesPool = aLevelSetUp.flyingEnemiesPool;
		inst.lavaRocksPool = aLevelSetUp.lavaRocksPool;
		inst.enemySpawnPositionsPool = aLevelSetUp.enemySpawnPositionsPool;
		inst.muffinSpawnPositionsPool = aLevelSetUp.muffinSpawnPositionsPool;
		inst.spawnerParticleEmitter = aLevelSetUp.spawnerParticleEmitter;
		inst.spawnerParticleEmitterOnce = aLevelSetUp.spawnerParticleEmitterOnce;
		// The list is created only the first time, so an existing list object is kept across level
		// setups.
		if (inst.activeEnemies == null)
		{
			inst.activeEnemies = new List<EnemyModel>();
		}
		
		gc.InitializePlayerSpawnPositions(aLevelSetUp.playerSpawnPositionsPool);
		gc.MaxEnemiesAtATime = aLevelSetUp.maxEnemiesAtATime;
		
		gc.Diablo = aLevelSetUp.lavaBoss;
		gc.LevelModuleController = aLevelSetUp.levelModuleController;
		gc.DoubleRainbowEffect = aLevelSetUp.doubleRainbow;
		gc.FlamesPitOneShotLeft = aLevelSetUp.flamesPitOneShotLeft;
		gc.FlamesPitOneShotRight = aLevelSetUp.flamesPitOneShotRight;
		gc.SantaIsComingAnime = aLevelSetUp.santaIsComingAnime;
		gc.DoorAnimation = aLevelSetUp.doorAnimation;
		gc.PlayerTeleportPoint = aLevelSetUp.playerTeleportPoint;
		gc.SoundSantaIsComing = aLevelSetUp.soundSantaIsComing;
		gc.SoundDoorSlam = aLevelSetUp.soundDoorSlam;
		gc.ChimneyON = aLevelSetUp.chimneyON;
		gc.ChimneyOFF = aLevelSetUp.chimneyOFF;
		
		// Runs last, after all the pools and spawn positions above are assigned.
		inst.PopulateArrays();
	}
	
	/// <summary>
	/// By default returns the three pools in the order normal, silver, gold.
	/// </summary>
	public virtual List<ObjectPool<MuffinScript>> OnPopulateMuffinsPool(ObjectPool<MuffinScript> normalMuffins, 
		ObjectPool<MuffinScript> silverMuffins, ObjectPool<MuffinScript> goldMuffins)
	{
		return new List<ObjectPool<MuffinScript>> { normalMuffins, silverMuffins, goldMuffins };
	}
	
	// A new run: menus away, counters reset, saved perks applied, players spawned, the HUD shown.
	protected virtual void RestartLevel()
	{
		// Normal time comes first, so the scaled WaitForSeconds delays in the coroutines started
		// below run at normal speed.
		Time.timeScale = 1f;
		
		gc.pauseMenuController.pauseCamera.enabled = false;
		gc.pauseMenuController.mainCameraGrayscaleEffect.enabled = false;
		// The perk menu's choices are written out before InitializePerks runs further down.
		gc.pauseMenuController.WritePerksToPrefs();
		gc.pauseMenuController.HidePerkSelectionMenu();
		gc.currCamera.EnterPauseMenu(false);
		
		ResetPlayerPoints();
		MuffinsGatheredWithoutEnemyDead = 0;
		MuffinsGatheredWithoutEnemyKill = 0;
		// Goes through the setter. With rage mode on and the player not the Bull, this also resets
		// the rage bar to 0.
		KillCount = 0;
		
		InitializePerks();
		DeactivateEnemies();
		// Unity's object check; the boss reference may be empty.
		if (gc.Diablo)
		{
			gc.Diablo.Restart();
		}
		
		// Players spawn over several frames, so the enemy spawning below can start before they are
		// ready.
		StartCoroutine(SpawnPlayersCR());
		
		// Enemies start only if they are not already spawning and no tutorial GUI is showing.
		if (!inst.StartedSpawningEnemies && (!gc.TutorialGUIManager || !gc.TutorialGUIManager.ShowingGUI))
		{
			StartSpawningEnemies();
		}
		
		// Stopping the fade by name before starting it again keeps only one fade running; true is
		// passed as its argument.
		gc.musicManager.StopCoroutine("FadeGameplayMusic");
		gc.musicManager.StartCoroutine("FadeGameplayMusic", true);
	}
	
	/// <summary>
	/// Each step waits for the one before it, so the HUD is shown only after InitPlayers has
	/// finished.
	/// </summary>
	private IEnumerator SpawnPlayersCR()
	{
		yield return StartCoroutine(WaitToLoadPlayersCoroutine());
		yield return StartCoroutine(InitPlayers());
		
		gc.ShowGamePlayGUI(true);
	}
	
	public void StartSpawningMuffins()
	{
		// The previous muffin is hidden and the spawn point cleared before SpawnFirstMuffin picks
		// a new one.
		inst.HideLastSpawnedMuffin();
		inst.CurrentMuffinSpawnPoint = null;
		
		StartCoroutine(SpawnFirstMuffin());
	}
	
	protected void InitializeMusicManager()
	{
		// Any running fade is stopped first so it does not act on the music that is about to
		// start.
		gc.musicManager.StopCoroutine("FadeGameplayMusic");
		gc.musicManager.StartMusic();
	}
	#endregion
	
	#region pause and resume
	public virtual void OnResumeGamePrepare()
	{
		// Started on gc, so the countdown is tied to that component's lifetime rather than this
		// one's.
		gc.StartCoroutine(gc.CountDownAndStartGame());
	}
	
	public virtual void OnRestoreTimeScale()
	{
		Time.timeScale = 1f;
		
		// Control goes back only to a player who is alive and not stunned.
		if (gc.playerController.Alive && !gc.playerController.Stunned)
		{
			gc.playerController.controllable = true;
		}
	}
	
	public virtual void ResetInGameMuffinCount()
	{
		gc.inGameMuffinCount.SetText(GetMuffinCountText(), true);
	}
	
	public void OnPopUpHideOnClickClicked(object sender, EventArgs args)
	{
		gc.popUpSystem.HidePopUpMessage();
	}
	
	public virtual void OnButtonBackToMenuFromGCPressed()
	{
		OnButtonBackToMenuPressed();
	}
	#endregion
	
	#region prefs
	public virtual void OnWritePerksToPrefs(string perkKey, int value)
	{
		prefsKeeper.SetValueCSPM(perkKey, value);
	}
	
	public virtual void OnCharacterLevelUpdate(int characterType, int level)
	{
		// The key is the enum name, so a Bull level is saved under "Bull". The players are then
		// refreshed through UpdateCharacterLevels.
		prefsKeeper.SetValueCSPM(((PlayerType.CharacterType)characterType).ToString(), level);
		UpdateCharacterLevels(gc.playerController);
	}
	
	// Only the network modes have a remote player to tell about unlocked levels.
	public virtual void OnUpdateRemoteLevelStatus(string levelKey, int value)
	{
	}
	
	protected void AchievementsCheck()
	{
		AchievementManager.AchTotalMuffinsCollected(prefsKeeper.MuffinCount);
	}
	#endregion
	
	#region prestige
	public string CurrentPrestigeModeTitle()
	{
		return PrestigeModeTitle(gc.playerController.PrestigeModeLevel);
	}
	
	protected string NextPrestigeModeTitle()
	{
		// Capped at EMPEROR, so a player already at EMPEROR gets EMPEROR again as the next title.
		return PrestigeModeTitle(Mathf.Min(gc.playerController.PrestigeModeLevel + 1, (int)GConst.PRESTIGE_MODE_TYPES.EMPEROR));
	}
	
	private string PrestigeModeTitle(int prestigeMode)
	{
		switch (prestigeMode)
		{
		case (int)GConst.PRESTIGE_MODE_TYPES.PRINCE:
			return Language.Instance.GetText("PRINCE");
		case (int)GConst.PRESTIGE_MODE_TYPES.KING:
			return Language.Instance.GetText("KING");
		case (int)GConst.PRESTIGE_MODE_TYPES.DARK_LORD:
			return Language.Instance.GetText("DARK_LORD");
		case (int)GConst.PRESTIGE_MODE_TYPES.EMPEROR:
			return Language.Instance.GetText("EMPEROR");
		}
		// Any value not listed above gets the CHARACTER_NAME_0 text.
		return Language.Instance.GetText("CHARACTER_NAME_0");
	}
	#endregion
	
	#region christmas level
	public virtual void OnPlayerCollectedGift(PlayerController pc, SantaGiftScript gift)
	{
		// Only a gift that has not been picked up yet counts as touched.
		if (!gift.PickedUp)
		{
			OnPlayerTouchedGift(pc, gift);
		}
	}
	
	public virtual void OnPlayerDeliveredGift(PlayerController pc, SantaGiftScript gift)
	{
		if (pc && gift.PickedUp)
		{
			// A delivered gift is scored as a muffin, which the call requires SantaGiftScript to
			// be a MuffinScript to compile.
			OnPlayerTouchedMuffin(pc, gift);
		}
	}
	
	protected void ChangeChimneyState(bool on)
	{
		// Either chimney object may be absent. Passing true shows ON and hides OFF.
		if (gc.ChimneyON)
		{
			gc.ChimneyON.SetActive(on);
		}
		if (gc.ChimneyOFF)
		{
			gc.ChimneyOFF.SetActive(!on);
		}
	}
	
	// The chimney flashes when a gift is picked up and then stays lit until the gift is delivered.
	protected IEnumerator BlinkLights()
	{
		// Three blinks of 0.25 s on and 0.25 s off take 1.5 s of scaled time.
		for (int i = 0; i < 3; i++)
		{
			ChangeChimneyState(true);
			yield return new WaitForSeconds(0.25f);
			ChangeChimneyState(false);
			yield return new WaitForSeconds(0.25f);
		}
		ChangeChimneyState(true);
	}
	
	protected IEnumerator PlaySoundDelayed(float delay, AudioClip clip, Vector3 position)
	{
		// The delay runs in scaled time, so it stalls while timeScale is 0.
		yield return new WaitForSeconds(delay);
		AudioUtils.PlayClipAtPoint(clip, position);
	}
	#endregion
	
	#region what each mode decides
	public abstract void OnGodModeTimer(PlayerController player);
	public virtual void OnEnemyInRageMode(int enemyType, int poolIndex) { }
	public virtual void OnMuffinFallThroughHole(MuffinScript muffinScript) { }
	public abstract void OnPlayerChangeWeapon(int newCharacterType, int playerID);
	public virtual void OnPlayerStun(int playerID) { }
	public abstract void OnFinishedUpdatingXPBar(PauseMenuController pauseMenuController, int displayPlayerLevel);
	public abstract void OnPumpkinHitCollider(Pumpkin pumpkin, float p);
	public abstract void ShowPerkSelectionMenu();
	public abstract void OnPlayerDied(PlayerController aPC);
	public abstract void OnEnemyDeactivated(EnemyModel enemyModel);
	public abstract void OnEnemyReceivedFatalDamage(EnemyModel enemyModel, WeaponTable.AttackInfo sendData);
	public abstract void OnEnemyHitCollider(EnemyModel enemyModel, int newDir);
	public abstract void OnInstantiatorSpawnedEnemy(int enemyType, int enemyPoolIndex, int spawnPointIndex, bool angryEnemy);
	public abstract void OnNetworkSyncScriptAwake(MonoBehaviour networkPlayerSync);
	public virtual void OnMineExploded(PlayerController ownerID, int PoolIndex) { }
	public abstract void OnPlayerHitByEnemy(EnemyModel aEnemy, PlayerController aPC);
	public abstract void UpdateInGameMuffinCount();
	public abstract void OnPlayerTouchedMuffin(PlayerController aPC, MuffinScript aMuffin);
	public abstract void OnPlayerTurnEdgesRedForImmunity(float injuryImmunityTime, int playerId);
	public abstract void OnButtonForceDisconnectPressed(object sender, EventArgs ea);
	public abstract void OnLavaBossKilled();
	public abstract void OnButtonRestartPressed();
	protected abstract IEnumerator WaitToLoadPlayersCoroutine();
	public abstract void InitializePerks();
	protected abstract IEnumerator InitPlayers();
	protected abstract void DeactivateEnemies();
	public abstract Vector3 GetValidMuffinSpawnPosition();
	protected abstract IEnumerator SpawnFirstMuffin();
	public abstract void OnPlayerFallThroughHole(PlayerController aPlayerController, Vector3 respawnPosition);
	public abstract void OnEnemyKilled(bool mustDeactivate, PlayerController pc, EnemyModel aEnemy);
	public abstract void OnPlayerShootHeavyWeapon(PlayerController aPlayer, Vector2 shakeData);
	public abstract void OnShakeCameraVertical(PlayerController aPlayer, Vector2 shakeData);
	public abstract void OnFreezeEnemy(EnemyModel enemy, float frostLength, PlayerController owner);
	public abstract void OnSpawnIceWall(Vector3 position, int characterLvl, PlayerController owner);
	public abstract void StartSpawningEnemies();
	public abstract void ShowGUI();
	/// <summary>
	/// playerID defaults to 0 for callers that do not pass one.
	/// </summary>
	public abstract void ChangeGameSpeed(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk, int playerID = 0);
	protected abstract IEnumerator ChangeGameSpeedCR(float slowdownTime, float enemySlowSpeed, bool slowedDownByPerk);
	public abstract void OnButtonPausePressed(System.Object sender, EventArgs ea);
	public abstract void OnEnemyFallThroughHole(EnemyModel aEnemy);
	public abstract void ReadyToStartLevel();
	public abstract void OnPlayerControllerSurvivedFire(PlayerController aPlayerController, Vector3 respawnPosition);
	public abstract void SpawnLevelModule();
	public abstract void OnCharacterUpgradeMenuPressed(PauseMenuController pauseMenuController);
	public abstract void OnPlayerHasAwaken(PlayerController playerController);
	protected abstract string GetMuffinCountText();
	public abstract void OnButtonBackToMenuPressed();
	public abstract void OnBananaHitPlayer(PlayerController playerController, BoomerangScript boomerangScript);
	public abstract void OnPumkinHitPlayer(PlayerController playerController, Pumpkin pumpkinScript);
	public abstract void OnHidePopUpMessage(PopUpSystem popUpSystem);
	public abstract void OnbuttonQuitYesPressed(object sender, EventArgs ea);
	public abstract void OnFlyEnabled(EnemyFlying enemyFlying);
	public abstract void UpdateCharacterLevels(PlayerController playerController);
	public abstract void OnUpdateRageProgressBar(float value, Bull aBull);
	public abstract IEnumerator OnBlinkOneRound(Bull bull, float blinkLength);
	public abstract bool ShouldNOTSpawnNewEnemies();
	public abstract void OnLavaBallExplode(EnemyLavaBall enemyLavaBall);
	public abstract void OnPlayerEnterPortal(PlayerController pc, Portal portal);
	public abstract void OnPlayerEnterChimney(PlayerController pc);
	public abstract void OnPlayerTouchedGift(PlayerController aPc, SantaGiftScript gift);
	public abstract bool IsPlayerInSuddenDeathZone();
	#endregion
}
