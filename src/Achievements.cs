/*
 * Maps the game's achievement and leaderboard identifiers onto Steam stats calls and queues
 * leaderboard scores for upload. PostAchievement turns a numeric-string ID into its _GC name and
 * display name, then PostAchievementByID sets the achievement once progress reaches 100 percent,
 * records the unlock in EPP and stores a rounded progress stat. Leaderboard scores go through
 * PostLeaderboardResult, which picks a board name (per level via LeaderboardIDForLevel), and
 * PostLeaderboardResultByID, which records the score in a shared static queue and starts one
 * FindLeaderboard lookup at a time. OnLeaderboardFound uploads the queued score for the found
 * board and starts the next lookup until the queue is empty. SocialNetworkInitialize must run
 * first so that callback is attached, and the posting entry points do no Steam work unless
 * GConst.SteamBuild is set and Steamworks.SteamInterface is non-null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ManagedSteam;
using ManagedSteam.SteamTypes;
using ManagedSteam.CallbackStructures;

/// <summary>
/// Static-only holder: all state lives in static fields, so every caller in the process shares one
/// leaderboard queue and one in-flight lookup.
/// </summary>
public class Achievements
{
	/// <summary>
	/// Numeric-string achievement IDs are the keys that callers pass to PostAchievement and the
	/// suffix of the EPP unlock flag. Each pairs with a _GC name and a NAME_ display string.
	/// Because PostAchievement switches on these values, any two that appear as cases must differ,
	/// or the switch will not compile.
	/// </summary>
	public const string ID_KILL_NR_KNIGHT               = "1196512";
	public const string ID_KILL_NR_MAGE                 = "1196522";
	public const string ID_KILL_NR_GNOME                = "1196532";
	public const string ID_KILL_NR_ARCHER               = "1196542";
	public const string ID_KILL_NR_CYCLOPS              = "1196552";
	public const string ID_KILL_NR_NINJAKITTY           = "1196562";
	public const string ID_KILL_NR_DRAGON               = "1196572";
	public const string ID_KILL_NR_MONKEY               = "1196582";
	public const string ID_KILL_NR_UNICORN              = "1196592";
	public const string ID_KILL_NR_ZOMBIE               = "1196602";
	public const string ID_KILL_NR_GRIZZLY              = "1196612";
	public const string ID_KILL_NR_BIRD                 = "1196622";
	public const string ID_KILL_NR_FROG                 = "1196632";
	public const string ID_KILL_NR_RAINBOWMAN           = "1196642";
	public const string ID_KILL_NR_BULL                 = "1196652";
	public const string ID_KILL_NR_PUMPKING             = "1290802";
	public const string ID_KILL_NR_PANDA                = "1322332";
	public const string ID_FREEZE_NR_YETI               = "1397872";
	
	public const string ID_KILL_NR_MONSTERHOPPER        = "1196662";
	public const string ID_COLLECT_NR_MUFFIN_CHRISTMAS  = "1430542";
	public const string ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK  = "1430552";
	public const string ID_SUCK_NR_BLACKHOLE            = "1196672";
	public const string ID_KILL_NR_FROGTONGUE           = "1196682";
	public const string ID_KILL_NR_PUMPKIN_STRIKE       = "1290812";
	public const string ID_KILL_NR_UNICORNPOOP          = "1196692";
	public const string ID_KILL_NR_NUKE                 = "1196702";
	public const string ID_COLLECT_NR_MUFFIN_FOREST     = "1196712";
	public const string ID_COLLECT_NR_MUFFIN_WINDMILL   = "1196722";
	public const string ID_COLLECT_NR_MUFFIN_CASTLE     = "1196732";
	public const string ID_COLLECT_NR_MUFFIN_GHOSTTOWN  = "1196742";
	public const string ID_COLLECT_NR_MUFFIN_GRAVEYARD  = "1295242";
	public const string ID_BEAT_DIABLO                  = "1196752";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L1  = "1196762";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L2  = "1196772";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L3  = "1196782";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L1    = "1196792";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L2    = "1196802";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L3    = "1196812";
	public const string ID_KILL_NR_SMALL_MONSTERS       = "1196822";
	public const string ID_KILL_NR_FLYING_MONSTER       = "1196832";
	public const string ID_KILL_NR_LARGE_MONSTER        = "1196842";
	/// <summary>
	/// The short values here and below ("0", "1", "2", "3", "5") are ordinary case labels in
	/// PostAchievement like the longer ones, so they only need to stay distinct from the other IDs.
	/// </summary>
	public const string ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS = "0";
	public const string ID_WIN_NR_ONLINE_VERSUS_TOTAL		=	"1196852";
	public const string ID_COLLECT_NR_MUFFINS_IN_ONE_COOP   = "1";
	public const string ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL = "2";
	public const string ID_PLAY_NR_ONLINE_MATCHES       = "5";
	public const string ID_UPGRADE_ALL_CHARACTERS       = "1196862";
	public const string ID_REACH_CHARACTERLEVEL_NR      = "1196872";
	public const string ID_PRESTIGE_MODE                = "1196882";
	public const string ID_DIE_NR_IN_FIRE               = "1196892";
	public const string ID_REVIVE_NR_COOP               = "3";
	public const string ID_DROP_POOP_ENEMY_HEAD         = "1196902";
	public const string ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS = "1196912";
	public const string ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS = "1196922";
	public const string ID_DO_NR_DOUBLE_JUMPS = "1196932";
	
	/// <summary>
	/// Selects which board PostLeaderboardResult writes to. Each of the eleven members has its own
	/// case there. The per-level members resolve through LeaderboardIDForLevel, and the two totals
	/// use fixed _GC names.
	/// </summary>
	public enum Leaderboard
	{
		TotalMuffins,
		TotalMuffinsOnLevelBridge,
		TotalMuffinsOnLevelForest,
		TotalMuffinsOnLevelWindMill,
		TotalMuffinsOnLevelCastle,
		TotalMuffinsOnLevelGhostTown,
		TotalMuffinsOnLevelGraveyard,
		TotalMuffinsOnLevelLavaPit,
		TotalMuffinsOnLevelBeanstalk, 
		TotalMuffinsOnLevelChristmas,
		TotalOnlineVersusWins,
	};
	
	
	//GC Achievement IDs
	public const string ID_KILL_NR_KNIGHT_GC               = "Champion";
	/// <summary>
	/// These _GC names are what Steam actually receives: PostAchievementByID passes one to
	/// SetAchievement and also uses it as the stat name with "_stats" appended, e.g. "BattleMage"
	/// becomes the stat "BattleMage_stats". Renaming one changes which Steam achievement and stat
	/// get updated.
	/// </summary>
	public const string ID_KILL_NR_MAGE_GC                 = "BattleMage";
	public const string ID_KILL_NR_GNOME_GC                = "HomeMade";
	public const string ID_KILL_NR_ARCHER_GC               = "RobbingHood";
	public const string ID_KILL_NR_CYCLOPS_GC              = "KillerLook";
	public const string ID_KILL_NR_NINJAKITTY_GC           = "NinjaStyle";
	public const string ID_KILL_NR_DRAGON_GC               = "Barbeque";
	public const string ID_KILL_NR_MONKEY_GC               = "MadJungle";
	public const string ID_KILL_NR_UNICORN_GC              = "CandyMountains";
	public const string ID_KILL_NR_ZOMBIE_GC               = "CandyRivers";
	public const string ID_KILL_NR_GRIZZLY_GC              = "TheChopper";
	public const string ID_KILL_NR_BIRD_GC                 = "MightyEggs";
	public const string ID_KILL_NR_FROG_GC                 = "SwampThing";
	public const string ID_KILL_NR_RAINBOWMAN_GC           = "HappyLand";
	public const string ID_KILL_NR_BULL_GC                 = "ElToro";
	public const string ID_KILL_NR_PUMPKING_GC             = "Bowler";
	public const string ID_KILL_NR_PANDA_GC                = "Wrestlemania";
	public const string ID_FREEZE_NR_YETI_GC               = "Frosty";
	
	public const string ID_KILL_NR_MONSTERHOPPER_GC        = "ItsAMe";
	public const string ID_SUCK_NR_BLACKHOLE_GC            = "OtherRealm";
	public const string ID_KILL_NR_FROGTONGUE_GC           = "QuadPrey";
	public const string ID_KILL_NR_PUMPKIN_STRIKE_GC       = "Rollin";
	public const string ID_KILL_NR_UNICORNPOOP_GC          = "StinkyBusiness";
	public const string ID_KILL_NR_NUKE_GC                 = "Pyrotechnics";
	public const string ID_COLLECT_NR_MUFFIN_FOREST_GC     = "ForestRanger";
	public const string ID_COLLECT_NR_MUFFIN_WINDMILL_GC   = "BlowingWind";
	public const string ID_COLLECT_NR_MUFFIN_CASTLE_GC     = "CastleCrasher";
	public const string ID_COLLECT_NR_MUFFIN_GHOSTTOWN_GC  = "GhostBuster";
	public const string ID_COLLECT_NR_MUFFIN_GRAVEYARD_GC  = "TrickOrTreat";
	public const string ID_COLLECT_NR_MUFFIN_CHRISTMAS_GC  = "HoHoHo";
	public const string ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK_GC  = "NightSky";
	public const string ID_BEAT_DIABLO_GC                  = "LordDestruction";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L1_GC  = "KitchenHelper";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L2_GC  = "MasterChef";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L3_GC  = "HardcoreCook";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L1_GC    = "WeekendHunter";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L2_GC    = "TheBigHunt";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L3_GC    = "HeavyIndustry";
	public const string ID_KILL_NR_SMALL_MONSTERS_GC       = "SerialKiller";
	public const string ID_KILL_NR_FLYING_MONSTER_GC       = "Airstrike";
	public const string ID_KILL_NR_LARGE_MONSTER_GC        = "BloodyMary";
	public const string ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS_GC = "HardKill";
	public const string ID_WIN_NR_ONLINE_VERSUS_TOTAL_GC		=	"KingHill";
	public const string ID_COLLECT_NR_MUFFINS_IN_ONE_COOP_GC   = "TagTeam";
	public const string ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL_GC = "DivisionLabor";
	public const string ID_PLAY_NR_ONLINE_MATCHES_GC       = "Mercenary";
	public const string ID_UPGRADE_ALL_CHARACTERS_GC       = "FullHouse";
	public const string ID_REACH_CHARACTERLEVEL_NR_GC      = "Legend";
	public const string ID_PRESTIGE_MODE_GC                = "Dynasty";
	public const string ID_DIE_NR_IN_FIRE_GC               = "ConsolationPrize";
	public const string ID_REVIVE_NR_COOP_GC               = "PlayDoctor";
	public const string ID_DROP_POOP_ENEMY_HEAD_GC         = "DeathFromAbove";
	public const string ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS_GC = "FlawlessVictory";
	public const string ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS_GC = "FirstBlood";
	public const string ID_DO_NR_DOUBLE_JUMPS_GC = "JackRabbit";
	
	/// <summary>
	/// Human-readable titles that PostAchievement forwards to PostAchievementByID as
	/// achievementName. Steam's achievement and stat calls are keyed by the _GC names instead.
	/// </summary>
	public const string NAME_KILL_NR_KNIGHT  			= "Champion";
	public const string NAME_KILL_NR_MAGE    			= "BattleMage";
	public const string NAME_KILL_NR_GNOME   			= "Home-made Shotgun";
	public const string NAME_KILL_NR_ARCHER  			= "Robbing Hood";
	public const string NAME_KILL_NR_CYCLOPS 			= "Killer Look";
	public const string NAME_KILL_NR_NINJAKITTY			= "NinjaStyle";
	public const string NAME_KILL_NR_DRAGON  			= "Barbeque";
	public const string NAME_KILL_NR_MONKEY  			= "Mad in the Jungle";
	public const string NAME_KILL_NR_UNICORN 			= "Candy Mountains";
	public const string NAME_KILL_NR_ZOMBIE  			= "Candy Rivers";
	public const string NAME_KILL_NR_GRIZZLY 			= "The Chopper";
	public const string NAME_KILL_NR_BIRD    			= "Mighty Eggs";
	public const string NAME_KILL_NR_FROG    			= "Swamp Thing";
	public const string NAME_KILL_NR_RAINBOWMAN			= "HappyLand";
	public const string NAME_KILL_NR_BULL    			= "El Toro";
	public const string NAME_KILL_NR_PUMPKING			= "Bowler";
	public const string NAME_KILL_NR_PANDA				= "Wrestlemania";
	public const string NAME_FREEZE_NR_YETI				= "Frosty";
	public const string NAME_COLLECT_NR_MUFFIN_CHRISTMAS  	= "Ho Ho Ho";
	public const string NAME_REACH_NIGHTSKY_HEIGHT_BEANSTALK  = "Night Sky";
	public const string NAME_KILL_NR_MONSTERHOPPER 		= "It's a me";
	public const string NAME_SUCK_NR_BLACKHOLE     		= "Other Realm";
	public const string NAME_KILL_NR_FROGTONGUE    		= "Quad Prey";
	public const string NAME_KILL_NR_PUMPKIN_STRIKE		= "Rollin";
	public const string NAME_KILL_NR_UNICORNPOOP   		= "Stinky Business";
	public const string NAME_KILL_NR_NUKE          		= "Pyrotechnics";
	public const string NAME_COLLECT_NR_MUFFIN_FOREST      = "Forest Ranger";
	public const string NAME_COLLECT_NR_MUFFIN_WINDMILL    = "Blowing in the Wind";
	public const string NAME_COLLECT_NR_MUFFIN_CASTLE      = "Castle Crasher";
	public const string NAME_COLLECT_NR_MUFFIN_GHOSTTOWN   = "Ghost Buster";
	public const string NAME_COLLECT_NR_MUFFIN_GRAVEYARD   = "Trick or Treat";
	public const string NAME_BEAT_DIABLO                   = "Lord of Destruction";
	public const string NAME_COLLECT_NR_MUFFINS_TOTAL_L1   = "Kitchen Helper";
	public const string NAME_COLLECT_NR_MUFFINS_TOTAL_L2   = "Master Chef";
	public const string NAME_COLLECT_NR_MUFFINS_TOTAL_L3   = "Hardcore Cook";
	public const string NAME_KILL_NR_MONSTERS_TOTAL_L1     = "Weekend Hunter";
	public const string NAME_KILL_NR_MONSTERS_TOTAL_L2     = "The Big Hunt";
	public const string NAME_KILL_NR_MONSTERS_TOTAL_L3     = "Heavy Industry";
	public const string NAME_KILL_NR_SMALL_MONSTERS        = "Serial Killer";
	public const string NAME_KILL_NR_FLYING_MONSTER        = "Airstrike";
	public const string NAME_KILL_NR_LARGE_MONSTER         = "Bloody Mary";
	public const string NAME_WIN_NR_CONSECUTIVE_ONLINE_VERSUS = "Hard to Kill";	
	public const string NAME_WIN_NR_ONLINE_VERSUS_TOTAL =	"King of the Hill";
	public const string NAME_COLLECT_NR_MUFFINS_IN_ONE_COOP   = "Tag Team";
	public const string NAME_COLLECT_NR_MUFFINS_IN_COOP_TOTAL = "Divisionof Labor";
	public const string NAME_PLAY_NR_ONLINE_MATCHES       = "Mercenary";
	public const string NAME_UPGRADE_ALL_CHARACTERS       = "Full House";
	public const string NAME_REACH_CHARACTERLEVEL_NR      = "Legend";
	public const string NAME_PRESTIGE_MODE                = "Dynasty";
	public const string NAME_DIE_NR_IN_FIRE               = "Consolation Prize";
	public const string NAME_REVIVE_NR_COOP               = "Play Doctor";
	public const string NAME_DROP_POOP_ENEMY_HEAD         = "Death from Above";
	public const string NAME_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS = "Flawless Victory";
	public const string NAME_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS = "First Blood";
	public const string NAME_DO_NR_DOUBLE_JUMPS = "JackRabbit";

	
	private const string NAME_UNLOCK_LEVEL_FOREST                           = "UnlockLevelForest";
	private const string NAME_UNLOCK_LEVEL_WIND_MILL                        = "UnlockLevelWindMill";
	private const string NAME_UNLOCK_LEVEL_CASTLE                           = "UnlockLevelCastle";
	private const string NAME_UNLOCK_LEVEL_GHOST_TOWN                       = "UnlockLevelGhostTown";
	private const string NAME_UNLOCK_LEVEL_LAVA_PIT                         = "UnlockLevelLavaPit";
	
	/// <summary>
	/// Numeric leaderboard IDs. LeaderboardIDForLevel returns the per-level ones when
	/// GConst.SteamBuild is false, whatever the coop flag says.
	/// </summary>
	private const string ID_LEADERBOARD_TOTAL_ONLINE_VERSUS_MATCHES_WON 			= "4";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS 								= "885957";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE				= "885887";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST				= "885897";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL			= "885907";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE				= "885917";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN			= "885927";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD			= "945826";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT			= "885937";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK			= "1005957";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS			= "1025347";
	
	/// <summary>
	/// Board names used in Steam builds. PostLeaderboardResult uses the two totals directly, with
	/// "FREE" appended in demo builds, e.g. "MuffinsTotal" becomes "MuffinsTotalFREE". The
	/// per-level names come from LeaderboardIDForLevel.
	/// </summary>
	private const string ID_LEADERBOARD_TOTAL_ONLINE_VERSUS_MATCHES_WON_GC 			= "OnlineMatchesWon";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_GC							= "MuffinsTotal";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE_GC			= "BridgeMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST_GC				= "ForestMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL_GC			= "WindmillMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE_GC			= "CastleMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN_GC		= "GhostTownMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD_GC			= "GraveyardMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT_GC			= "LavaMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK_GC			= "BeanstalkMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS_GC			= "SantaVille";
	/// <summary>
	/// Co-op variants of the per-level boards. LeaderboardIDForLevel picks them only in Steam
	/// builds and only when coop is true.
	/// </summary>
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BRIDGE_GC			  = "COOPBridge";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_FOREST_GC			  = "COOPForest";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_WIND_MILL_GC			= "COOPWindmill";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CASTLE_GC			  = "COOPCastle";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GHOST_TOWN_GC		  = "COOPGhostTown";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GRAVEYARD_GC			= "COOPGraveyard";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_LAVA_PIT_GC			= "COOPLavaLand";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BEANSTALK_GC			= "COOPBeanstalk";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CHRISTMAS_GC			= "COOPSantaVille";
	
	/// <summary>
	/// Pending uploads keyed by board name. The value is the latest score posted for that board, so
	/// there is at most one entry per board. Entries leave the queue only after their score has
	/// been uploaded in OnLeaderboardFound.
	/// </summary>
	private static Dictionary<string, int> leaderboardsToPostTo = new Dictionary<string, int>();
	/// <summary>
	/// True while a FindLeaderboard request is outstanding. PostLeaderboardResultByID starts a
	/// lookup only when this is false, which keeps exactly one lookup in flight. OnLeaderboardFound
	/// clears it when the queue drains or a lookup fails.
	/// </summary>
	private static bool postingLeaderboard = false;
	
	/// <summary>
	/// The board whose FindLeaderboard result is awaited. Its Key is reset to string.Empty once the
	/// queue has been drained.
	/// </summary>
	private static KeyValuePair<string, int> currentLeaderboard;
	
	private static Dictionary<string, int> ps;
    /// <summary>
    /// Callback for FindLeaderboard, attached in SocialNetworkInitialize. It assumes the result
    /// belongs to currentLeaderboard, which holds because only one lookup runs at a time. On
    /// success it uploads that board's queued score and either chains a lookup for the next queued
    /// board or marks posting idle.
    /// </summary>
    static void OnLeaderboardFound(ManagedSteam.CallbackStructures.LeaderboardFindResult result, bool ioFailure)
	{
		if (!ioFailure)
        {
			// A Key of string.Empty is the drained state written below. In that state there is
			// nothing to upload, so the method only marks posting idle.
			if (currentLeaderboard.Key != string.Empty)
			{
				// Reads the score from the queue rather than from currentLeaderboard.Value, so a
				// newer score posted while the lookup was pending is the one uploaded. For
				// example, posting 10 and then 15 to the same board before the callback uploads
				// 15. KeepBest leaves a higher score already stored on the board in place.
				Steamworks.SteamInterface.Stats.UploadLeaderboardScore(result.Leaderboard, LeaderboardUploadScoreMethod.KeepBest, leaderboardsToPostTo[currentLeaderboard.Key], new int[1]);
				// Removes the entry only after the upload call, so a board that fails lookup keeps
				// its score for a later attempt.
				leaderboardsToPostTo.Remove(currentLeaderboard.Key);
				if (leaderboardsToPostTo.Count > 0)
				{	
					// Takes whichever entry Dictionary enumeration yields first. The order between
					// boards is therefore not the order in which they were posted.
					currentLeaderboard = leaderboardsToPostTo.First();
					Steamworks.SteamInterface.Stats.FindLeaderboard(currentLeaderboard.Key);
				}
				else
				{
					// Resets to the drained state so a stray later callback takes the idle branch
					// above instead of indexing the queue.
					currentLeaderboard = new KeyValuePair<string,int>(string.Empty, 0);
					postingLeaderboard = false;
				}
			}
			else
			{
				postingLeaderboard = false;
			}
		}
		else
		{
			//If there is IO error, don't retry now: the score stays queued for the next post.
			postingLeaderboard = false;
		}
	}
	
	/// <summary>
	/// Returns the per-level board name for a GConst.Level value. Steam builds get the _GC names,
	/// with the COOP variant when coop is true. Other builds get the numeric IDs and coop has no
	/// effect. Every case returns, and an unknown level falls back to the bridge board.
	/// </summary>
	public static string LeaderboardIDForLevel(int level, bool coop = false)
	{
		// Set to false only for Steam builds, so non-Steam builds take the numeric branches below.
		bool useC2 = true;
		if (GConst.SteamBuild)
		{
			useC2 = false;
		}
		
		switch(level)
		{
		case (int)GConst.Level.Level_Bridge:
			{
				if (useC2)
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BRIDGE_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE_GC;
					}
				}
			}break;
		case (int)GConst.Level.Level_Forest:
			{
				if (useC2)
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_FOREST_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST_GC;
					}
				}
			}break;
		case (int)GConst.Level.Level_Christmas:
			{
				if (useC2)
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CHRISTMAS_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS_GC;
					}				
				}
			}break;
		case (int)GConst.Level.Level_Graveyard:
			{
				if (useC2)
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GRAVEYARD_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD_GC;
					}				
				}
			}break;
		case (int)GConst.Level.Level_Windmill:
			{
				if (useC2)
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_WIND_MILL_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL_GC;
					}				
				}
			}break;
		case (int)GConst.Level.Level_Castle:
			{
				if (useC2)
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CASTLE_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE_GC;
					}				
				}
			}break;
		case (int)GConst.Level.Level_GhostTown:
			{
				if (useC2)
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GHOST_TOWN_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN_GC;
					}				
				}
			}break;
		// Level_DemonGates is the level that maps to the lava-pit board names.
		case (int)GConst.Level.Level_DemonGates:
			{
				if (useC2)	
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_LAVA_PIT_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT_GC;
					}				
				}
			}break;
		case (int)GConst.Level.Level_Beanstalk:
			{
				if (useC2)
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BEANSTALK_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK_GC;
					}				
				}
			}break;
		// Any level value without a case, including out-of-range ints, resolves to the bridge
		// board. Scores for such levels therefore land on the bridge leaderboard.
		default:
			{
				if (useC2)
				{
					return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE;
				}
				else
				{
					if (coop)
					{
						return Achievements.ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BRIDGE_GC;
					}
					else
					{
						return Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE_GC;
					}				
				}
			}break;
		}
	}
	

	/// <summary>
	/// Reads the per-achievement unlock flag that PostAchievementByID writes to EPP, keyed by the
	/// numeric ID with "PP_AchievementUnlocked_For_Real" in front. A value of 1 means a full unlock
	/// was posted before.
	/// </summary>
	private static void TryToRePostAchievement(string achievementID, string achievementIDGC)
	{
		if (EPP.GetInt("PP_AchievementUnlocked_For_Real" + achievementID, 0) == 1)
		{
		}
	}
	
	/// <summary>
	/// Runs the unlock-flag check for a fixed subset of achievements, pairing each numeric ID with
	/// its _GC name. Achievements not listed here are not checked.
	/// </summary>
	public static void SocialNetworkRefreshAchievements()
	{
		TryToRePostAchievement(Achievements.ID_SUCK_NR_BLACKHOLE,           Achievements.ID_SUCK_NR_BLACKHOLE_GC);
		TryToRePostAchievement(Achievements.ID_KILL_NR_FROGTONGUE,          Achievements.ID_KILL_NR_FROGTONGUE_GC);
		TryToRePostAchievement(Achievements.ID_KILL_NR_PUMPKIN_STRIKE,      Achievements.ID_KILL_NR_PUMPKIN_STRIKE_GC);
		TryToRePostAchievement(Achievements.ID_KILL_NR_UNICORNPOOP,         Achievements.ID_KILL_NR_UNICORNPOOP_GC);
		TryToRePostAchievement(Achievements.ID_KILL_NR_NUKE,                Achievements.ID_KILL_NR_NUKE_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_FOREST,    Achievements.ID_COLLECT_NR_MUFFIN_FOREST_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL,  Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_CASTLE,    Achievements.ID_COLLECT_NR_MUFFIN_CASTLE_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN, Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD, Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS,	Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS_GC);
		
		TryToRePostAchievement(Achievements.ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS, Achievements.ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS_GC);
		
		TryToRePostAchievement(Achievements.ID_REACH_CHARACTERLEVEL_NR, Achievements.ID_REACH_CHARACTERLEVEL_NR_GC);
		
		TryToRePostAchievement(Achievements.ID_DROP_POOP_ENEMY_HEAD, Achievements.ID_DROP_POOP_ENEMY_HEAD_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS, Achievements.ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS_GC);
		TryToRePostAchievement(Achievements.ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS, Achievements.ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS_GC);
		
		TryToRePostAchievement(Achievements.ID_BEAT_DIABLO,					Achievements.ID_BEAT_DIABLO_GC);
		TryToRePostAchievement(Achievements.ID_PRESTIGE_MODE,               Achievements.ID_PRESTIGE_MODE_GC);
		TryToRePostAchievement(Achievements.ID_UPGRADE_ALL_CHARACTERS,		Achievements.ID_UPGRADE_ALL_CHARACTERS_GC);
	}
	
	
	/// <summary>
	/// Sends one achievement update to Steam. At 100 percent or more it sets the achievement and
	/// persists the unlock flag. On every call it writes the rounded percentage to the "_stats"
	/// stat named after the _GC ID and then stores stats. Outside Steam builds, or when the Steam
	/// interface is null, it does nothing, and the EPP flag is not written either.
	/// </summary>
	private static void PostAchievementByID(string achievementID, string achievementIDGC, string achievementName, float achievementPercentCompleted, int counter)
	{
		if (GConst.SteamBuild && Steamworks.SteamInterface != null)
        {
			// Progress below 100 only updates the progress stat. A value of exactly 100 or any
			// higher value unlocks the achievement.
			if (achievementPercentCompleted >= 100f)
			{
				Steamworks.SteamInterface.Stats.SetAchievement(achievementIDGC);
				// Keyed by the numeric ID, not the _GC name. TryToRePostAchievement reads the same
				// key.
				EPP.SetInt("PP_AchievementUnlocked_For_Real" + achievementID, 1);
			}
			// The float progress is rounded to an int before storing, e.g. 37.6 is stored as 38.
			// Values above 100 are stored as given after rounding, with no clamping.
			Steamworks.SteamInterface.Stats.SetStat(achievementIDGC+"_stats", Mathf.RoundToInt(achievementPercentCompleted));
			// StoreStats runs after every update, so each progress post also commits pending
			// stats.
			Steamworks.SteamInterface.Stats.StoreStats();
		}
	}

	/// <summary>
	/// Looks up the _GC name and display name for a numeric ID and forwards them with the progress
	/// values. An ID with no case, including any _GC or NAME_ string passed by mistake, matches
	/// nothing and the call does nothing.
	/// </summary>
	public static void PostAchievement(string achievementID, float achievementPercentCompleted, int counter)
	{
		switch(achievementID)
		{
		case Achievements.ID_BEAT_DIABLO:
			PostAchievementByID(Achievements.ID_BEAT_DIABLO, Achievements.ID_BEAT_DIABLO_GC, Achievements.NAME_BEAT_DIABLO, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFIN_CASTLE:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFIN_CASTLE, Achievements.ID_COLLECT_NR_MUFFIN_CASTLE_GC, Achievements.NAME_COLLECT_NR_MUFFIN_CASTLE, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFIN_FOREST:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFIN_FOREST, Achievements.ID_COLLECT_NR_MUFFIN_FOREST_GC, Achievements.NAME_COLLECT_NR_MUFFIN_FOREST, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN, Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN_GC, Achievements.NAME_COLLECT_NR_MUFFIN_GHOSTTOWN, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD, Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD_GC, Achievements.NAME_COLLECT_NR_MUFFIN_GRAVEYARD, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS, Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS_GC, Achievements.NAME_COLLECT_NR_MUFFIN_CHRISTMAS, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK:
			PostAchievementByID(Achievements.ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK, Achievements.ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK_GC, Achievements.NAME_REACH_NIGHTSKY_HEIGHT_BEANSTALK, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL, Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL_GC, Achievements.NAME_COLLECT_NR_MUFFIN_WINDMILL, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL, Achievements.ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL_GC, Achievements.NAME_COLLECT_NR_MUFFINS_IN_COOP_TOTAL, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFINS_IN_ONE_COOP:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFINS_IN_ONE_COOP, Achievements.ID_COLLECT_NR_MUFFINS_IN_ONE_COOP_GC, Achievements.NAME_COLLECT_NR_MUFFINS_IN_ONE_COOP, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L1:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L1, Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L1_GC, Achievements.NAME_COLLECT_NR_MUFFINS_TOTAL_L1, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L2:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L2, Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L2_GC, Achievements.NAME_COLLECT_NR_MUFFINS_TOTAL_L2, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L3:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L3, Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L3_GC, Achievements.NAME_COLLECT_NR_MUFFINS_TOTAL_L3, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS:
			PostAchievementByID(Achievements.ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS, Achievements.ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS_GC, Achievements.NAME_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_DIE_NR_IN_FIRE:
			PostAchievementByID(Achievements.ID_DIE_NR_IN_FIRE, Achievements.ID_DIE_NR_IN_FIRE_GC, Achievements.NAME_DIE_NR_IN_FIRE, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_DO_NR_DOUBLE_JUMPS:
			PostAchievementByID(Achievements.ID_DO_NR_DOUBLE_JUMPS, Achievements.ID_DO_NR_DOUBLE_JUMPS_GC, Achievements.NAME_DO_NR_DOUBLE_JUMPS, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_DROP_POOP_ENEMY_HEAD:
			PostAchievementByID(Achievements.ID_DROP_POOP_ENEMY_HEAD, Achievements.ID_DROP_POOP_ENEMY_HEAD_GC, Achievements.NAME_DROP_POOP_ENEMY_HEAD, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS:
			PostAchievementByID(Achievements.ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS, Achievements.ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS_GC, Achievements.NAME_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_ARCHER:
			PostAchievementByID(Achievements.ID_KILL_NR_ARCHER, Achievements.ID_KILL_NR_ARCHER_GC, Achievements.NAME_KILL_NR_ARCHER, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_BIRD:
			PostAchievementByID(Achievements.ID_KILL_NR_BIRD, Achievements.ID_KILL_NR_BIRD_GC, Achievements.NAME_KILL_NR_BIRD, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_BULL:
			PostAchievementByID(Achievements.ID_KILL_NR_BULL, Achievements.ID_KILL_NR_BULL_GC, Achievements.NAME_KILL_NR_BULL, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_CYCLOPS:
			PostAchievementByID(Achievements.ID_KILL_NR_CYCLOPS, Achievements.ID_KILL_NR_CYCLOPS_GC, Achievements.NAME_KILL_NR_CYCLOPS, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_PUMPKING:
			PostAchievementByID(Achievements.ID_KILL_NR_PUMPKING, Achievements.ID_KILL_NR_PUMPKING_GC, Achievements.NAME_KILL_NR_PUMPKING, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_PANDA:
			PostAchievementByID(Achievements.ID_KILL_NR_PANDA, Achievements.ID_KILL_NR_PANDA_GC, Achievements.NAME_KILL_NR_PANDA, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_DRAGON:
			PostAchievementByID(Achievements.ID_KILL_NR_DRAGON, Achievements.ID_KILL_NR_DRAGON_GC, Achievements.NAME_KILL_NR_DRAGON, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_FLYING_MONSTER:
			PostAchievementByID(Achievements.ID_KILL_NR_FLYING_MONSTER, Achievements.ID_KILL_NR_FLYING_MONSTER_GC, Achievements.NAME_KILL_NR_FLYING_MONSTER, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_FROG:
			PostAchievementByID(Achievements.ID_KILL_NR_FROG, Achievements.ID_KILL_NR_FROG_GC, Achievements.NAME_KILL_NR_FROG, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_FROGTONGUE:
			PostAchievementByID(Achievements.ID_KILL_NR_FROGTONGUE, Achievements.ID_KILL_NR_FROGTONGUE_GC, Achievements.NAME_KILL_NR_FROGTONGUE, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_PUMPKIN_STRIKE:
			PostAchievementByID(Achievements.ID_KILL_NR_PUMPKIN_STRIKE, Achievements.ID_KILL_NR_PUMPKIN_STRIKE_GC, Achievements.NAME_KILL_NR_PUMPKIN_STRIKE, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_GNOME:
			PostAchievementByID(Achievements.ID_KILL_NR_GNOME, Achievements.ID_KILL_NR_GNOME_GC, Achievements.NAME_KILL_NR_GNOME, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_GRIZZLY:
			PostAchievementByID(Achievements.ID_KILL_NR_GRIZZLY, Achievements.ID_KILL_NR_GRIZZLY_GC, Achievements.NAME_KILL_NR_GRIZZLY, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_KNIGHT:
			PostAchievementByID(Achievements.ID_KILL_NR_KNIGHT, Achievements.ID_KILL_NR_KNIGHT_GC, Achievements.NAME_KILL_NR_KNIGHT, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_LARGE_MONSTER:
			PostAchievementByID(Achievements.ID_KILL_NR_LARGE_MONSTER, Achievements.ID_KILL_NR_LARGE_MONSTER_GC, Achievements.NAME_KILL_NR_LARGE_MONSTER, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_MAGE:
			PostAchievementByID(Achievements.ID_KILL_NR_MAGE, Achievements.ID_KILL_NR_MAGE_GC, Achievements.NAME_KILL_NR_MAGE, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_MONKEY:
			PostAchievementByID(Achievements.ID_KILL_NR_MONKEY, Achievements.ID_KILL_NR_MONKEY_GC, Achievements.NAME_KILL_NR_MONKEY, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_FREEZE_NR_YETI:
			PostAchievementByID(Achievements.ID_FREEZE_NR_YETI, Achievements.ID_FREEZE_NR_YETI_GC, Achievements.NAME_FREEZE_NR_YETI, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_MONSTERS_TOTAL_L1:
			PostAchievementByID(Achievements.ID_KILL_NR_MONSTERS_TOTAL_L1, Achievements.ID_KILL_NR_MONSTERS_TOTAL_L1_GC, Achievements.NAME_KILL_NR_MONSTERS_TOTAL_L1, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_MONSTERS_TOTAL_L2:
			PostAchievementByID(Achievements.ID_KILL_NR_MONSTERS_TOTAL_L2, Achievements.ID_KILL_NR_MONSTERS_TOTAL_L2_GC, Achievements.NAME_KILL_NR_MONSTERS_TOTAL_L2, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_MONSTERS_TOTAL_L3:
			PostAchievementByID(Achievements.ID_KILL_NR_MONSTERS_TOTAL_L3, Achievements.ID_KILL_NR_MONSTERS_TOTAL_L3_GC, Achievements.NAME_KILL_NR_MONSTERS_TOTAL_L3, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_MONSTERHOPPER:
			PostAchievementByID(Achievements.ID_KILL_NR_MONSTERHOPPER, Achievements.ID_KILL_NR_MONSTERHOPPER_GC, Achievements.NAME_KILL_NR_MONSTERHOPPER, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_NINJAKITTY:
			PostAchievementByID(Achievements.ID_KILL_NR_NINJAKITTY, Achievements.ID_KILL_NR_NINJAKITTY_GC, Achievements.NAME_KILL_NR_NINJAKITTY, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_NUKE:
			PostAchievementByID(Achievements.ID_KILL_NR_NUKE, Achievements.ID_KILL_NR_NUKE_GC, Achievements.NAME_KILL_NR_NUKE, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_RAINBOWMAN:
			PostAchievementByID(Achievements.ID_KILL_NR_RAINBOWMAN, Achievements.ID_KILL_NR_RAINBOWMAN_GC, Achievements.NAME_KILL_NR_RAINBOWMAN, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_SMALL_MONSTERS:
			PostAchievementByID(Achievements.ID_KILL_NR_SMALL_MONSTERS, Achievements.ID_KILL_NR_SMALL_MONSTERS_GC, Achievements.NAME_KILL_NR_SMALL_MONSTERS, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_UNICORN:
			PostAchievementByID(Achievements.ID_KILL_NR_UNICORN, Achievements.ID_KILL_NR_UNICORN_GC, Achievements.NAME_KILL_NR_UNICORN, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_UNICORNPOOP:
			PostAchievementByID(Achievements.ID_KILL_NR_UNICORNPOOP, Achievements.ID_KILL_NR_UNICORNPOOP_GC, Achievements.NAME_KILL_NR_UNICORNPOOP, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_KILL_NR_ZOMBIE:
			PostAchievementByID(Achievements.ID_KILL_NR_ZOMBIE, Achievements.ID_KILL_NR_ZOMBIE_GC, Achievements.NAME_KILL_NR_ZOMBIE, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_PLAY_NR_ONLINE_MATCHES:
			PostAchievementByID(Achievements.ID_PLAY_NR_ONLINE_MATCHES, Achievements.ID_PLAY_NR_ONLINE_MATCHES_GC, Achievements.NAME_PLAY_NR_ONLINE_MATCHES, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_PRESTIGE_MODE:
			PostAchievementByID(Achievements.ID_PRESTIGE_MODE, Achievements.ID_PRESTIGE_MODE_GC, Achievements.NAME_PRESTIGE_MODE, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_REACH_CHARACTERLEVEL_NR:
			PostAchievementByID(Achievements.ID_REACH_CHARACTERLEVEL_NR, Achievements.ID_REACH_CHARACTERLEVEL_NR_GC, Achievements.NAME_REACH_CHARACTERLEVEL_NR, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_REVIVE_NR_COOP:
			PostAchievementByID(Achievements.ID_REVIVE_NR_COOP, Achievements.ID_REVIVE_NR_COOP_GC, Achievements.NAME_REVIVE_NR_COOP, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_SUCK_NR_BLACKHOLE:
			PostAchievementByID(Achievements.ID_SUCK_NR_BLACKHOLE, Achievements.ID_SUCK_NR_BLACKHOLE_GC, Achievements.NAME_SUCK_NR_BLACKHOLE, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_UPGRADE_ALL_CHARACTERS:
			PostAchievementByID(Achievements.ID_UPGRADE_ALL_CHARACTERS, Achievements.ID_UPGRADE_ALL_CHARACTERS_GC, Achievements.NAME_UPGRADE_ALL_CHARACTERS, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS:
			PostAchievementByID(Achievements.ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS, Achievements.ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS_GC, Achievements.NAME_WIN_NR_CONSECUTIVE_ONLINE_VERSUS, achievementPercentCompleted, counter);
			break;
		case Achievements.ID_WIN_NR_ONLINE_VERSUS_TOTAL:
			PostAchievementByID(Achievements.ID_WIN_NR_ONLINE_VERSUS_TOTAL, Achievements.ID_WIN_NR_ONLINE_VERSUS_TOTAL_GC, Achievements.NAME_WIN_NR_ONLINE_VERSUS_TOTAL, achievementPercentCompleted, counter);
			break;
		}
	}
	
	/// <summary>
	/// Shorthand for a full unlock: passes 100 percent, which PostAchievementByID treats as
	/// reaching the unlock threshold, and a counter of 0.
	/// </summary>
	public static void PostAchievement(string achievementID)
	{
		PostAchievement(achievementID, 100, 0);
	}
	

	public static void SocialNetworkShowAchievements()
	{
	}
	
	public static void SocialNetworkShowLeaderboards()
	{
	}
	
	/// <summary>
	/// Always reports false, so any caller that checks it takes its unavailable path.
	/// </summary>
	public static bool SocialNetworkIsAvailable()
	{
        return false;
	}
	
	/// <summary>
	/// Must run before any leaderboard post. Without the handler, postingLeaderboard stays true
	/// after the first lookup and every later score only accumulates in the queue.
	/// </summary>
	public static void SocialNetworkInitialize()
	{
        if (GConst.SteamBuild && Steamworks.SteamInterface != null)
        {
            // Removing before adding keeps a single subscription even if this is called
            // repeatedly. Otherwise each score would be uploaded and the next lookup chained once
            // per duplicate handler.
            Steamworks.SteamInterface.Stats.LeaderboardFindResult -= new ResultEvent<LeaderboardFindResult>(OnLeaderboardFound);
            Steamworks.SteamInterface.Stats.LeaderboardFindResult += new ResultEvent<LeaderboardFindResult>(OnLeaderboardFound);
        }
	}
	
	/// <summary>
	/// Queues a score for a board and starts a lookup when none is running. Repeated posts to the
	/// same board overwrite the queued value with the latest score, not the higher one, and
	/// KeepBest on upload protects the server-side best. Outside Steam builds, or without a Steam
	/// interface, nothing is queued.
	/// </summary>
	private static void PostLeaderboardResultByID(string leaderboardID, int score)
	{
        if (GConst.SteamBuild && Steamworks.SteamInterface != null)
        {
			if (leaderboardsToPostTo.Keys.Contains(leaderboardID))
			{
				leaderboardsToPostTo[leaderboardID] = score;
			}
			else
			{
				leaderboardsToPostTo.Add(leaderboardID, score);
			}
			
			// If a lookup is already pending, the new entry waits in the queue and
			// OnLeaderboardFound picks it up when the current upload finishes.
			if (!postingLeaderboard)
			{
				// The board just posted becomes the current one. This also restarts the chain
				// after an earlier IO failure, and any entries left from that failure are drained
				// afterwards.
				currentLeaderboard = new KeyValuePair<string, int>(leaderboardID, score);
				postingLeaderboard = true;
				Steamworks.SteamInterface.Stats.FindLeaderboard(leaderboardID);
			}
        }
	}
	
	/// <summary>
	/// Resolves the board name for an enum value and queues the score through
	/// PostLeaderboardResultByID. coop only affects the per-level boards, and only the two totals
	/// get the demo suffix.
	/// </summary>
	public static void PostLeaderboardResult(Achievements.Leaderboard leaderboard, int score, bool coop=false)
	{
		switch(leaderboard)
		{
		case Achievements.Leaderboard.TotalMuffins:
			string leaderboardID = Achievements.ID_LEADERBOARD_TOTAL_MUFFINS_GC;
			// Demo builds post to a separate board whose name is the normal name plus "FREE".
			if (GConst.DemoBuild)
			{
				leaderboardID += "FREE";
			}
			PostLeaderboardResultByID(leaderboardID, score);
			break;
		case Achievements.Leaderboard.TotalOnlineVersusWins:
			// Uses the _GC name directly, like TotalMuffins, so this board skips
			// LeaderboardIDForLevel and ignores coop.
			string leaderboardID2 = Achievements.ID_LEADERBOARD_TOTAL_ONLINE_VERSUS_MATCHES_WON_GC;
			if (GConst.DemoBuild)
			{
				leaderboardID2 += "FREE";
			}

			PostLeaderboardResultByID(leaderboardID2, score);
			break;
		// Per-level boards pass coop through, so in Steam builds a co-op score goes to the
		// matching COOP board. These names get no "FREE" suffix in demo builds.
		case Achievements.Leaderboard.TotalMuffinsOnLevelBridge:
			PostLeaderboardResultByID(LeaderboardIDForLevel((int)GConst.Level.Level_Bridge, coop), score);
			break;
		case Achievements.Leaderboard.TotalMuffinsOnLevelCastle:
			PostLeaderboardResultByID(LeaderboardIDForLevel((int)GConst.Level.Level_Castle, coop), score);
			break;
		case Achievements.Leaderboard.TotalMuffinsOnLevelForest:
			PostLeaderboardResultByID(LeaderboardIDForLevel((int)GConst.Level.Level_Forest, coop), score);
			break;
		case Achievements.Leaderboard.TotalMuffinsOnLevelGhostTown:
			PostLeaderboardResultByID(LeaderboardIDForLevel((int)GConst.Level.Level_GhostTown, coop), score);
			break;
		case Achievements.Leaderboard.TotalMuffinsOnLevelGraveyard:
			PostLeaderboardResultByID(LeaderboardIDForLevel((int)GConst.Level.Level_Graveyard, coop), score);
			break;
		// The lava-pit member maps to Level_DemonGates, which LeaderboardIDForLevel turns into the
		// lava-pit board names.
		case Achievements.Leaderboard.TotalMuffinsOnLevelLavaPit:
			PostLeaderboardResultByID(LeaderboardIDForLevel((int)GConst.Level.Level_DemonGates, coop), score);
			break;
		case Achievements.Leaderboard.TotalMuffinsOnLevelWindMill:
			PostLeaderboardResultByID(LeaderboardIDForLevel((int)GConst.Level.Level_Windmill, coop), score);
			break;
		case Achievements.Leaderboard.TotalMuffinsOnLevelBeanstalk:
			PostLeaderboardResultByID(LeaderboardIDForLevel((int)GConst.Level.Level_Beanstalk, coop), score);
			break;
		case Achievements.Leaderboard.TotalMuffinsOnLevelChristmas:
			PostLeaderboardResultByID(LeaderboardIDForLevel((int)GConst.Level.Level_Christmas, coop), score);
			break;
		}
	}
}
