/*
 * Drives whole runs of the game: Play clears the statics that outlive a run, registers every
 * scene, loads the first one and then feeds text commands such as click, wait, key and type to
 * Program.Run, reading results back through GameObject.Find and the game's singletons. Each test
 * starts its own run with Play.Start; Play.Quit followed by a second Play.Start stands for closing
 * and reopening the game, so what the second run finds can only have come from what the first one
 * saved.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game from the logos as the host does, after clearing what the game keeps in statics for the
/// whole process (one test is one run of the game).
/// </summary>
public static class Play
{
	/// <summary>
	/// Must run before the scenes are registered and loaded, so that no window list, pack list,
	/// save path or waiting flag left by an earlier test carries into this run.
	/// </summary>
	public static void ResetStatics()
	{
		HH_UIAnimatingWindow.windows.Clear();
		SetStatic(typeof(HH_OtherThread), "instance", null);
		SetStatic(typeof(HH_UILevelSelect), "packs", null);
		SetStatic(typeof(HH_SaveController), "pathLoaded", false);
		HH_SaveController.path = string.Empty;
		SetStatic(typeof(HH_UIController), "WaitingMessageKey", string.Empty);
		SetStatic(typeof(HH_UIController), "IsWaitingOffer", false);
		SetStatic(typeof(HH_UIController), "IsWaitingLanguageScreen", false);
		SetStatic(typeof(HH_UIDownloadDlcPopUp), "dlcContainer", null);
		SetStatic(typeof(GoogleMarketModule), "isRecallingToMarket", false);
		HH_UIController.anyMenuButtonPressed = false;
		HH_GameController.FocusStatus = true;
	}

	static void SetStatic(Type type, string field, object value)
	{
		// Public and non-public statics alike are found by name; a name with no field makes
		// GetField return null, and the SetValue call then throws, failing the test.
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}

	/// <summary>A run of the game: the logos, then the game scene.</summary>
	public static void Start()
	{
		ResetStatics();
		Scenes.RegisterAll();
		EngineDriver.LoadScene(Scenes.First);
		// Long enough for the logos to give way to the game scene, since the first test expects
		// the profile screen right after Start.
		EngineDriver.Run(8f);
	}

	/// <summary>The process ends; the saves the game's worker thread has queued land first.</summary>
	public static void Quit()
	{
		Thread.Sleep(500);
		EngineDriver.Reset();
	}

	/// <summary>Starts a run from the logos and gives the commands of a commands file, but screen and quit.</summary>
	public static string[] Job(string file)
	{
		ResetStatics();
		Scenes.RegisterAll();
		EngineDriver.LoadScene(Scenes.First);
		// Paths are taken from the test's base directory; lines are trimmed, and blank ones, '#'
		// comments and the screen and quit commands are dropped. Nothing is run here, and unlike
		// Start the engine is not advanced.
		return System.IO.File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, file)).Select(l => l.Trim())
			.Where(l => l.Length > 0 && !l.StartsWith("#") && l != "screen" && l != "quit").ToArray();
	}

	public static void Do(params string[] commands)
	{
		// Commands run one after another in the order given.
		foreach (string command in commands)
			Program.Run(command);
	}

	/// <summary>A first run's profile screen: the first slot, with the name the field offers.</summary>
	public static void NewProfile()
	{
		// Creates the profile in slot 0 with the name the field offers, leaving the main menu up
		// for the btn_play clicks that follow in the tests.
		Do("click btn_profile_0", "wait 1", "click btn_create", "wait 1");
	}

	public static void Erase()
	{
		Do("click name_input");
		// Eight backspaces clear a name of up to eight characters, such as the offered "Player 1";
		// any longer text would keep its start.
		for (int i = 0; i < 8; i++)
			Do("key Backspace");
	}

	public static bool Active(string path)
	{
		// A null from GameObject.Find counts as not shown; a missing object and one that Find
		// passes over are not told apart.
		return GameObject.Find(path) != null;
	}

	public static string Text(string path)
	{
		// A path Find does not resolve gives a NullReferenceException, which fails the test.
		return GameObject.Find(path).GetComponent<tk2dTextMesh>().text;
	}
}

public class GameJobsTests : GameTest
{
	[Fact]
	public void AFirstRunOpensTheProfileScreenAndEscapeOnTheMainMenuLeavesItUp()
	{
		Play.Start();
		// With no profile saved yet, the run stops on the profile screen rather than the main
		// menu.
		Assert.Equal(HH_UIScreenState.AccountsPopUp, HH_UIController.Instance.CurrentState);
		Assert.True(Play.Active("AccountsPopUp/btn_profile_0"));

		// Escape on the main menu must not leave it.
		Play.Do("click btn_accounts_back", "wait 1", "key Escape", "wait 1");
		Assert.Equal(HH_UIScreenState.MainMenu, HH_UIController.Instance.CurrentState);
		Assert.True(Play.Active("HH_UIController/MainMenu/btn_play"));
		Assert.True(Play.Active("MainMenu/logo") && !Play.Active("MainMenu/logo_collectors"));
	}

	[Fact]
	public void ProfilesAreCreatedWithCleanNamesDeletedAndFoundByTheNextRun()
	{
		Play.Start();
		Play.Do("click btn_profile_0", "wait 1");
		Play.Erase();
		Play.Do("click btn_create", "wait 1");
		// Creating with an emptied name must not make a profile in slot 0.
		Assert.False(HH_ProfileController.Instance.ProfileExists(0));
		// "Ann   Lee" holds three spaces; the profile is later read back as "Ann Lee", so inner
		// runs of spaces collapse to one.
		Play.Do("click name_input", "type Ann   Lee", "click btn_create", "wait 1", "click btn_profile", "wait 1", "click btn_profile_1", "wait 1");
		Assert.Equal("Player 1", GameObject.Find("name_input").GetComponent<tk2dUITextInput>().Text);
		Play.Erase();
		// The typed "Ann Lee" matches the cleaned name already saved, which brings up the
		// duplicate message.
		Play.Do("type Ann Lee", "click btn_create", "wait 1");
		Assert.Equal("A profile with this name already exists.\nPlease choose another name.", Play.Text("InfoPopUp/text"));
		// The field keeps "Ann Lee" after the message, so typing "2" gives "Ann Lee2".
		Play.Do("click btn_info_ok", "wait 1", "click name_input", "type 2", "click btn_create", "wait 1", "click btn_profile", "wait 1");
		Assert.Equal("Ann Lee2", Play.Text("btn_profile_1/name"));
		Play.Do("click btn_delete_1", "wait 1", "click btn_delete_yes", "wait 1", "click btn_profile_0", "wait 1");
		Assert.Equal("Ann Lee", HH_ProfileController.Instance.CurrentProfile.name);
		HH_ProfileController.Instance.CurrentProfile.SetScore(0, 0, 120);
		HH_ProfileController.Instance.Save();
		Play.Quit();

		// The second run must open straight on the main menu with slot 0's profile and score, and
		// without the deleted slot 1.
		Play.Start();
		Assert.Equal(HH_UIScreenState.MainMenu, HH_UIController.Instance.CurrentState);
		Assert.Equal("Ann Lee", HH_ProfileController.Instance.CurrentProfile.name);
		Assert.Equal(120, HH_ProfileController.Instance.CurrentProfile.GetScore(0, 0));
		Assert.False(HH_ProfileController.Instance.ProfileExists(1));
	}

	[Fact]
	public void TheMapShowsTheFirstLevelOpenAndRefusesTheLockedOne()
	{
		Play.Start();
		Play.NewProfile();
		Play.Do("click btn_play", "wait 1");
		// Only the first level's button is active, and the second location shows as locked.
		Assert.True(Play.Active("Level_1/ActivLvllButton"));
		Assert.True(Play.Active("Level_2/NonActivLvllButton"));
		Assert.True(Play.Active("Mexico/locked"));

		// Clicks on the locked level and location must load nothing and leave the map on location
		// 0.
		Play.Do("click Level_2", "wait 2", "click Mexico", "wait 2");
		Assert.False(Play.Active("LoadingScreen"));
		Assert.Equal(HH_UIScreenState.LevelSelectPopUp, HH_UIController.Instance.CurrentState);
		Assert.Equal(0, HH_UILevelSelect.Instance.CurrentLocation);
	}

	[Fact]
	public void ALevelUnlockedInAnotherLocationIsSavedThereAndLeavesTheShownButtons()
	{
		Play.Start();
		Play.NewProfile();
		Play.Do("click btn_play", "wait 1");
		// Unlocking level 1 of location 1 is recorded for that location only, and the shown map
		// keeps its inactive Level_2 button.
		Assert.True(HH_UILevelSelect.Instance.UnlockLevel(1, 1));
		Assert.True(HH_ProfileController.Instance.CurrentProfile.IsLevelUnlocked(1, 1));
		Assert.False(HH_ProfileController.Instance.CurrentProfile.IsLevelUnlocked(0, 1));
		Assert.True(Play.Active("Level_2/NonActivLvllButton"));
	}

	[Fact]
	public void AfterTheGameSceneIsReloadedThePacksUpdateTheNewMap()
	{
		Play.Start();
		Play.NewProfile();
		// The pack list is updated once before the game scene reloads and once after, so the
		// second update must reach the map of the new scene.
		HH_UILevelSelect.UpdatePacks();
		Application.LoadLevel("Game");
		Play.Do("wait 1");
		// Marking the first product as bought makes the second update record location 1 as bought.
		HH_InAppsController.Instance.inAppsInfo.currentPlatform.products[0].PurchasedInStore = true;
		HH_UILevelSelect.UpdatePacks();
		Assert.True(HH_ProfileController.Instance.CurrentProfile.IsLocationBought(1));
	}

	[Fact]
	public void ALevelPausesWithItsClockStoppedAndResumesWithEscapeAndAPauseDuringTheTutorialKeepsTheTutorialsStop()
	{
		Play.Start();
		Play.NewProfile();
		Play.Do("click btn_play", "wait 1", "click Level_1", "wait 8", "click btn_continue", "wait 3");
		// The tutorial has stopped the clock; pausing and resuming must keep it stopped and the
		// tutorial up.
		float tutorialTime = HH_GameController.Instance.GameTime;
		Play.Do("key Escape", "wait 1", "click btn_resume", "wait 3");
		Assert.Equal(tutorialTime, HH_GameController.Instance.GameTime);
		Assert.Equal(GameState.Tutorial, HH_GameController.Instance.State);
		Assert.True(Play.Active("Tutorial_au_1/TutorialInfo_au_1"));

		Play.Do("click TutorialInfo_au_1", "wait 1", "click btn_pause", "wait 1");
		Assert.True(Play.Active("Pause/btn_resume"));
		float gameTime = HH_GameController.Instance.GameTime;
		// While paused, three more seconds must leave the game clock unchanged.
		Play.Do("wait 3");
		Assert.Equal(gameTime, HH_GameController.Instance.GameTime);

		Play.Do("key Escape", "wait 1");
		Assert.True(Play.Active("HUD/btn_pause"));
		Assert.Equal(GameState.Game, HH_GameController.Instance.State);
		Assert.True(HH_GameController.Instance.GameTime > gameTime);
	}

	[Fact]
	public void APackPurchaseEndsUnpaidAndTheDownloadPopupStops()
	{
		Play.Start();
		Play.NewProfile();
		// With no store to pay, restoring and choosing the pack leave it unbought and Mexico
		// locked.
		Play.Do("click btn_restore", "wait 1", "click btn_play", "wait 1", "click Pack_CE", "wait 2");
		Assert.False(HH_UILevelSelect.Packs[1].Bought);
		Assert.True(Play.Active("Mexico/locked"));

		Transform download = HH_UIController.Instance.transform.Find("DownloadDLCPopUp");
		// The popup is given a HH_UIWindowScaling for its "window" field, set through Scenes.Set,
		// before Show is called directly.
		Scenes.Set(download.GetComponent<HH_UIDownloadDlcPopUp>(), "window", download.gameObject.AddComponent<HH_UIWindowScaling>());
		// The second argument is asserted below as the popup's local y.
		HH_UIDownloadDlcPopUp.Show(AdSystemBridge.instance.GetDlc("CE"), 40);
		Assert.Equal(40, download.localPosition.y);
		Play.Do("wait 1");
		// A second later the DLC is still in state None, and the stop button then hides the popup.
		Assert.Equal(DlcState.None, AdSystemBridge.instance.GetDlc("CE").state);
		Play.Do("click btn_stop", "wait 1");
		Assert.False(Play.Active("DownloadDLCPopUp"));
	}

	[Fact]
	public void TheWallpaperButtonReportsFailureAndTheAdSystemsCoinsReachTheProfile()
	{
		Play.Start();
		Play.NewProfile();
		Play.Do("click btn_wallpaper", "wait 3");
		Assert.Equal("The wallpapers could not be saved.", Play.Text("InfoPopUp/text"));
		Play.Do("click btn_info_ok", "wait 1");

		// Points come in through the explicit adsystem.IPoints interface; 25 must land on the
		// profile's balance and show in the info popup.
		Assert.True(((adsystem.IPoints)AdSystemBridge.instance).OnPointsReceived(25));
		Play.Do("wait 1");
		Assert.Equal(25, HH_ProfileController.Instance.CurrentProfile.Balance);
		Assert.Equal("You have got 25 coins!", Play.Text("InfoPopUp/text"));
	}
}
