using UnityEngine;

/// <summary>
/// A tutorial of the location: its HH_TutorialItem children (inactive until shown) are shown one
/// after another, each until its event. A tutorial is shown once. A tutorial with a mechanic is shown
/// when the player first meets that mechanic, as its alternative if the player used it on his own.
/// </summary>
public class HH_Tutorial : MonoBehaviour
{
	public enum Mechanic
	{
		None,
		Combo,
		NurseCancel,
		MedomaticFinished
	}

	public string ID;
	public Mechanic mechanic;
	public HH_Tutorial alternative;
	// Limit of the nurse's task queue while this tutorial runs; 0 for none.
	public int maximumQueueLength;

	[HideInInspector]
	public HH_InteractiveObject target;

	private bool shown;
	private HH_TutorialItem[] items;
	private int currentItem;

	/// <summary>
	/// target, if any, is the object the tutorial is about: it stays lit.
	/// </summary>
	public void Activate(HH_InteractiveObject target)
	{
		if (shown)
		{
			return;
		}
		shown = true;
		this.target = target;
		HH_TutorialController.Instance.Begin(this);
	}

	public void Run()
	{
		items = GetComponentsInChildren<HH_TutorialItem>(true);
		currentItem = -1;
		NextItem();
	}

	public void NextItem()
	{
		if (currentItem >= 0)
		{
			items[currentItem].Hide();
		}
		currentItem++;
		if (currentItem < items.Length)
		{
			items[currentItem].Show(this);
		}
		else
		{
			HH_TutorialController.Instance.End(this);
		}
	}

	public void OnEvent(string name)
	{
		if (currentItem < items.Length && items[currentItem].completeOn == name)
		{
			NextItem();
		}
	}
}
