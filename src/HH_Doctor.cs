using UnityEngine;

/// <summary>
/// A doctor of one specialty; the professor treats every disease. Called to a bed, he walks from
/// his home vertex (StartingVertex) to the bed's DoctorVertex and heals the patient, pausing while
/// the bed's orders are open. When the patient leaves he waits at the bed for ComboTime: a patient of
/// his specialty laid there (or on the paired bed) meanwhile is a combo, else he walks home.
/// </summary>
public class HH_Doctor : HH_Human
{
	public string specialty;
	public bool professor;
	public float HealingSpeed = 5f;
	public float ComboTime = 3f;

	[HideInInspector]
	public bool Working;
	[HideInInspector]
	public bool TabletAnimation;

	private HH_Bed bed;

	/// <summary>
	/// Not sent to a bed: he can be called.
	/// </summary>
	public bool Free
	{
		get { return bed == null; }
	}

	public void GoToBed(HH_Bed target)
	{
		CancelInvoke("ComboTimeOver");
		bed = target;
		Working = false;
		WalkTo(bed.DoctorVertex);
		HH_DoctorController.Instance.UpdateButtons();
	}

	public void GoHome()
	{
		CancelInvoke("ComboTimeOver");
		bed = null;
		Working = false;
		WalkTo(StartingVertex);
		HH_DoctorController.Instance.UpdateButtons();
	}

	/// <summary>
	/// The patient has left: he stops working and waits at the bed for a combo before going home.
	/// </summary>
	public bool DelayedGoHome()
	{
		Working = false;
		direction = Direction.DoctorWaiting;
		PlayAnimation(HH_Constants.AnimationIdle);
		Invoke("ComboTimeOver", ComboTime);
		return true;
	}

	private void ComboTimeOver()
	{
		if (bed.currentDoctor == this)
		{
			bed.currentDoctor = null;
		}
		GoHome();
	}

	/// <summary>
	/// At the bed with its patient: healing starts.
	/// </summary>
	public void DoctorDestinationReached()
	{
		CancelInvoke("ComboTimeOver");
		Working = true;
		AssumeNeutralDirection(false);
		PlayAnimation(HH_Constants.AnimationHeal);
		bed.OnDoctorArrive();
	}

	public void OrderWait()
	{
		PlayAnimation(HH_Constants.AnimationIdle);
	}

	public void OrderDone()
	{
		PlayAnimation(HH_Constants.AnimationHeal);
	}

	/// <summary>
	/// The special room's tablet reached the doctor: its order counts as done once the animation ends.
	/// </summary>
	public void PlayTabletAnimation()
	{
		TabletAnimation = true;
		PlayAnimation(HH_Constants.AnimationTablet);
		Invoke("TabletAnimationDone", HH_Constants.TabletActiveTime);
	}

	private void TabletAnimationDone()
	{
		TabletAnimation = false;
		PlayAnimation(HH_Constants.AnimationIdle);
		bed.OnSuccessfulOrder(null);
	}

	protected override void DestinationReached()
	{
		currentPath = null;
		if (bed)
		{
			DoctorDestinationReached();
		}
		else
		{
			AssumeNeutralDirection();
		}
	}

	private void WalkTo(HH_PathingVertex target)
	{
		HH_PathingVertex start;
		if (currentPathingUnit.GetType() == typeof(HH_PathingEdge))
		{
			start = CreateTemporaryVertex((HH_PathingEdge)currentPathingUnit);
		}
		else
		{
			start = (HH_PathingVertex)currentPathingUnit;
		}
		if (start == target)
		{
			DestinationReached();
		}
		else
		{
			GoToVertex(start, target);
		}
		HH_PathingGraph.Instance.ClearTemporaryUnits();
	}
}
