// Progress of a prestige mode: the percentage of the story levels (all but the last level, the Beanstalk)
// that are unlocked in that mode of the chosen character slot.
public class PlayerModeTools
{
	public static int GetGameModeProgress()
	{
		return GetGameModeProgress(PrefsWriter.GetValueCS<int>("PlayerMode", 0));
	}

	public static int GetGameModeProgress(int mode)
	{
		int slot = PrefsWriter.GetValue<int>("CharacterSlot", 0);
		int levels = 0;
		int unlocked = 0;
		for (int i = (int)GConst.Level.Level_Meadow; i < GConst.Level_Count - 1; i++)
		{
			levels++;
			if (PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + GConst.levelInfo[(GConst.Level)i].sceneName, false, slot, mode))
			{
				unlocked++;
			}
		}
		return unlocked * 100 / levels;
	}
}
