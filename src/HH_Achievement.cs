using UnityEngine;

/// <summary>
/// Progress toward one achievement. It is achieved once Progress reaches Target and stays achieved
/// when Progress is set back.
/// </summary>
public class HH_Achievement
{
	public readonly HH_AchievementsController.AchievementIDs ID;
	public readonly int Target;

	private int progress;

	public HH_Achievement(HH_AchievementsController.AchievementIDs id, int target)
	{
		ID = id;
		Target = target;
	}

	public bool IsAchieved { get; private set; }

	public int Progress
	{
		get { return progress; }
		set
		{
			progress = value;
			if (!IsAchieved && progress >= Target)
			{
				IsAchieved = true;
				Debug.Log("Achievement achieved: " + ID);
			}
		}
	}
}
