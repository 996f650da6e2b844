/*
 * Covers profile and save code that needs no level: the profile's text form and reset, pack state,
 * ad points that arrive before any profile exists, the background save worker, and scrambled
 * container files with their backup. Files go into the per-test data folder. Static listeners are
 * removed in a finally block, and the save worker's instance is released at the end of its test.
 */
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	[Fact]
	public void TheSavedFormReadsBackTheSameProgressIncludingUnplayedLevelsAndUpgradesPerLocation()
	{
		HH_Profile profile = ScriptableObject.CreateInstance<HH_Profile>();
		profile.easyMode = true;
		profile.Balance = 340;
		profile.MusicVolume = 0.25f;
		// Sets values across locations and levels and leaves others unset, so the read-back shows
		// which defaults the text form keeps.
		profile.SetScore(0, 0, 120);
		profile.SetLostPatients(0, 0, 0);
		profile.SetRelaxed(0, 0, true);
		profile.UnlockLevel(0, 1);
		profile.BuyLocation(1, true);
		profile.LocationSaveDatas[0].SetUpgradeLevel(3, 2);
		profile.LocationSaveDatas[1].SetUpgradeLevel(1, 1);
		profile.SetMinigameTutorial(2, true);

		HH_Profile read = ScriptableObject.CreateInstance<HH_Profile>();
		read.FromString(profile.ToString(), Path.Combine(DataDir, "profile0.hh"));

		// Matching ToString output is the main check; the field asserts after it test single
		// getters.
		Assert.Equal(profile.ToString(), read.ToString());
		Assert.True(read.easyMode && read.GetRelaxed(0, 0) && !read.GetRelaxed(0, 1));
		Assert.Equal(0.25f, read.MusicVolume);
		// Unset scores and lost-patient counts read back as -1, unset upgrades as 0 and unset
		// tutorial flags as false.
		Assert.Equal(new[] { 120, -1 }, new[] { read.GetScore(0, 0), read.GetScore(0, 1) });
		Assert.Equal(new[] { 0, -1 }, new[] { read.GetLostPatients(0, 0), read.GetLostPatients(0, 14) });
		Assert.True(read.IsLevelUnlocked(0, 1) && !read.IsLevelUnlocked(0, 2) && read.IsLocationBought(1));
		Assert.Equal(new[] { 2, 0, 1, 0 }, new[] { read.LocationSaveDatas[0].GetUpgradeLevel(3), read.LocationSaveDatas[1].GetUpgradeLevel(3), read.LocationSaveDatas[1].GetUpgradeLevel(1), read.LocationSaveDatas[2].GetUpgradeLevel(1) });
		Assert.True(read.GetMinigameTutorial(2) && !read.GetMinigameTutorial(1));
	}

	[Fact]
	public void LockEverythingLeavesANewGamesProgress()
	{
		HH_Profile profile = ScriptableObject.CreateInstance<HH_Profile>();
		profile.UnlockLocation(2);
		profile.BuyLocation(2, true);
		profile.SetScore(0, 3, 50);
		profile.LocationSaveDatas[0].SetUpgradeLevel(0, 3);

		profile.LockEverything();

		// After LockEverything, ToString equals a fresh profile's, which has location 0 bought and
		// unlocked and its level 0 unlocked.
		Assert.Equal(ScriptableObject.CreateInstance<HH_Profile>().ToString(), profile.ToString());
		Assert.True(profile.IsLocationBought(0) && profile.IsLocationUnlocked(0) && profile.IsLevelUnlocked(0, 0));
		Assert.False(profile.IsLocationUnlocked(2) || profile.IsLocationBought(2) || profile.IsLevelUnlocked(0, 1));
		Assert.Equal(-1, profile.GetScore(0, 3));
		Assert.Equal(0, profile.LocationSaveDatas[0].GetUpgradeLevel(0));
	}

	[Fact]
	public void ThePackStateIsOneLiveObjectPerCodeAndAPackOnDiskIsReady()
	{
		// The scene holds only the bridge object, so that its static instance exists.
		EngineDriver.RegisterScene("t", () => Scenes.Object("AdSystemBridge", null, typeof(AdSystemBridge)));
		EngineDriver.LoadScene("t");
		AdSystemBridge bridge = AdSystemBridge.instance;
		DlcStateContainer ce = bridge.GetDlc("CE");
		bridge.SetupDlc(new[] { "CE", "SE" });

		// GetDlc keeps one live container per code, including a code handed out before SetupDlc.
		Assert.Same(ce, bridge.GetDlc("CE"));
		Assert.NotSame(ce, bridge.GetDlc("SE"));
		Assert.Equal(DlcState.None, ce.state);

		Directory.CreateDirectory(AdSystemBridge.DlcPath);
		// A file named code + ".unity3d" in DlcPath makes that pack Ready.
		File.WriteAllText(AdSystemBridge.DlcPath + "SE.unity3d", "bundle");
		Assert.Equal(DlcState.Ready, bridge.GetDlc("SE").state);
	}

	[Fact]
	public void CoinsGrantedWithNoProfileWaitAndAreCreditedWhenOneIsSelected()
	{
		int raised = 0;
		// Sums the counts and returns false; it is removed in finally because the event is static.
		System.Func<int, bool> listener = count => { raised += count; return false; };
		AdSystemBridge.OnPointsReceivedFunction += listener;
		try
		{
			Play.Start();
			adsystem.IPoints points = AdSystemBridge.instance;
			// With no profile selected, OnPointsReceived still returns true for 5 and for 10, and
			// the 15 becomes the new profile's balance.
			Assert.True(points.OnPointsReceived(5));
			Assert.True(points.OnPointsReceived(10));
			Assert.Equal(15, raised);

			Play.NewProfile();
			Assert.Equal(15, HH_ProfileController.Instance.CurrentProfile.Balance);
		}
		finally
		{
			AdSystemBridge.OnPointsReceivedFunction -= listener;
		}
	}

	[Fact]
	public void TheSaveWorkerRunsJobsAfterAReleaseAndAfterAJobThatThrows()
	{
		// Enqueue followed by release makes the next Instance a new worker. Its first job throws,
		// and the second must still run and signal within 2 s.
		HH_OtherThread.Instance.Enqueue(() => { });
		HH_OtherThread.ReleaseInstance();
		ManualResetEvent done = new ManualResetEvent(false);

		HH_OtherThread.Instance.Enqueue(() => { throw new IOException("disk full"); });
		HH_OtherThread.Instance.Enqueue(() => done.Set());

		Assert.True(done.WaitOne(2000));
		HH_OtherThread.ReleaseInstance();
	}
}

