using UnityEngine;

/// <summary>
/// A machine that, once the level switches it on, hurts every waiting patient by Damage more per
/// second until it is switched off. A tap makes the nurse switch it off by remote after
/// HazardMachineActivationTime. Upgrade level 1 switches itself off after
/// HazardMachineAutoActivationTime; at level 2 it does no harm (HH_Patient skips its damage).
/// </summary>
public class HH_HazardMachine : HH_InteractiveObject
{
	public static HH_HazardMachine Instance;

	[SerializeField]
	private string id;
	public float Damage;
	public GameObject hazardEffect;

	private bool hazardActive;
	private float switchOffTime = -1;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	public override string ID
	{
		get { return id; }
	}

	public int UpgradeLevel
	{
		get { return upgradeLevel; }
	}

	public bool HazardActive
	{
		get { return hazardActive; }
		set
		{
			hazardActive = value;
			if (hazardEffect)
			{
				hazardEffect.SetActive(value);
			}
			switchOffTime = value && upgradeLevel == 1 ? GetTime() + HH_Constants.HazardMachineAutoActivationTime : -1;
		}
	}

	public override void OnInteraction()
	{
		if (!hazardActive)
		{
			return;
		}
		float time = GetTime() + HH_Constants.HazardMachineActivationTime;
		if (switchOffTime == -1 || time < switchOffTime)
		{
			switchOffTime = time;
			HH_Nurse.Instance.PlayRemoteAnimation();
			OnDownSuccess();
		}
	}

	void FixedUpdate()
	{
		if (hazardActive && switchOffTime != -1 && GetTime() >= switchOffTime)
		{
			HazardActive = false;
		}
	}
}
