using UnityEngine;

/// <summary>
/// The loading screen (tagged "LoadingScreen"). Shown before a level loads, it outlives the scene change so
/// that the gameplay scene finds it by its tag; it shows a tip or the stats of a character or a monster.
/// The labels of the stats groups are their own translated TextMeshes; the code fills the values.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	public TextMesh textTip;

	public GameObject characterStats;
	public Renderer characterThumb;
	public TextMesh textCharacterName;
	// use count, kill count, death count
	public TextMesh[] characterStatValues;

	public GameObject monsterStats;
	public TextMesh textMonsterName;
	// killed the player, died angry, owned it
	public TextMesh[] monsterStatValues;

	public void Show()
	{
		gameObject.SetActive(true);
		DontDestroyOnLoad(gameObject);
		textTip.gameObject.SetActive(false);
		characterStats.SetActive(false);
		monsterStats.SetActive(false);
	}

	public void ShowTip(string aTip)
	{
		characterStats.SetActive(false);
		monsterStats.SetActive(false);
		textTip.gameObject.SetActive(true);
		textTip.SetText(aTip, true);
	}

	public void ShowCharacterStats(PlayerType.CharacterType aCharacter, int useCount, int killCount, int deathCount)
	{
		textTip.gameObject.SetActive(false);
		monsterStats.SetActive(false);
		characterStats.SetActive(true);

		characterThumb.material.mainTexture = ResourceLoader.LoadCharacterTexture(aCharacter, false);
		textCharacterName.SetText("CHARACTER_NAME_" + (int)aCharacter);
		ShowValues(characterStatValues, useCount, killCount, deathCount);
	}

	public void ShowMonsterStats(MonsterType aMonster, int killedByCount, int dyingWithAngerCount, int ownedItCount)
	{
		textTip.gameObject.SetActive(false);
		characterStats.SetActive(false);
		monsterStats.SetActive(true);

		textMonsterName.SetText(aMonster.ToString());
		ShowValues(monsterStatValues, killedByCount, dyingWithAngerCount, ownedItCount);
	}

	void ShowValues(TextMesh[] aTexts, params int[] aValues)
	{
		for (int i = 0; i < aValues.Length; i++)
		{
			aTexts[i].text = aValues[i].ToString();
		}
	}

	/// <summary>
	/// Called by the game mode once the level is set up. Unless keepShowing (the mode takes the screen
	/// away itself when the match starts), the screen goes and the level starts.
	/// </summary>
	public void LevelWasLoaded(bool keepShowing)
	{
		if (keepShowing)
		{
			return;
		}
		Destroy(gameObject);
		GamePlayController.Handler.ReadyToStartLevel();
	}
}
