/*
 * Runs the store and purchase flows of several build variants, chosen with --gconst options,
 * through a host in this process. Every launch starts a returning player with 3 level-up points,
 * so a failed purchase can be checked by that count staying at 3. Purchases are expected to fail
 * except in the one test that sets CmBillingAndroid.Paid, and Dispose clears that static flag
 * after each test so no later test sees it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The store flows (issue 7) from the host, within the 3 s before the licence refusal quits. Every stand-in
// answers unpaid; only PaidBillingOfAllLevelsClearsTheDemoLock sets one to paid, and resets it.
public class StoreTests : IDisposable
{
	/// <summary>
	/// Four arrow presses from the first level reach the Outback in the level list.
	/// </summary>
	const string ToOutback = "buttonSinglePlayer, press RightArrow, press RightArrow, press RightArrow, press RightArrow";
	readonly StringWriter output = new StringWriter();
	HostRunner host;

	/// <summary>
	/// xUnit calls this after each test, so a failing assertion cannot leave the flag set for later
	/// tests.
	/// </summary>
	public void Dispose() { CmBillingAndroid.Paid = false; }

	void Launch(string args, string prefs = "")
	{
		// Every run starts with 3 points, which the purchase tests later check are unchanged.
		string file = HostRun.Prefs("FIRST_TIME_RUNNING_GAME=0 L.U.P.Slot_0=3 " + prefs);
		host = new HostRunner(("--movie 0.1 --prefs " + file + " " + args).Trim().Split(' '), output);
		host.Run(new StringReader("frames 20\n"));
	}

	// Steps: host commands, or a button name (a click and the frames of its press animation).
	string Do(string steps) { return HostRun.Do(host, output, steps); }

	[Fact]
	public void DemoLocksLaterLevelsBehindTheBuyPopUpWhoseButtonsLinkWaitAndClose()
	{
		// The Outback is unlocked by prefs, so the lock met here comes from the demo build and not
		// from level progress.
		Launch("--gconst DemoBuild=true", "LevelUnlockedLevel_OutbackSlot_0_Mode_0=1");
		Assert.Contains("button buttonGetFullVersion", Do(ToOutback + ", buttonPlayLevelSelect, screen"));
		Assert.DoesNotContain("buttonGetFullVersion", Do("buttonDismissPopup, screen"));
		Assert.Contains("[OpenURL] http://itunes.apple.com/", Do("buttonPlayLevelSelect, buttonGetFullVersion"));
		string waiting = Do("buttonPlayLevelSelect, buttonUnlockAllLevels, wait 0.3, screen");
		Assert.Contains("button buttonPurchaseFinish", waiting);
		Assert.DoesNotContain("[scene] GamePlay", waiting);
		// A purchase still waiting must neither load the level nor write the demo-levels pref.
		Assert.Equal(-1, PlayerPrefs.GetInt("DEMO_MODE_LVLS", -1));
	}

	[Fact]
	public void OuyaBuyPointsMenuListsTheFiveProductsAndBuyingEndsInFailure()
	{
		Launch("--gconst OuyaBuild=true");
		// Splitting on ": Buy " gives one more piece than there are matches, so five product texts
		// give six pieces.
		Assert.Equal(5, Do("buttonSinglePlayer, buttonBuyMorePoints, screen").Split(": Buy ").Length - 1);
		Assert.Contains("text purchaseStatusMessage: Purchase failed! Err: payment not made 1", Do("buttonBuyPoints15, screen"));
		Assert.Equal(3, PlayerPrefs.GetInt("L.U.P.Slot_0"));
	}

	[Theory]
	[InlineData("")]
	[InlineData("--gconst UseAmazonIAP=true")]
	[InlineData("--gconst ChinaMobile=true")]
	public void BuyingPointsEndsInTheFailureMessageAndThePointsStay(string build)
	{
		Launch(build);
		// The line break right after "failed" requires the message to end there, with no error
		// detail after it.
		Assert.Contains("text purchaseStatusMessage: Purchase failed\n", Do("buttonSinglePlayer, buttonBuyMorePoints, buttonBuyPoints5, screen").Replace("\r", ""));
		Assert.Equal(3, PlayerPrefs.GetInt("L.U.P.Slot_0"));
	}

	[Fact]
	public void DemoStopsThePlayerLevelAtTwenty()
	{
		Launch("--gconst DemoBuild=true", "PLAYER_LEVELSlot_0_Mode_0=20 LevelUnlockedLevel_MeadowSlot_0_Mode_0=1");
		// The long wait lets the run play on, so reaching the cap of 20 shows the max level text.
		Assert.Contains("text PlayerLevel: Max Player level", Do("buttonSinglePlayer, buttonPlayLevelSelect, wait 2, press RightArrow, press UpArrow, press Z, wait 20, screen"));
	}

	[Fact]
	public void DemoRestorePurchasesEndsInTheRestoreFailedMessage()
	{
		Launch("--gconst DemoBuild=true");
		Assert.Contains("text textTitle: Restoring purchases failed", Do("buttonOptions, buttonRestorePurchases, screen"));
	}

	[Fact]
	public void PaidBillingOfAllLevelsClearsTheDemoLock()
	{
		Launch("--gconst ChinaMobile=true --gconst DemoBuild=true", "LevelUnlockedLevel_OutbackSlot_0_Mode_0=1");
		// Paid is set only around the play click so the billing call answers paid, then set back
		// before anything else runs.
		CmBillingAndroid.Paid = true;
		Do(ToOutback + ", buttonPlayLevelSelect, frames 2");
		CmBillingAndroid.Paid = false;
		Assert.Equal(0, PlayerPrefs.GetInt("DEMO_MODE_LVLS", -1));
		Do("buttonSinglePlayer, buttonPlayLevelSelect, wait 0.5");
		Assert.Equal("GamePlay", Application.loadedLevelName);
		// After the demo lock clears, Play loads gameplay and hands the Outback over as level 6.
		Assert.Equal(6, PlayerPrefs.GetInt("LevelToLoad"));
	}

	[Theory]
	[InlineData("")]
	[InlineData("--gconst UseAmazonIAP=true")]
	[InlineData("--gconst OuyaBuild=true")]
	[InlineData("--gconst ChinaMobile=true")]
	public void AfterDeathBuyingPointsFromTheUpgradeScreenEndsInAFailureThatStaysAndOkGoesBack(string build)
	{
		string file = HostRun.TempPrefs();
		// Each line is type, key and value separated by tabs; leaving out the first-time flag
		// makes the host start straight in the first level.
		File.WriteAllText(file, "i\tnoob at deviceSlot_0\t0\ni\tL.U.P.Slot_0\t3\n"); // a first launch plays the first level, no hints
		host = new HostRunner(("--movie 0.1 --prefs " + file + " " + build).Trim().Split(' '), output);
		host.Run(new StringReader("frames 15\n"));
		// The player walks toward the side opposite the sign of its x position, holding the key
		// for 3 s, then waits 5 s.
		string pit = GamePlayController.Instance.playerController.XForm.position.x > 0 ? "LeftArrow" : "RightArrow";
		Do("key " + pit + " down, wait 3, key " + pit + " up, wait 5");
		// Builds differ in which failure text they give, so either wording is accepted after the
		// long wait.
		Assert.Matches("text BuyPointsConnection: Purchase (failed|not made)", Do("ButtonLevelUpCharacters, ButtonBuyPoints, ButtonBuy5, wait 31, screen"));
		Assert.Equal(3, PlayerPrefs.GetInt("L.U.P.Slot_0"));
		Assert.Contains("button ButtonBuyPoints", Do("ButtonFinishTransaction, screen"));
	}
}
