using UnityEngine;

// Single player on the Beanstalk level: the HUD counts the height climbed instead of muffins and the
// level grows module by module (LevelModuleController) as the player climbs.
public class SinglePlayerBeanstalk : SinglePlayer
{
	private float heightReached;
	
	public override float HeightReached
	{
		get
		{
			return heightReached;
		}
		
		set
		{
			heightReached = value;
		}
	}
	
	void Update()
	{
		PlayerController pc = gc.playerController;
		
		if (pc && pc.Alive && gc.initialPlayerSpawnPositions != null)
		{
			float height = pc.XForm.position.y - gc.initialPlayerSpawnPositions[0].y;
			
			if (height > heightReached)
			{
				heightReached = height;
				UpdateInGameMuffinCount();
			}
		}
	}
	
	public override void UpdateInGameMuffinCount()
	{
		gc.inGameMuffinCount.SetText(heightReached.ToString("0.0"), true);
	}
	
	public override void SpawnLevelModule()
	{
		gc.LevelModuleController.SpawnNextModule();
	}
}
