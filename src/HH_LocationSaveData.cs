using System;
using System.Collections.Generic;

/// <summary>
/// One location's part of a profile: bought, unlocked and cutscene flags, upgrade levels by upgrade
/// ID, and each level's results. Scores and lost patients stay -1 until the level is played.
/// </summary>
[Serializable]
public class HH_LocationSaveData
{
	public bool Bought;
	public bool Unlocked;
	public bool CutscenePlayed;
	public List<int> UpgradeLevels = new List<int>();
	public int[] Scores = Unplayed();
	public int[] LostPatients = Unplayed();
	public bool[] Targets = new bool[HH_Profile.LevelsCount];
	public bool[] StarTargets = new bool[HH_Profile.LevelsCount];
	public bool[] Relaxed = new bool[HH_Profile.LevelsCount];
	public bool[] LevelsUnlocked = new bool[HH_Profile.LevelsCount];

	public int GetUpgradeLevel(int id)
	{
		return id < UpgradeLevels.Count ? UpgradeLevels[id] : 0;
	}

	public void SetUpgradeLevel(int id, int level)
	{
		while (UpgradeLevels.Count <= id)
			UpgradeLevels.Add(0);
		UpgradeLevels[id] = level;
	}

	private static int[] Unplayed()
	{
		int[] values = new int[HH_Profile.LevelsCount];
		for (int i = 0; i < values.Length; i++)
			values[i] = -1;
		return values;
	}
}