public class SaveDataContainerTests : GameTest
{
	string File0 { get { return Path.Combine(DataDir, "options.hh"); } }

	/// <summary>
	/// Builds a container with one int, one float and one string entry.
	/// </summary>
	static HH_SaveDataContainer Container(int coins, string name)
	{
		HH_SaveDataContainer c = new HH_SaveDataContainer();
		c.IntDataEntries["Coins"] = coins;
		c.FloatDataEntries["Volume"] = 0.5f;
		c.StringDataEntries["Name"] = name;
		return c;
	}

	[Fact]
	public void AContainerReadsBackFromItsScrambledFile()
	{
		File.WriteAllText(File0, string.Empty);
		Container(7, "Ann Lee").SaveAndEncrypt(File0);

		// The name is not readable in the file, yet it reads back along with the int and the
		// float.
		Assert.DoesNotContain("Ann", File.ReadAllText(File0));
		HH_SaveDataContainer read = HH_SaveDataContainer.LoadAndDecrypt(File0);
		Assert.Equal(7, read.IntDataEntries["Coins"]);
		Assert.Equal(0.5f, read.FloatDataEntries["Volume"]);
		Assert.Equal("Ann Lee", read.StringDataEntries["Name"]);
	}

	[Fact]
	public void AContainerWithNoStringsReadsBackItsLastFloat()
	{
		File.WriteAllText(File0, string.Empty);
		HH_SaveDataContainer c = Container(7, "Ann");
		// With the strings cleared, the float is the last entry saved and must still read back.
		c.StringDataEntries.Clear();
		c.SaveAndEncrypt(File0);

		Assert.Equal(0.5f, HH_SaveDataContainer.LoadAndDecrypt(File0).FloatDataEntries["Volume"]);
	}

	[Fact]
	public void SavesOfOneContainerFromTheMainThreadAndTheWorkerAllLand()
	{
		File.WriteAllText(File0, string.Empty);
		HH_SaveDataContainer c = Container(7, "Ann");
		StringWriter log = new StringWriter();
		TextWriter console = System.Console.Out;
		System.Console.SetOut(log);
		// Runs 100 saves each from a worker thread and the main thread on one container and file;
		// any "Exception" text written to Console counts as failure, so Console output is
		// captured.
		Thread worker = new Thread(() => { for (int i = 0; i < 100; i++) c.SaveAndEncrypt(File0); });
		worker.Start();
		for (int i = 0; i < 100; i++)
			c.SaveAndEncrypt(File0);
		worker.Join();
		System.Console.SetOut(console);

		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void ABrokenFileFallsBackToTheBackupAndThenToAnEmptyFile()
	{
		File.WriteAllText(File0, string.Empty);
		Container(1, "first").SaveAndEncrypt(File0);
		Container(2, "second").SaveAndEncrypt(File0);
		// After two saves the first save is the "_backup" file, and breaking the main file makes
		// loading fall back to it.
		File.WriteAllText(File0, "broken");

		Assert.Equal("first", HH_SaveDataContainer.LoadAndDecrypt(File0).StringDataEntries["Name"]);

		// With both files broken, loading returns an empty container and resets the main file to
		// empty text.
		File.WriteAllText(File0 + "_backup", "broken");
		HH_SaveDataContainer empty = HH_SaveDataContainer.LoadAndDecrypt(File0);
		Assert.Empty(empty.IntDataEntries);
		Assert.Equal(string.Empty, File.ReadAllText(File0));
	}
}
