/*
 * Plays hospital levels of the first location from start to finish through the host's text
 * commands: clicks, drags, key presses and timed waits. After each stretch of commands, the tests
 * check the game's singletons, scene objects and the current profile. Each test starts either from
 * Play.Start with a new profile or from a job file split at known command lines, so the asserts
 * fall between phases of one run. Waits are simulated seconds and build on each other, so changing
 * one can move a patient past the state the next assert expects.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Hospital levels of the location "Australia" played from the map, through the host's
/// scenes and commands.
/// </summary>
public class LevelJobsTests : GameTest
{
	/// <summary>
	/// Read through the controller each time, so it follows whichever profile is current after
	/// NewProfile.
	/// </summary>
	static HH_Profile Profile { get { return HH_ProfileController.Instance.CurrentProfile; } }

	static HH_Patient FirstPatient()
	{
		// Finds the patient by its clone path, so with several patients in the scene it returns
		// the first match GameObject.Find meets; the tests take that to be the earliest arrival.
		return GameObject.Find("Patients/Patient(Clone)").GetComponent<HH_Patient>();
	}

	[Fact]
	public void ALevelFromTheMapIsPlayedThroughItsCutsceneTutorialAndPatientsWonSavedAndUnlocksTheNext()
	{
		Play.Start();
		Play.NewProfile();
		Play.Do("click btn_play", "wait 1", "click Level_1", "wait 1");
		// A new profile's level 1 opens with the location's cutscene before the loading screen.
		Assert.True(Play.Active("Cutscene_Australia"));
		Play.Do("wait 6");
		// After the 6 s cutscene, cutscene 0 is marked as played and the loading screen shows the
		// level's goal of 100.
		Assert.True(Profile.IsCutscenePlayed(0));
		Assert.Equal("100", Play.Text("LoadingScreen/Visual/LoadingLevel/Goal_text_2"));
		Play.Do("click btn_continue", "wait 2");
		Assert.True(Play.Active("Tutorial_au_1/TutorialInfo_au_1"));
		Assert.Equal(GameState.Tutorial, HH_GameController.Instance.State);
		Assert.True(Play.Active("Bed/Outline"));

		// The tutorial shows the bed outline, and seating a patient hides it; the asserts on
		// either side of this drag check both states.
		Play.Do("click TutorialInfo_au_1", "wait 7", "drag Patient(Clone) Seat1", "wait 1");
		Assert.Equal("Seat1", FirstPatient().CurrentPatientReceiver.name);
		Assert.False(Play.Active("Bed/Outline"));
		// The doctor's visit leaves the bed waiting on a pills order. The warehouse click fetches
		// the pills and the bed click delivers them. Nine seconds later the patient is cured for
		// 60 points and the bed is dirty.
		Play.Do("drag Patient(Clone) Bed", "click DoctorButton", "wait 3");
		HH_Bed bed = GameObject.Find("Bed").GetComponent<HH_Bed>();
		Assert.Equal(HH_Bed.BedState.Order, bed.state);
		Assert.True(Play.Active("Bed/OrderCloud/pills(Clone)"));
		Play.Do("click Warehouse", "wait 3");
		Assert.Equal(new[] { "pills" }, HH_Nurse.Instance.GetItemsInInventory());
		Play.Do("click Bed", "wait 9");
		Assert.Equal(1, HH_PointsController.Instance.CuredPatients);
		Assert.Equal(60, HH_PointsController.Instance.Points);
		Assert.Equal(HH_Bed.BedState.Dirty, bed.state);

		// Cleaning the bed and treating a second patient leaves trash in the nurse's inventory,
		// and the garbage click empties the inventory.
		Play.Do("click Bed", "wait 6", "drag Patient(Clone) Bed", "click DoctorButton", "wait 8", "click Bed", "wait 8");
		Assert.Contains("trash", HH_Nurse.Instance.GetItemsInInventory());
		Play.Do("click Garbage", "wait 8");
		Assert.Empty(HH_Nurse.Instance.GetItemsInInventory());
		Play.Do("drag Patient(Clone) Bed", "click DoctorButton", "wait 3", "click Warehouse", "click Bed");
		// With the third patient in care, two task markers show and the third stays hidden; 16 s
		// later the level ends as passed.
		Assert.True(Play.Active("HUD/Tasks/task_1") && Play.Active("HUD/Tasks/task_2") && !Play.Active("HUD/Tasks/task_3"));
		Play.Do("wait 16");
		Assert.False(Play.Active("HUD/Tasks/task_1"));
		Assert.Equal("Level 1 passed", Play.Text("LevelEnd/LevelNumber"));
		Assert.Equal(3, HH_PointsController.Instance.CuredPatients);
		// The level's points are saved as the score for location 0, level 0, and they also equal
		// the balance, which for a new profile starts at zero.
		Assert.Equal(HH_PointsController.Instance.Points, Profile.GetScore(0, 0));
		Assert.Equal(HH_PointsController.Instance.Points, Profile.Balance);
		// Reaching the star target sets the one-star achievement and unlocks level index 1, whose
		// map button shows as active back on the menu.
		Assert.True(Profile.GetStarTarget(0, 0));
		Assert.True(HH_AchievementsController.Instance.achievements.Single(a => a.ID == HH_AchievementsController.AchievementIDs.OneStarTarget).IsAchieved);
		Assert.True(Profile.IsLevelUnlocked(0, 1));
		Play.Do("click btn_menu", "wait 2");
		Assert.True(Play.Active("Level_2/ActivLvllButton"));
		Play.Do("click btn_map_back", "wait 1");
		Assert.Equal(HH_UIScreenState.MainMenu, HH_UIController.Instance.CurrentState);
		Assert.True(Play.Active("MainMenu/btn_play"));
	}

	[Fact]
	public void ALevelWhosePatientsAllLeaveIsLostAndUnlocksNothing()
	{
		Play.Start();
		Play.NewProfile();
		// The tutorial is dismissed and nobody is treated. After 110 s the first patient's health
		// is gone and its path ends at the controller's die vertex.
		Play.Do("click btn_play", "wait 1", "click Level_1", "wait 7", "click btn_continue", "wait 2", "click TutorialInfo_au_1", "wait 110");
		HH_Patient leaving = FirstPatient();
		Assert.True(leaving.HP <= 0);
		Assert.Equal(HH_PatientController.Instance.dieVertex, leaving.currentPath.list.Last());

		Play.Do("wait 30");
		// Losing all three patients fails the level: the score stays at -1, the unset value, and
		// the next level stays locked.
		Assert.Equal("Level 1 failed", Play.Text("LevelEnd/LevelNumber"));
		Assert.Equal(3, HH_PointsController.Instance.LostPatients);
		Assert.Equal(-1, Profile.GetScore(0, 0));
		Assert.False(Profile.IsLevelUnlocked(0, 1));
	}

	[Fact]
	public void AnUpgradeBoughtWithTheCoinsEarnedRaisesWhatTheBedBringsInTheNextLevel()
	{
		// The job file is cut at three command lines: the bed upgrade click, the click leaving the
		// coins screen, and the Return key that starts the next level.
		string[] lines = Play.Job("job-upgrade.txt");
		int shop = Array.IndexOf(lines, "click BedUpgrade");
		Play.Do(lines.Take(shop).ToArray());
		Assert.True(Profile.IsCanBuyFirstUpgrade);
		Assert.Equal(HH_UIScreenState.UpgradeScreen, HH_UIController.Instance.CurrentState);
		int balance = Profile.Balance;

		int refused = Array.IndexOf(lines, "click btn_coins_back"), play = Array.IndexOf(lines, "key Return");
		Play.Do(lines.Skip(shop).Take(refused - shop).ToArray());
		// Buying past the balance shows the not-enough-coins popup. The purchases that went
		// through leave upgrade 0 at level 2 and upgrade 1 at level 0, at a cost of 300.
		Assert.Equal("Not enough coins.", Play.Text("NotEnoughCoinsPopUp/text"));
		Assert.Equal(new[] { 2, 0 }, new[] { HH_ProfileController.Instance.GetUpgradeLevel(0), HH_ProfileController.Instance.GetUpgradeLevel(1) });
		Assert.Equal(balance - 300, Profile.Balance);
		Play.Do(lines.Skip(refused).Take(play - refused).ToArray());
		// Before the level starts the bed price reads 10, and the upgrade screen stays open with
		// its forward button.
		Assert.Equal(10, GameObject.Find("Bed").GetComponent<HH_Bed>().Price);
		Assert.True(Play.Active("HH_UIController/UpgradeScreen"), "no upgrade screen with a forward button to start the level");

		Play.Do(lines.Skip(play).ToArray());
		// The first patient brought 60 in level 1, with the same care.
		Assert.Equal(70, HH_PointsController.Instance.Points);
		// The 70 earned is added to what was left after spending 300.
		Assert.Equal(balance - 300 + 70, Profile.Balance);
	}

	[Fact]
	public void AShortPatientWithASmallIconAndNoBarIsSeatedAndDiagnosedAndATwoPartOrderSitsSideBySide()
	{
		Play.Start();
		Play.NewProfile();
		Play.Do("click btn_play", "wait 1", "click Level_1", "wait 7", "click btn_continue", "wait 2");
		// The patients of this level come with a disease icon at half size.
		HH_PatientController.Instance.patientPrefabs[0].transform.Find("DiseaseSprite").localScale = new Vector3(0.5f, 0.5f, 1);
		Play.Do("click TutorialInfo_au_1", "wait 7");
		HH_Patient patient = FirstPatient();
		// The spawned patient's height, health bar and orders are overridden before it is seated,
		// so seating and diagnosis run for a short patient with no bar; its single order holds two
		// pills items.
		patient.height = 60;
		patient.HealthBar = null;
		patient.Orders = new[] { "item:pills,item:pills" };
		Play.Do("drag Patient(Clone) Seat1", "wait 1");
		Assert.Equal("Seat1", patient.CurrentPatientReceiver.name);
		// Diagnosis is started by hand as a coroutine and given one second; the disease sprite
		// keeps the half scale set on the prefab.
		patient.StartCoroutine(patient.Diagnose());
		Play.Do("wait 1");
		Assert.True(patient.diagnosed);
		Assert.Equal(0.5f, patient.diseaseSprite.localScale.x);

		Play.Do("drag Patient(Clone) Bed", "click DoctorButton", "wait 3");
		// The pills have no offsets of their own: a pair sits 5 to the left and 5 to the right.
		Transform cloud = GameObject.Find("Bed/OrderCloud").transform;
		Assert.Equal(new[] { -5f, 5f }, new[] { cloud.GetChild(0).localPosition.x, cloud.GetChild(1).localPosition.x });
	}
}
