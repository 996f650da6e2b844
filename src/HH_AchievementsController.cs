using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one achievement for each ID; the game's objects count progress on them directly.
/// </summary>
public class HH_AchievementsController : MonoBehaviour
{
	public enum AchievementIDs
	{
		AngryPatientCatched,
		ComboPatientsInBed,
		TwoHundredFiftyBedsCleaned,
		TwoHundredFiftyDoctorCalls,
		TenProfessorCalls,
		SixDoctorsWorkingSimultaneously,
		FiftyItemsBrought,
		HundredMedicinesBrought,
		HundredDrinkBrought,
		TwentyFiveCuredInMedomatic,
		HundredSpecialRoomUses,
		HundredDiagnostics,
		FiftyO2,
		FiftyDonors,
		FiveHundredCoinsForLevel,
		AllPatientInLocationCured,
		OneStarTarget,
		TenLevelsStarTargetInRow,
		AllStarTargetsAustralia,
		AllStarTargetsMexico,
		AllStarTargetsCanada,
		AllStarTargetsHawaii,
		AllStarTargetsNewYork,
		AllStarTargetsEngland,
		AllStarTargetsJapan,
		FivePatientsCured,
		HundredPatientsCured,
		TenInfectiousPatientsCured,
		TwentyFivePatientsCuredInRow,
		OneUpgradeBought,
		FiftyUpgradesBought,
		UniqueUpgradesOnAllLocations,
		AllUpgradesOfEntity,
		AllUpgradesInALocation
	}

	// The count each achievement needs, in the order of AchievementIDs: the number in its name, the
	// levels of a location for a location's star targets, the locations for the unique upgrades.
	private static readonly int[] Targets =
	{
		1, 1, 250, 250, 10, 1,
		50, 100, 100,
		25, 100, 100, 50, 50,
		500, 1,
		1, 10,
		HH_Profile.LevelsCount, HH_Profile.LevelsCount, HH_Profile.LevelsCount, HH_Profile.LevelsCount,
		HH_Profile.LevelsCount, HH_Profile.LevelsCount, HH_Profile.LevelsCount,
		5, 100, 10, 25,
		1, 50, HH_Profile.LocationsCount, 1, 1
	};

	public static HH_AchievementsController Instance;

	public List<HH_Achievement> achievements = new List<HH_Achievement>();

	void Awake()
	{
		Instance = this;
		foreach (AchievementIDs id in Enum.GetValues(typeof(AchievementIDs)))
		{
			achievements.Add(new HH_Achievement(id, Targets[(int)id]));
		}
	}
}
