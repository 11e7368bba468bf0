/*
 * Initialize builds three pools from the pool transforms and detaches those transforms from the
 * character. After that, each spawn takes the next pooled object. An ice cube is placed on an
 * enemy and starts freezing it, while an ice wall grows at a given point for the character's
 * level.
 */
using UnityEngine;

// The ice character: freezes enemies into ice cubes and raises ice walls (pools of IceCube / IceWall children).
public class SnowMan : PlayerType
{
	public Transform smallIceCubesPool;
	public Transform largeIceCubesPool;
	public Transform iceWallsPool;
	
	private ObjectPool<IceCube> smallIceCubes;
	private ObjectPool<IceCube> largeIceCubes;
	private ObjectPool<IceWall> iceWalls;
	
	public override void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
	{
		smallIceCubes = new ObjectPool<IceCube>(smallIceCubesPool);
		largeIceCubes = new ObjectPool<IceCube>(largeIceCubesPool);
		iceWalls = new ObjectPool<IceWall>(iceWallsPool);
		
		// The ice stays in the world while another character is shown.
		smallIceCubesPool.parent = null;
		largeIceCubesPool.parent = null;
		iceWallsPool.parent = null;
		
		base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
	}
	
	public void SpawnSmallIceCube(EnemyModel enemy, float frostLength, PlayerController aOwner)
	{
		FreezeInto(smallIceCubes.GetNextObject(), enemy, frostLength, aOwner);
	}
	
	public void SpawnLargeIceCube(EnemyModel enemy, float frostLength, PlayerController aOwner)
	{
		FreezeInto(largeIceCubes.GetNextObject(), enemy, frostLength, aOwner);
	}
	
	/// <summary>
	/// The small and large spawns differ only in the pool they draw from. The cube is moved onto
	/// the enemy and activated before FreezeEnemy is called on it.
	/// </summary>
	private void FreezeInto(IceCube iceCube, EnemyModel enemy, float frostLength, PlayerController aOwner)
	{
		iceCube.transform.position = enemy.XForm.position;
		iceCube.gameObject.SetActive(true);
		iceCube.FreezeEnemy(enemy, frostLength, aOwner);
	}
	
	public void SpawnIceWall(Vector3 position, int characterLvl)
	{
		IceWall iceWall = iceWalls.GetNextObject();
		// Unlike the cubes, the wall is not positioned here. It is activated first, and
		// GrowOutOfPlatform receives the position.
		iceWall.gameObject.SetActive(true);
		iceWall.GrowOutOfPlatform(position, characterLvl);
	}
}
