/*
 * Owns the pooled objects for a level (muffins, enemies, hit effects, ice, score texts) and hands
 * them out through small Spawn methods. It also runs the coroutine loop that paces enemy
 * formations. Awake registers the instance and builds the formation manager from formationsTree.
 * PopulateArrays must run before any spawn call, because it creates every pool from its holder
 * transform and fills enemyPools and muffinPools. SpawnEnemiesCR waits for room under an enemy
 * cap, plays one formation through SpawnEnemyFormation, then waits a gap that depends on
 * difficulty. Each picked enemy is reported to the gameplay handler, while SpawnEnemySimple places
 * an enemy and records it in activeEnemies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Instantiator : MonoBehaviour {
	/// <summary>
	/// One of three caps that SpawnEnemiesCR combines with Mathf.Min, so with the default of 1 no
	/// more than one enemy is active at a time, whatever the other caps allow.
	/// </summary>
	public int debugMaxEnemiesOnScreen=1;
	
    /// <summary>
    /// Each Transform/ObjectPool pair works the same way: the Transform is the holder passed to the
    /// ObjectPool constructor in PopulateArrays, and the pool field stays unset until that call.
    /// </summary>
    public Transform normalMuffinsPool;
    public ObjectPool<MuffinScript> normalMuffins;
    public Transform silverMuffinsPool;
    public ObjectPool<MuffinScript> silverMuffins;
    public Transform goldMuffinsPool;
    public ObjectPool<MuffinScript> goldMuffins;
	public Transform groundFlamesPool;
	public ObjectPool<GroundFlames> groundFlames;
	public Transform pandaSlamSmokePool;
	public ObjectPool<ParticleEmitter> pandaSlamSmokes;
	
	public Transform pumpkinExplosionsPool;
	public ObjectPool<ParticleSystemActivator> pumpkinExplosions;
	public Transform eggExplosionsPool;
	public ObjectPool<ParticleSystemActivator> eggExplosions;
	public Transform enemyImpactsSmallPool;
	public ObjectPool<ParticleSystemActivator> enemyImpactsSmall;
	public Transform enemyImpactsLargePool;
	public ObjectPool<ParticleSystemActivator> enemyImpactsLarge;
	public Transform starsSparksLargePool;
	public ObjectPool<ParticleSystemActivator> starsSparksLarge;
	public Transform electricitySparksLargePool;
	public ObjectPool<ParticleSystemActivator> electricitySparksLarge;
	public Transform unicornPoopExplosionsPool;
	public ObjectPool<ParticleSystemActivator> unicornPoopExplosions;
	public Transform CrackingIce4SmallEnemiesPool;
	public ObjectPool<Transform> crackingIce4SmallEnemies;
	public Transform CrackingIce4LargeEnemiesPool;
	public ObjectPool<Transform> crackingIce4LargeEnemies;
	public Transform CrackingIceWallPool;
	public ObjectPool<Transform> crackingIce4Walls;
	public Transform rainbowTrailsPool;
	/// <summary>
	/// Private, unlike its neighbours, and only created at the very end of PopulateArrays.
	/// </summary>
	private ObjectPool<Transform> rainbowTrails;

    public Transform stickyArrowsPool;
    public ObjectPool<StickyArrow> stickyArrows;
    public Transform stickyShurikensPool;
    public ObjectPool<StickyArrow> stickyShurikens;
    public Transform blackHolesPool;
    public ObjectPool<BlackHole> blackHoles;
    public Transform stickyFireTrailsPool;
    public ObjectPool<StickyFireTrails> stickyFireTrails;

    public Transform scoreTextsPool;
    public ObjectPool<Score3DText> score3DTexts;
    public Transform floatingTextsPool;
    public ObjectPool<Score3DText> floatingTexts;

	/// <summary>
	/// These two emitters are reused directly rather than pooled, so SpawnStarsHitEffect clears
	/// their old particles before every reuse.
	/// </summary>
	public ParticleEmitter starsHitL;
	public ParticleEmitter starsHitR;

    public float debugInitialDifficulty;

    /// <summary>
    /// These holders are hidden from the inspector, so they must be assigned before PopulateArrays
    /// reads them. lavaRocksPool may stay unset, which leaves out the lava rock pool.
    /// </summary>
    [HideInInspector]
    public Transform smallEnemiesPool;
    [HideInInspector]
    public Transform bigEnemiesPool;
    [HideInInspector]
    public Transform flyingEnemiesPool;
    [HideInInspector]
    public Transform lavaRocksPool;
    [HideInInspector]
    public Transform muffinSpawnPositionsPool;
    [HideInInspector]
    public Transform enemySpawnPositionsPool;

    /// <summary>
    /// Created on first entry to SpawnEnemiesCR and appended to by SpawnEnemySimple. Its Count is
    /// what holds back the spawn loop.
    /// </summary>
    public List<EnemyModel> activeEnemies;
    private ObjectPool<EnemyModel> smallEnemies;
    private ObjectPool<EnemyModel> bigEnemies;
    private ObjectPool<EnemyModel> flyingEnemies;
    private ObjectPool<EnemyModel> lavaRocks;
    public ObjectPool<Transform> muffinIllegalSpawnPositions;
    public ObjectPool<MuffinSpawnPoint> muffinSpawnPositions;
    public ObjectPool<Transform> enemySpawnPositions;

    [HideInInspector]
    public ParticleEmitter[] spawnerParticleEmitter = new ParticleEmitter[2];
    [HideInInspector]
    public ParticleEmitter[] spawnerParticleEmitterOnce = new ParticleEmitter[2];

    /// <summary>
    /// Starts far in the past so that the first ground flame always passes the 0.2 second throttle.
    /// </summary>
    private float timeLastGroundFlameWasInstantiated = -1000f;

    private static Instantiator singleInstance = null;
    /// <summary>
    /// Logs an error when no Instantiator has woken yet, but still returns null, so callers get a
    /// null reference rather than an exception here.
    /// </summary>
    public static Instantiator Instance
    {
        get
        {
            if (singleInstance == null)
            {
                DebugMuffin.LogError("There must be at least 1 instantiator in tha house");
            }
            return singleInstance;
        }
    }

	private bool shouldSpawnBirds = true;
	/// <summary>
	/// Becomes true once SpawnEnemiesCR starts, and nothing in this class sets it back to false.
	/// </summary>
	public bool StartedSpawningEnemies{
		get{return startedSpawningEnemies;}
	}

	/// <summary>
	/// Write-only. Setting it true makes SpawnEnemyFormation stop mid-formation, and makes
	/// SpawnEnemiesCR skip the post-formation gap. The next loop pass clears it after recomputing
	/// difficulty and waiting.
	/// </summary>
	public bool ResetEnemySpawner{
		set{resetEnemySpawner = value;}
	}

    /// <summary>
    /// The most recently woken Instantiator wins the static slot. formationsTree has to be filled
    /// in the inspector already, because the formation manager is built here.
    /// </summary>
    private void Awake() {
        singleInstance = this;
        enemyFormationManager = CreateManagerFromTree(formationsTree);
    }

    [RPC]
    void SetUnityNetworkViewRPC(int enemyType, int poolIndex, NetworkViewID aViewID) {
        EnemyModel em = enemyPools[enemyType][poolIndex];
        if (em && em.networkView) {
            em.networkView.viewID = aViewID;
        }
    }

    /// <summary>
    /// Only the server allocates ids, one per enemy that carries a NetworkView. RPCMode.All sends
    /// each id to every peer, the server included, so all machines assign the same id to the same
    /// pooled enemy.
    /// </summary>
    public void SetNetworkViewIDOnAllEnemies() {
        if (Network.isServer) {
            NetworkView enemyNetworkView;
            foreach (ObjectPool<EnemyModel> enemyList in enemyPools) {
                foreach (EnemyModel em in enemyList.Items) {
                    enemyNetworkView = em.GetComponent<NetworkView>();
                    if (enemyNetworkView != null) {
                        NetworkViewID viewID = Network.AllocateViewID();
                        networkView.RPC("SetUnityNetworkViewRPC", RPCMode.All, em.EnemyType(),em.PoolIndex, viewID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tiers with no formations are skipped, and each remaining tier is registered under its array
    /// index i rather than its difficulty field. An empty tier 1 therefore leaves a gap between
    /// pools 0 and 2.
    /// </summary>
    FormationManager CreateManagerFromTree(FormationPool[] formationsTree) {
        FormationManager formationManager = new FormationManager();
        for (int i = 0; i < formationsTree.Length; i++) {
            if (formationsTree[i].formations.Count > 0) {
                EnemyFormationPool formationPool = new EnemyFormationPool();
                foreach (Formation formation in formationsTree[i].formations) {
                    formationPool.AddFormation(FormationMaker(formation.formationArray));
                }
                formationPool.SetTimeoutBetweenFormations(formationsTree[i].timeBetweenFormations);
                formationManager.AddPool(formationPool, i);
            }
        }
        return formationManager;
    }

    /// <summary>
    /// Reads the flat array three values at a time. The first two values are truncated to int and
    /// the third is passed as a float, so {0,1,0.5, 2,0,-1} yields two elements. The length must be
    /// a multiple of three, or data[i + 1] or data[i + 2] runs past the end.
    /// </summary>
    public static EnemyFormation FormationMaker(float[] data) {

        int i = 0;
        EnemyFormation ef = new EnemyFormation();
        for (; i < data.Length; i = i + 3) {
            EnemyFormationElement efe = new EnemyFormationElement((int)(data[i]), (int)(data[i + 1]), data[i + 2]);
            ef.AddGroup(efe);
        }
        return ef;
    }


    /// <summary>
    /// Builds every pool from its holder. The order of enemyPools fixes the enemy type numbers used
    /// elsewhere: 0 small, 1 big, 2 flying, and 3 lava rocks when present. SpawnEnemyFormation
    /// relies on type 2, and SpawnLavaBall relies on type 3.
    /// </summary>
    public void PopulateArrays() {
       
		smallEnemies = new ObjectPool<EnemyModel>(smallEnemiesPool);
		bigEnemies = new ObjectPool<EnemyModel>(bigEnemiesPool);
		flyingEnemies = new ObjectPool<EnemyModel>(flyingEnemiesPool);
		enemySpawnPositions = new ObjectPool<Transform>(enemySpawnPositionsPool);
		muffinSpawnPositions = new ObjectPool<MuffinSpawnPoint>(muffinSpawnPositionsPool);
	    normalMuffins = new ObjectPool<MuffinScript>(normalMuffinsPool);
	    goldMuffins = new ObjectPool<MuffinScript>(goldMuffinsPool);
	    silverMuffins = new ObjectPool<MuffinScript>(silverMuffinsPool);
		eggExplosions = new ObjectPool<ParticleSystemActivator>(eggExplosionsPool);
		pumpkinExplosions = new ObjectPool<ParticleSystemActivator>(pumpkinExplosionsPool);
		pandaSlamSmokes = new ObjectPool<ParticleEmitter>(pandaSlamSmokePool);
		crackingIce4SmallEnemies = new ObjectPool<Transform>(CrackingIce4SmallEnemiesPool);
		crackingIce4LargeEnemies = new ObjectPool<Transform>(CrackingIce4LargeEnemiesPool);
		crackingIce4Walls = new ObjectPool<Transform>(CrackingIceWallPool);
		groundFlames = new ObjectPool<GroundFlames>(groundFlamesPool);
		enemyImpactsSmall = new ObjectPool<ParticleSystemActivator>(enemyImpactsSmallPool);
		enemyImpactsLarge = new ObjectPool<ParticleSystemActivator>(enemyImpactsLargePool);
		starsSparksLarge = new ObjectPool<ParticleSystemActivator>(starsSparksLargePool);
		electricitySparksLarge = new ObjectPool<ParticleSystemActivator>(electricitySparksLargePool);
		unicornPoopExplosions = new ObjectPool<ParticleSystemActivator>(unicornPoopExplosionsPool);

        stickyArrows = new ObjectPool<StickyArrow>(stickyArrowsPool);
        stickyShurikens = new ObjectPool<StickyArrow>(stickyShurikensPool);
        blackHoles = new ObjectPool<BlackHole>(blackHolesPool);
        stickyFireTrails = new ObjectPool<StickyFireTrails>(stickyFireTrailsPool);


        score3DTexts = new ObjectPool<Score3DText>(scoreTextsPool);
        floatingTexts = new ObjectPool<Score3DText>(floatingTextsPool);
		
		// The lava rock pool is optional. Without it enemyPools has only three entries, and
		// SpawnLavaBall logs an error instead of spawning.
		if(lavaRocksPool){
			lavaRocks = new ObjectPool<EnemyModel>(lavaRocksPool);
			enemyPools = new List<ObjectPool<EnemyModel>>{smallEnemies,bigEnemies,flyingEnemies, lavaRocks, };

		}
		else{
            enemyPools = new List<ObjectPool<EnemyModel>> { smallEnemies, bigEnemies, flyingEnemies };
		}
		
	    // The handler decides the contents and order of muffinPools, and every muffinType index in
	    // this class is an index into the list it returns.
	    muffinPools = GamePlayController.Handler.OnPopulateMuffinsPool(normalMuffins, silverMuffins, goldMuffins);

		rainbowTrails = new ObjectPool<Transform>(rainbowTrailsPool);
    }

	public void SpawnStickyArrow(Transform targetEnemy, Transform fullArrowBeforeImpact, Material arrowBeforeImpactMaterial) {
	    // Takes whatever object the pool hands out next; positioning and material are left to
	    // StickyArrow.SpawnArrow.
	    StickyArrow arrowToSpawn = stickyArrows.GetNextObject();
        arrowToSpawn.SpawnArrow(targetEnemy, fullArrowBeforeImpact, arrowBeforeImpactMaterial);
    }

    public void SpawnBlackHole(Vector3 position, float scaleValue, Material newMaterial) {
        // Position, scale and material are set before SetActive, so the hole appears already
        // configured.
        BlackHole blackHoleToSpawn = blackHoles.GetNextObject();
        blackHoleToSpawn.transform.position = position;
        blackHoleToSpawn.transform.localScale = Vector3.one * scaleValue;
        blackHoleToSpawn.SetMaterial(newMaterial);
        blackHoleToSpawn.gameObject.SetActive(true);
    }

    public void SpawnFloatingText(Vector3 position, string textString) {
        Score3DText textToActivate = floatingTexts.GetNextObject();
        textToActivate.transform.position = position;
        textToActivate.SetText(textString);
        textToActivate.gameObject.SetActive(true);
    }

	public void SpawnScoreText(Vector3 position, int scoreValue) {
		// A level XP multiplier below 1 scales the score and rounds up, for example 25 × 0.5 =
		// 12.5 becomes 13. Multipliers of 1 or more leave the value unchanged.
		if(GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier < 1) {
			scoreValue = (int)Mathf.Ceil(scoreValue * GConst.levelInfo[(GConst.Level)GamePlayController.Instance.LEVEL_ACTUALLY_LOADED].difficultyXPMultiplier);
		}
		Score3DText textToActivate = score3DTexts.GetNextObject();
        textToActivate.transform.position = position;
        textToActivate.SetTextValue(scoreValue);
        textToActivate.gameObject.SetActive(true);
	}

    public void SpawnFireTrail(Transform enemyToFollow, float yCenter) {
        // The trail is activated before its spawnOffset is changed. Only the y value is replaced
        // with yCenter, and the prefab's x and z are kept.
        StickyFireTrails fireToActivate = stickyFireTrails.GetNextObject();
        fireToActivate.transform.position = enemyToFollow.position;
        fireToActivate.gameObject.SetActive(true);
        fireToActivate.spawnOffset = new Vector3(fireToActivate.spawnOffset.x, yCenter, fireToActivate.spawnOffset.z);
        fireToActivate.SpawnFireEffect(enemyToFollow);
    }

    public void SpawnStickyShuriken(Transform targetEnemy, Transform fullArrowBeforeImpact, Material shurikenBeforeImpactMaterial) {
        StickyArrow shurikenToSpawn = stickyShurikens.GetNextObject();
        shurikenToSpawn.SpawnArrow(targetEnemy, fullArrowBeforeImpact, shurikenBeforeImpactMaterial);
    }

    public void SpawnGroundFlame( Vector3 spawnPosition, PlayerController flamesOwner) {
        // Uses real time, which ignores Time.timeScale. With the last flame at 10.0 s, a call at
        // 10.15 s fails the test and is dropped, not queued, while a call at 10.25 s spawns.
        if (Time.realtimeSinceStartup - 0.2f > timeLastGroundFlameWasInstantiated) {
	        timeLastGroundFlameWasInstantiated = Time.realtimeSinceStartup;
	        GroundFlames flames = groundFlames.GetNextObject();
	        flames.transform.position = spawnPosition;
	        flames.SetOwner(flamesOwner);
	        flames.gameObject.SetActive(true);
	        flames.Activate();
        }

    }

    /// <summary>
    /// Each case below maps to its own pool, and EnemyImpactSmall reaches enemyImpactsSmall through
    /// the default branch.
    /// </summary>
    public enum ParticleSpawnType {EnemyImpactSmall, EnemyImpactLarge, UnicornPoopExplosion, EggExplosion, StarsSparksLarge, ElectricitySparks, PumpkinExplosion}
	public void SpawnParticleEffect( Vector3 spawnPosition, ParticleSpawnType particleSpawnType, float scaleValue = 1) {
		ParticleSystemActivator particleEffect;
        switch(particleSpawnType) {
            case ParticleSpawnType.EggExplosion: {
                particleEffect = eggExplosions.GetNextObject();
                break;
            }
            case ParticleSpawnType.EnemyImpactLarge: {
                particleEffect = enemyImpactsLarge.GetNextObject();
                break;
            }
            case ParticleSpawnType.StarsSparksLarge: {
                particleEffect = starsSparksLarge.GetNextObject();
                break;
            }
            case ParticleSpawnType.ElectricitySparks: {
                particleEffect = electricitySparksLarge.GetNextObject();
                break;
            }
            case ParticleSpawnType.UnicornPoopExplosion: {
                particleEffect = unicornPoopExplosions.GetNextObject();
                break;
            }
			case ParticleSpawnType.PumpkinExplosion: {
                particleEffect = pumpkinExplosions.GetNextObject();
                break;
            }
            default: {
                particleEffect = enemyImpactsSmall.GetNextObject();
                break;
            }

		}
        // A scale of exactly 1 leaves the transform's current scale as it is, so an object reused
        // after an earlier scaled call keeps that earlier scale.
        if (particleEffect != null) {
            particleEffect.transform.position = spawnPosition;
            if (scaleValue != 1) {
                particleEffect.transform.localScale = Vector3.one * scaleValue;
            }
            particleEffect.gameObject.SetActive(true);
            particleEffect.Activate();
        }
	}

	public void SpawnPandaSlamSmoke(Vector3 spawnPosition, float emission, float energy, float minSize, float maxSize, Color dustColor) {
		// Emission is set to a range of ±0.1 around the requested value, and energy is pinned to
		// one value. The colour goes to the material's _TintColor, and Emit runs only after
		// activation.
		ParticleEmitter dust = pandaSlamSmokes.GetNextObject();
        dust.minEmission = emission -0.1f;
        dust.maxEmission = emission + 0.1f;
        dust.minEnergy = energy;
        dust.maxEnergy = energy;
        dust.minSize = minSize;
        dust.maxSize = maxSize;
        dust.transform.position = spawnPosition;
        dust.renderer.material.SetColor("_TintColor", dustColor);
        dust.gameObject.SetActive(true);
		dust.Emit();
	}
	
	
	/// <summary>
	/// Hides the muffin stored by the most recent SpawnMuffin call, whichever overload made it.
	/// </summary>
	public void HideLastSpawnedMuffin(){
        if (lastSpawnedMuffin) {
            lastSpawnedMuffin.gameObject.SetActive(false);
        }
    }


    private MuffinScript lastSpawnedMuffin;

    /// <summary>
    /// Picks a specific muffin by pool and index, not the next free one. Deactivating it first,
    /// then reactivating, makes Unity's disable and enable callbacks run even if the muffin was
    /// already showing. ObjectDrop is re-enabled each time.
    /// </summary>
    public MuffinScript SpawnMuffin(int muffinType, int muffinIndex, float x, float y, float z) {
        lastSpawnedMuffin = muffinPools[muffinType][muffinIndex];
        lastSpawnedMuffin.gameObject.SetActive(false);
		lastSpawnedMuffin.GetComponent<ObjectDrop>().enabled = true;
        lastSpawnedMuffin.transform.position = new Vector3(x, y, z);
        lastSpawnedMuffin.transform.rotation = Quaternion.identity;
        lastSpawnedMuffin.gameObject.SetActive(true);
        return lastSpawnedMuffin;
    }

    /// <summary>
    /// spawnPointIndex indexes muffinSpawnPositions.Items, and the matching MuffinSpawnPoint is
    /// stored on the muffin after the base overload has placed it.
    /// </summary>
    public MuffinScript SpawnMuffin(int muffinType, int muffinIndex, float x, float y, float z, int spawnPointIndex) {
        MuffinScript muffinTemp = SpawnMuffin(muffinType, muffinIndex, x, y, z);
        muffinTemp.SpawnPoint = muffinSpawnPositions.Items[spawnPointIndex];
        return muffinTemp;
    }

    /// <summary>
    /// Only the first muffin of pools 0 and 1 is compared. Any controller that does not own pool
    /// 0's muffin gets pool 1's, even one that owns neither.
    /// </summary>
    public MuffinScript GetMuffinForPlayerController(PlayerController pc) {
        if (muffinPools[0][0].Owner == pc) {
            return muffinPools[0][0];
        } else {
            return muffinPools[1][0];
        }
    }
    public MuffinScript GetMuffinForOtherPlayerController(PlayerController pc) {
        if (muffinPools[0][0].Owner == pc) {
            return muffinPools[1][0];
        } else {
            return muffinPools[0][0];
        }
    }

    /// <summary>
    /// Same test as above, so the result is 0 only for the owner of pool 0's first muffin, and 1
    /// for every other controller.
    /// </summary>
    public int GetMuffinTypeForPlayerController(PlayerController pc) {
        if (muffinPools[0][0].Owner == pc) {
            return 0;
        } else {
            return 1;
        }
    }

    /// <summary>
    /// A negative index means no muffin and is ignored. Only pool 0 is ever searched.
    /// </summary>
    public void DeactivateMuffin(int muffinToDeactivate) {
        if (muffinToDeactivate >= 0) {
            MuffinScript muffinTemp = muffinPools[0][muffinToDeactivate];
            muffinTemp.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only the first muffin of the chosen pool gets the owner, matching the [0] lookups in the
    /// owner queries above.
    /// </summary>
    public void SetMuffinOwner(PlayerController pc, int muffinType) {
        muffinPools[muffinType][0].Owner = pc;
    }

    /// <summary>
    /// The same colour is passed for both colour arguments.
    /// </summary>
    public void SetMuffinColor(Color color, int muffinType) {
        muffinPools[muffinType][0].SetMuffinColor(color, color);
    }

    private MuffinSpawnPoint currentMuffinSpawnPoint;
    private MuffinSpawnPoint currentMuffinSpawnPointType1;

    public MuffinSpawnPoint CurrentMuffinSpawnPoint {
        get { return currentMuffinSpawnPoint; }
        set { currentMuffinSpawnPoint = value; }
    }

    public MuffinSpawnPoint CurrentMuffinSpawnPointType1 {
        get { return currentMuffinSpawnPointType1; }
        set { currentMuffinSpawnPointType1 = value; }
    }


	[System.Serializable]
	public class FormationPool {
		public int difficulty;
		public float timeBetweenFormations;
		public List<Formation> formations;
	}

    public FormationPool[] formationsTree;
    FormationManager enemyFormationManager;

    [System.Serializable]
    public class Formation {
        public float[] formationArray;
        public Formation(float[] array) {
            formationArray = array;
        }
    }

    private float reffDistance;

    private float muffinSpawnpointRadius;

	public List<ObjectPool<EnemyModel>> enemyPools;
	public List<ObjectPool<MuffinScript>> muffinPools;
	private bool startedSpawningEnemies;

	private bool resetEnemySpawner;


	/// <summary>
	/// Runs until the coroutine is stopped. The active enemy cap is the smallest of the debug cap,
	/// the caller's cap and the per-difficulty table. For example, caps of 1, 6 and 4 allow one
	/// enemy at a time. Difficulty and the averages are read from MuffinsGatheredToChangeFormation
	/// at the top of each pass.
	/// </summary>
	public IEnumerator SpawnEnemiesCR(int maxEnemiesAtATime, float levelInitialWait) {
        startedSpawningEnemies = true;
        if (activeEnemies == null) {
            activeEnemies = new List<EnemyModel>();
        }

        yield return new WaitForSeconds(levelInitialWait);

        while (true) {
            DebugConsole.Log("Spawning Enemies CR Looping");
            int difficulty = DifficultyManager.GetCurrentDifficulty(GamePlayController.Handler.MuffinsGatheredToChangeFormation);
            float maxEnemiesOnScreenPerDifficulty = GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY[difficulty];
            float averageEnemiesPerFormations = enemyFormationManager.GetAverageEnemiesPerDifficultyFormations(difficulty);
			
            // Checks once per frame until an enemy slot is free.
            while (activeEnemies.Count >=Mathf.Min(debugMaxEnemiesOnScreen,maxEnemiesAtATime,maxEnemiesOnScreenPerDifficulty)) {
                //we don t want to spam the enemies 
                yield return null;
            }
            // After a reset, difficulty is recomputed from MuffinsGathered instead. The loop then
            // waits, frame by frame, while the handler forbids spawning, and repeats the initial
            // wait.
            if (resetEnemySpawner) {
                difficulty = DifficultyManager.GetCurrentDifficulty(GamePlayController.Handler.MuffinsGathered);
                resetEnemySpawner = false;
                while(GamePlayController.Handler.ShouldNOTSpawnNewEnemies()){
                    yield return null;
                }
                yield return new WaitForSeconds(levelInitialWait);
            }
            
            EnemyFormation enemyFormation = enemyFormationManager.GetNextFormation(difficulty);
            
            yield return StartCoroutine(SpawnEnemyFormation(enemyFormation));
            // A reset raised during the formation skips the gap, so the next pass handles it
            // straight away.
            if (!resetEnemySpawner) {
                float averageTimeoutsPerFormations = enemyFormationManager.GetAverageTimeoutsPerDifficultyFormations(difficulty);
                float handicapedPlayerExtraTimeoutBetweenFormations = 0;
                // Only single-player adds the handicap delay on top of the difficulty-based gap.
                if(GamePlayController.Handler is SinglePlayer){
                    handicapedPlayerExtraTimeoutBetweenFormations = DifficultyManager.HandicapTimeBetweenFormations(GamePlayController.Handler.MuffinsGatheredToChangeFormation);
                }
                yield return new WaitForSeconds(DifficultyManager.TimeBetweenFormations(maxEnemiesOnScreenPerDifficulty,
                                                                                         difficulty,
                                                                                         averageEnemiesPerFormations,
                                                                                         averageTimeoutsPerFormations)+handicapedPlayerExtraTimeoutBetweenFormations);
            }
        }
    }

    IEnumerator SpawnEnemyFormation(EnemyFormation enemyFormation) {
        // Pre-roll: with one spawn position, emitter 0 is used. On the Halloween level, both
        // emitters start. Otherwise, emitter 1 starts when the first element uses spawn point 1,
        // and emitter 0 starts for any other point. The initial timeout is skipped when the chosen
        // emitter is missing, except on Halloween, where it always applies.
        if (enemySpawnPositions.Items.Count == 1) {
            if (spawnerParticleEmitter[0]) {
                spawnerParticleEmitter[0].emit = true;
                yield return new WaitForSeconds(DifficultyManager.FORMATION_INITIAL_TIMEOUT);
            }
        } else if (GamePlayController.Instance.HalloweenLevelLoaded) {

            if (spawnerParticleEmitter[1]) {
                spawnerParticleEmitter[1].emit = true;
            }
            if (spawnerParticleEmitter[0]) {
                spawnerParticleEmitter[0].emit = true;
            }
            yield return new WaitForSeconds(DifficultyManager.FORMATION_INITIAL_TIMEOUT);
        
        } else if (enemyFormation.Items.Count > 0) {//just make enabled the spawner on the side we enter
            if (enemyFormation.Items[0].spawnPointIndex == 1) {
                if (spawnerParticleEmitter[1]) {
                    spawnerParticleEmitter[1].emit = true;
                    yield return new WaitForSeconds(DifficultyManager.FORMATION_INITIAL_TIMEOUT);
                }
            } else {
                if (spawnerParticleEmitter[0]) {
                    spawnerParticleEmitter[0].emit = true;
                    yield return new WaitForSeconds(DifficultyManager.FORMATION_INITIAL_TIMEOUT);
                }
            }
        }

        float spawnTimeout = 0;
        // At least one group is always fetched. An element whose spawnTimeout is -1 is still
        // spawned, and then ends the formation.
        while (spawnTimeout != -1) {
            if (resetEnemySpawner) {
                break;
            }
            EnemyFormationElement element = enemyFormation.GetNextGroup();
            EnemyModel enemyToSpawn;
            // When birds are disabled, a flying (type 2) element becomes a random small or big
            // enemy; Random.Range with ints excludes 2.
            if(element.enemyType == 2 && !shouldSpawnBirds){
				int enemyType = Random.Range(0,2);
				enemyToSpawn = enemyPools[enemyType].GetNextObject();
				GamePlayController.Handler.OnInstantiatorSpawnedEnemy(enemyType,enemyToSpawn.PoolIndex, element.spawnPointIndex, false);
				
			}else{
				enemyToSpawn = enemyPools[element.enemyType].GetNextObject();
                GamePlayController.Handler.OnInstantiatorSpawnedEnemy(element.enemyType, enemyToSpawn.PoolIndex, element.spawnPointIndex, false);
			}
            
            spawnTimeout = element.spawnTimeout;
            
            yield return new WaitForSeconds(spawnTimeout);
        }
        // All spawner emitters that exist are switched off again, including after a reset break.
        if (enemySpawnPositions.Items.Count == 1) {
            if (spawnerParticleEmitter[0]) {
                spawnerParticleEmitter[0].emit = false;
            }
        }else{
            if (spawnerParticleEmitter[0]) {
                spawnerParticleEmitter[0].emit = false;
            }
            if (spawnerParticleEmitter[1]) {
                spawnerParticleEmitter[1].emit = false;
            }
        }
    }

    public void SpawnLavaBall() {
        // Type 3 exists only when PopulateArrays found a lavaRocksPool. The rock is always
        // reported at spawn point 1.
        if (enemyPools.Count > 3 && enemyPools[3] != null) {
            EnemyModel enemyToSpawn = enemyPools[3].GetNextObject();//Any enemy is fine
            GamePlayController.Handler.OnInstantiatorSpawnedEnemy(3, enemyToSpawn.PoolIndex, 1, false); //this is an enemy! for this case lavaRock
        } else {
            DebugMuffin.LogError("Lava Rocks Pool not set up in Instantiator");
        }
    }

    /// <summary>
    /// With one spawn position the index is always 0: -1 moves +1, 0 picks a random sign, and
    /// anything else moves -1. With two positions, 0 first becomes ±1 (Mathf.Sign of exactly 0
    /// gives 1). Then -1 maps to index 0 moving +1, and anything else maps to index 1 moving -1.
    /// Outback reverses both directions. For example, 5 gives index 1 and direction -1.
    /// </summary>
    public int GetSpawnPointIndexAndMovementDirection(int spawnPointNumber, out int movementDirection) {
        int spawnPointIndex = 0;
        if (enemySpawnPositions.Items.Count == 1) {
            switch (spawnPointNumber) {
                case -1: {
                    movementDirection = 1;
                    break;
                }
                case 0: {
                    movementDirection = (int)(Mathf.Sign(Random.Range(-1f, 1f)));
                    break;
                }
                default: {
                    movementDirection = -1;
                    break;
                }
            }
        } else {
            if (spawnPointNumber == 0) {
                spawnPointNumber = (int)(Mathf.Sign(Random.Range(-1f, 1f)));
            }
            switch (spawnPointNumber) {
                case -1: {
                    spawnPointIndex = 0;
                    if (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == (int)GConst.Level.Level_Outback) {
                        movementDirection = -1;
                    } else {
                        movementDirection = 1;
                    }
                    break;
                }
                default: {
                    spawnPointIndex = 1;
                    if (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == (int)GConst.Level.Level_Outback) {
                        movementDirection = 1;
                    } else {
                        movementDirection = -1;
                    }
                    break;
                }
            }

        }
        return spawnPointIndex;
    }
    /// <summary>
    /// True in tutorial mode on Meadow, and on Windmill until its unlock key is set. Its one caller
    /// runs it only when Handler is a SinglePlayer.
    /// </summary>
    private bool ShouldSlowDownEnemiesWhenSpawningThem(){
        bool tutorialMode = ((SinglePlayer)GamePlayController.Instance.eventsHandler).TutorialMode;
        //if first level pls
        if (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == (int)GConst.Level.Level_Meadow && tutorialMode) {
           return true;
        }
        //if level windmill and not unlocked yet
        if (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == (int)GConst.Level.Level_Windmill) {
            if (!GamePlayController.Instance.PrefKeeper.GetLevelUnlock("LevelUnlocked" + GConst.levelInfo[GConst.Level.Level_Windmill].sceneName)) {
                return true;
            }
        }
        
        return false;
    }
    /// <summary>
    /// Acts only on an inactive enemy. It resets rotation and scale, then moves the enemy to the
    /// spawn position. Activation comes before RefreshEnemyAnimationSpeed. In the slowed
    /// single-player cases the initial speed is replaced by a multiplier based on muffins gathered,
    /// and the speed is refreshed again. An enemy that is already active is returned unchanged,
    /// with only a warning.
    /// </summary>
    public EnemyModel SpawnEnemySimple(int enemyType, int enemyPoolIndex, int spawnPoint, int enemyMovementDirection, bool isAngry) {
        EnemyModel enemyToSpawn = enemyPools[enemyType][enemyPoolIndex];
        if (!enemyToSpawn.gameObject.activeInHierarchy) {
            enemyToSpawn.transform.rotation = Quaternion.identity;
            enemyToSpawn.transform.localScale = Vector3.one;
            enemyToSpawn.transform.position = enemySpawnPositions[spawnPoint].position;
            enemyToSpawn.IsInRageMode = isAngry;

            if (spawnerParticleEmitterOnce[spawnPoint]) {
                spawnerParticleEmitterOnce[spawnPoint].Emit();
            }
            
            enemyToSpawn.gameObject.SetActive(true);
            enemyToSpawn.RefreshEnemyAnimationSpeed();
			
			if(GamePlayController.Handler is SinglePlayer && ShouldSlowDownEnemiesWhenSpawningThem()){
                int muffinsGathered = GamePlayController.Handler.MuffinsGathered;
                enemyToSpawn.InitialAnimationSpeed = DifficultyManager.EnemySpeedMultiplier(muffinsGathered);
                enemyToSpawn.RefreshEnemyAnimationSpeed();
			}
			
			enemyToSpawn.SetInitialMovementDirection(enemyMovementDirection);
            //The tutorial does not have the enemies being pushed. But still needs the spawn 
            if (enemySpawnPositions.Items.Count != 1 || isAngry) {
                //for some strange reason, at the second spawn, spawnerParticleEmitter[spawnPoint] is missing
                if (spawnerParticleEmitter[spawnPoint]) {
                    spawnerParticleEmitter[spawnPoint].Emit();
                }
            }
            activeEnemies.Add(enemyToSpawn);
        } else {
            DebugMuffin.LogWarning("should not receive request to spawn an already active enemy ");
        }
        return enemyToSpawn;
    }

    private IEnumerator SpawnFlyingHorde(int count) {
        int type = 2;
        int spawnPosition = 0;
        int direction = 1;
        for ( int i = 0; i < count; i++) {
            spawnPosition = Random.Range(0, 2);
            direction = (Random.Range(-1f, 1f) > 0) ? -1 : 1;
            EnemyModel em = enemyPools[type].GetNextObject();
            SpawnEnemySimple( em.EnemyType(), em.PoolIndex, spawnPosition, direction,false);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void SpawnStarsHitEffect(Vector3 hitPosition, bool hitFromLeftSide) {
        // Chooses the emitter by hit side, moves it to the hit, and emits after clearing the
        // previous burst.
        if (hitFromLeftSide) {
            starsHitL.ClearParticles();
            starsHitL.transform.position = hitPosition;
            starsHitL.gameObject.SetActive(true);
            starsHitL.Emit();
        } else {
            starsHitR.ClearParticles();
            starsHitR.transform.position = hitPosition;
            starsHitR.gameObject.SetActive(true);
            starsHitR.Emit();
        }
    }

	/// <summary>
	/// Multiplayer handlers and the Halloween level turn birds off, which triggers the type 2
	/// substitution in SpawnEnemyFormation.
	/// </summary>
	void Start () {
        if ((GamePlayController.Handler is MultiPlayerGC) || (GamePlayController.Handler is MultiplayerSTEAM)) {
			shouldSpawnBirds = false;
		}
        if (GamePlayController.Instance.HalloweenLevelLoaded) {
            shouldSpawnBirds = false;
        }
    }

    /// <summary>
    /// Removes the network sync components and view from every pooled enemy, and small enemies also
    /// lose NetworkEnemySyncGC. Each flying enemy's target is set once, here, to the player closest
    /// to it at this moment. Lava rocks are handled only if their pool was created.
    /// </summary>
    public void DestroyEnemyNetworkViews() {
		foreach(EnemyModel model in smallEnemies.Items){
			Object.Destroy(model.GetComponent<NetworkEnemySyncGC>());
			Object.Destroy(model.GetComponent<NetworkEnemySync>());
			Object.Destroy(model.NView);
		}
		foreach(EnemyModel model in bigEnemies.Items){
			Object.Destroy(model.GetComponent<NetworkEnemySync>());
			Object.Destroy(model.NView);
		}
		foreach(EnemyModel model in flyingEnemies.Items){
			((EnemyFlying)model).target = EnemyFlying.ClosestPlayerTo(model.XForm.position);
			Object.Destroy(model.GetComponent<NetworkEnemySync>());
			Object.Destroy(model.NView);
		}
		
		if(lavaRocks != null){
		    foreach(EnemyModel model in lavaRocks.Items){
			    Object.Destroy(model.GetComponent<NetworkEnemySync>());
			    Object.Destroy(model.NView);
		    }
		}
	}

	public void SpawnRainbowTrail(Vector3 spawnPosition)
	{
		// The null test covers a pool that has nothing to hand out.
		Transform trailTransform = rainbowTrails.GetNextObject();
		if(trailTransform != null)
		{
			trailTransform.position = spawnPosition;
			trailTransform.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// The three ice spawners differ only in pool and animation speed: small cubes play at 2×,
	/// large cubes at 1.5× and walls at 1×, so faster speeds hide sooner.
	/// </summary>
	public void SpawnCrackingSmallIceCube(Vector3 position)
	{
		Transform ice = crackingIce4SmallEnemies.GetNextObject();
		if(ice){
			ice.transform.position = position;
			ice.gameObject.SetActive(true);
			StartCoroutine(CrackIceTimer(ice,2));
		}
	}
	public void SpawnCrackingLargeIceCube(Vector3 position)
	{
		Transform ice = crackingIce4LargeEnemies.GetNextObject();
		if(ice){
			ice.transform.position = position;
            ice.gameObject.SetActive(true);
            StartCoroutine(CrackIceTimer(ice, 1.5f));
        }
	}
	public void SpawnCrackingIceWall(Vector3 position)
	{
		Transform crackingWall = crackingIce4Walls.GetNextObject();
		if(crackingWall){
			crackingWall.transform.position = position;
            crackingWall.gameObject.SetActive(true);
            StartCoroutine(CrackIceTimer(crackingWall, 1));
        }
	}
	
	/// <summary>
	/// A speed of 1 leaves the CubeCracking state's speed untouched. The wait divides the default
	/// clip's length by speed, so a 1.2 s clip at speed 2 hides the ice after 0.6 s.
	/// </summary>
	private IEnumerator CrackIceTimer(Transform crackIce,float speed = 1)
	{
		if(speed != 1){
			crackIce.animation["CubeCracking"].speed = speed;
		}
		yield return new WaitForSeconds((crackIce.animation.clip.length/speed));
		
		crackIce.gameObject.SetActive(false);
    }
}
