using UnityEngine;

/// <summary>
/// Score of the running level (points, cured and lost patients) and the coin balance, which is the
/// current profile's Balance. Every point earned is also a coin. A hospital level starts counting
/// from zero at its start; the mini-game calls Reset itself.
/// </summary>
public class HH_PointsController : MonoBehaviour
{
	public static HH_PointsController Instance;

	public GameObject comboPointsPrefab;
	public GameObject pointsPrefab;

	[HideInInspector]
	public Transform TargetParticleAnchor;
	[HideInInspector]
	public Transform StarTargetParticleAnchor;

	[HideInInspector]
	public int CuredPatients;
	[HideInInspector]
	public int LostPatients;

	private bool targetReached;
	private bool starTargetReached;

	public int Points { get; private set; }

	/// <summary>
	/// The balance when the level started, before its points were added.
	/// </summary>
	public int OldBalance { get; private set; }

	public int Balance
	{
		get { return HH_ProfileController.Instance.CurrentProfile.Balance; }
		set { HH_ProfileController.Instance.CurrentProfile.Balance = value; }
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		HH_GameController.Instance.OnLevelStart += OnLevelStart;
	}

	void OnDestroy()
	{
		if (HH_GameController.Instance)
		{
			HH_GameController.Instance.OnLevelStart -= OnLevelStart;
		}
	}

	public void Reset()
	{
		Points = 0;
		CuredPatients = 0;
		LostPatients = 0;
		OldBalance = Balance;
		targetReached = false;
		starTargetReached = false;
	}

	private void OnLevelStart()
	{
		Reset();
		HH_UIController.Instance.TargetAnimation(false);
		HH_UIController.Instance.UpdateStarTarget(false);
		UpdateHUD();
	}

	public void Add(int amount, Transform source = null)
	{
		Points += amount;
		Balance += amount;

		foreach (HH_Achievement achievement in HH_AchievementsController.Instance.achievements)
		{
			if (achievement.ID == HH_AchievementsController.AchievementIDs.FiveHundredCoinsForLevel)
			{
				achievement.Progress += amount;
			}
		}

		if (source && pointsPrefab)
		{
			GameObject popup = (GameObject)Instantiate(pointsPrefab);
			popup.transform.position = new Vector3(source.position.x, source.position.y, -800);
			popup.GetComponentInChildren<tk2dTextMesh>().text = "+" + amount;
		}

		GameState state = HH_GameController.Instance.State;
		if (state == GameState.Game || state == GameState.Tutorial)
		{
			UpdateHUD();
		}
	}

	/// <summary>
	/// The bar fills toward the star target; reaching the target and the star target shows their
	/// marks and effects once each.
	/// </summary>
	private void UpdateHUD()
	{
		HH_Level level = HH_GameController.Instance.CurrentLevel;
		HH_UIController.Instance.UpdateMoneyCounter(Points.ToString());
		HH_UIController.Instance.UpdateTargetBar(Mathf.Clamp01((float)Points / level.StarTarget));
		if (!targetReached && level.TargetReached())
		{
			targetReached = true;
			HH_UIController.Instance.TargetAnimation(true);
			HF_Particles.Spawn("Particle_Target", TargetParticleAnchor);
		}
		if (!starTargetReached && level.StarTargetReached())
		{
			starTargetReached = true;
			HH_UIController.Instance.UpdateStarTarget(true);
			HF_Particles.Spawn("Particle_StarTarget", StarTargetParticleAnchor);
		}
	}
}
