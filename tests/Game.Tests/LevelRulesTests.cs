/*
 * Checks level rules at two depths. A level text resource is parsed and scored against its targets
 * without a scene, and level 2 of the location is run in the engine to watch arrivals, the waiting
 * line, infection damage, a special room and upgrade previews. Achievements are checked on a bare
 * object. In the scene tests, waits count simulated seconds from the continue click, so each wait
 * fixes when the next count is taken.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Level data, targets, coins, the patients' schedule and waiting line, upgrades, achievements.
/// </summary>
public class LevelRulesTests : GameTest
{
	[Fact]
	public void ALevelFileGivesItsScheduleAndItsTargetsAreReachedFromThePointsWhichStayAsCoins()
	{
		// Patients are due at 20, 120, 250, 400 and 550, in tenths of a second (550 is the fifth
		// patient's 55 s below); the third carries two pills orders and the fifth none.
		HH_Level level = HH_Level.LoadFromText(HH_StreamingAssets.LoadTextFromResources("Levels/Australia 2"));
		Assert.Equal(new[] { 20, 120, 250, 400, 550 }, level.Patients.Select(p => p.Time));
		Assert.Equal(new[] { "item:pills", "item:pills" }, level.Patients[2].Orders);
		Assert.Empty(level.Patients[4].Orders);
		Assert.Equal(new[] { 300 }, level.HarmfulConditions);
		Assert.Empty(level.ObjectIDsToDisable);

		Play.Start();
		HH_ProfileController.Instance.CurrentProfile.Balance = 50;
		HH_PointsController.Instance.Reset();
		// 179 points misses the target and 180 reaches it. The star target is not met at 180 but
		// is met at 240.
		HH_PointsController.Instance.Add(179);
		Assert.False(level.TargetReached());
		HH_PointsController.Instance.Add(1);
		Assert.True(level.TargetReached());
		Assert.False(level.StarTargetReached());
		HH_PointsController.Instance.Add(60);
		Assert.True(level.StarTargetReached());
		// Points also flow into the balance, 50 + 240 = 290, while OldBalance keeps the 50 held
		// before the Reset.
		Assert.Equal(290, HH_ProfileController.Instance.CurrentProfile.Balance);
		Assert.Equal(50, HH_PointsController.Instance.OldBalance);
	}

	static int Patients()
	{
		// Counts the patients present as children of the location's patient holder.
		return GameObject.Find("Australia/Patients").transform.childCount;
	}

	[Fact]
	public void PatientsComeAtTheirTimesAndWaitOutsideWhileTheLineIsFull()
	{
		Play.Start();
		Play.NewProfile();
		HH_GameController.Instance.LoadLevel("Australia", 2);
		Play.Do("wait 7");
		// The infection machine's damage is left out here: it would empty the line before it fills.
		HH_InfectionMachine.Instance.Damage = 0;
		Play.Do("click btn_continue", "wait 1.5");
		// Counting from the continue click: at 1.5 s no one has come, by 2.5 s the first patient
		// (due at 20) is in, and the second (due at 120) is in by 12.5 s.
		Assert.Equal(0, Patients());
		Play.Do("wait 1");
		Assert.Equal(1, Patients());
		Play.Do("wait 9");
		Assert.Equal(1, Patients());
		Play.Do("wait 1");
		Assert.Equal(2, Patients());

		// The fifth is due at 55 s, but the line holds four until its head leaves (health gone, at about
		// 61 s); the fifth comes in 3 s later.
		Play.Do("wait 45");
		// Four patients are in at 57.5 s, still four at 62.5 s, and five by 66.5 s.
		Assert.Equal(4, Patients());
		Play.Do("wait 5");
		Assert.Equal(4, Patients());
		Play.Do("wait 4");
		Assert.Equal(5, Patients());
	}

	/// <summary>Level 2 from a new profile, its tutorial clicked away and its first patient in.</summary>
	static void PlayLevelTwo()
	{
		Play.Start();
		Play.NewProfile();
		HH_GameController.Instance.LoadLevel("Australia", 2);
		// Waits 7 s of loading, clicks continue, waits 2 s, dismisses the tutorial, then waits 8 s
		// so the first patient is in.
		Play.Do("wait 7", "click btn_continue", "wait 2", "click TutorialInfo_au_1", "wait 8");
	}

	[Fact]
	public void AnInfectiousPatientAddsTheInfectionMachinesDamageToWhatAWaitingPatientLoses()
	{
		PlayLevelTwo();
		HH_Patient cold = GameObject.Find("Patients/Patient(Clone)").GetComponent<HH_Patient>();
		float hp = cold.HP;
		Play.Do("wait 1");
		// The loss over one second with no infectious patient is the base loss.
		float alone = hp - cold.HP;
		Assert.Equal(0, HH_InfectionMachine.Instance.InfectiousPatients);

		Play.Do("wait 9");
		Assert.Equal(1, HH_InfectionMachine.Instance.InfectiousPatients);
		hp = cold.HP;
		Play.Do("wait 1");
		// Ten seconds on, one patient is infectious and the per-second loss doubles (to three
		// decimals), so here the machine's damage equals the base loss.
		Assert.Equal(2 * alone, hp - cold.HP, 3);
	}

	[Fact]
	public void ASpecialRoomWithoutAReadyIconFinishesOnceAndSendsThePatientBackToBeCured()
	{
		PlayLevelTwo();
		// The location has no special room, so the medomatic plays one.
		HH_Cabinet room = GameObject.Find("Medomatic").GetComponent<HH_Cabinet>();
		// Making the medomatic a special room whose order icon has no ready icon, and giving the
		// patient one order for it, sends the patient there after the doctor.
		room.cabinetType = CabinetType.SpecialRoom;
		room.orderIcon = new GameObject("RoomIcon");
		GameObject.Find("Patients/Patient(Clone)").GetComponent<HH_Patient>().Orders = new[] { "sr:medomatic" };
		Play.Do("drag Patient(Clone) Bed", "click DoctorButton", "wait 3", "drag Patient(Clone) Medomatic", "wait 6");
		// The single use counts 1 toward the hundred-uses achievement, and the patient returns to
		// be cured.
		Assert.Equal(1, HH_AchievementsController.Instance.achievements.Single(a => a.ID == HH_AchievementsController.AchievementIDs.HundredSpecialRoomUses).Progress);
		Assert.Equal(1, HH_PointsController.Instance.CuredPatients);
	}

	[Fact]
	public void OpeningAnUpgradePreviewsItsNextLevelAndClosingItGoesBack()
	{
		Play.Start();
		Play.NewProfile();
		// With the first upgrade purchasable and the bed upgrade at level 1, the upgrade screen
		// opens after continue and shows only the bed upgrade.
		HH_ProfileController.Instance.CurrentProfile.IsCanBuyFirstUpgrade = true;
		HH_ProfileController.Instance.SetUpgradeLevel(0, 1);
		HH_GameController.Instance.LoadLevel("Australia", 2);
		Play.Do("wait 7", "click btn_continue", "wait 1");
		Assert.Equal(HH_UIScreenState.UpgradeScreen, HH_UIController.Instance.CurrentState);
		Assert.True(Play.Active("Upgrades/BedUpgrade") && !Play.Active("Upgrades/NurseUpgrade"));
		HH_Bed bed = GameObject.Find("Bed").GetComponent<HH_Bed>();
		Assert.Equal(10, bed.Price);
		Assert.False(HH_GlobalModifiers.Instance.SelfCleaningBeds);

		// Opening the bed upgrade switches self-cleaning beds on as a preview; closing it switches
		// them off, and the price stays 10.
		Play.Do("click BedUpgrade", "wait 1");
		Assert.True(HH_GlobalModifiers.Instance.SelfCleaningBeds);
		Play.Do("click Close", "wait 1");
		Assert.False(HH_GlobalModifiers.Instance.SelfCleaningBeds);
		Assert.Equal(10, bed.Price);
	}

	[Fact]
	public void AnAchievementIsAchievedAtItsTargetAndStaysAchievedWhenItsProgressFallsBack()
	{
		// Target 5: progress 4 is not achieved, 5 is, and falling back to 0 keeps it achieved.
		HH_Achievement cured = new HH_Achievement(HH_AchievementsController.AchievementIDs.FivePatientsCured, 5);
		cured.Progress = 4;
		Assert.False(cured.IsAchieved);
		cured.Progress++;
		Assert.True(cured.IsAchieved);
		cured.Progress = 0;
		Assert.True(cured.IsAchieved);
	}
}
