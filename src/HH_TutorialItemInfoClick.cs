using UnityEngine;

/// <summary>
/// A step that only informs: the game's objects take no input while it is shown, and a click ends
/// it once it has been shown for tutorialClickToContinueTimeOffset seconds, unless the game is paused.
/// </summary>
public class HH_TutorialItemInfoClick : HH_TutorialItem
{
	private float shownTime;

	public override void Show(HH_Tutorial owner)
	{
		base.Show(owner);
		shownTime = Time.realtimeSinceStartup;
		HH_InteractionController.Instance.BlockAllInteractions();
	}

	void OnDisable()
	{
		if (HH_InteractionController.Instance)
		{
			HH_InteractionController.Instance.UnblockAllInteractions();
		}
	}

	void Update()
	{
		if (Time.realtimeSinceStartup - shownTime >= HH_Constants.tutorialClickToContinueTimeOffset && AInput.Down()
			&& HH_GameController.Instance.State != GameState.Pause)
		{
			tutorial.NextItem();
		}
	}
}
