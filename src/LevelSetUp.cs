/*
 * Entry object of each level scene. It carries the level's pools, spawn points, emitters and special
 * objects; once the level's objects are awake (Start) it hands itself to the game mode, whose
 * InitializeGamePlayController passes them on to GamePlayController and the Instantiator.
 */
using UnityEngine;

public class LevelSetUp : MonoBehaviour {
	public GameObject easyLevelLayout;
	public GameObject hardLevelLayout;
	public GameObject ropeOverPit;

	public Transform smallEnemiesPool;
	public Transform bigEnemiesPool;
	public Transform flyingEnemiesPool;
	public Transform lavaRocksPool;
	public Transform enemySpawnPositionsPool;
	public Transform muffinSpawnPositionsPool;
	public Transform playerSpawnPositionsPool;

	public ParticleEmitter[] spawnerParticleEmitter = new ParticleEmitter[2];
	public ParticleEmitter[] spawnerParticleEmitterOnce = new ParticleEmitter[2];
	public int maxEnemiesAtATime = 10;

	public LavaBoss lavaBoss;
	public LevelModuleController levelModuleController;
	public DoubleRainbow doubleRainbow;
	public ParticleEmitter flamesPitOneShotLeft;
	public ParticleEmitter flamesPitOneShotRight;

	public Animation santaIsComingAnime;
	public Animation doorAnimation;
	public Transform playerTeleportPoint;
	public AudioClip soundSantaIsComing;
	public AudioClip soundDoorSlam;
	public GameObject chimneyON;
	public GameObject chimneyOFF;

	void Start() {
		GamePlayController.Handler.OnLevelSetupReady(this);
	}
}
