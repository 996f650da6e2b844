using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of a tutorial. While it is shown the location's sprites are dimmed, except the step
/// itself, its glowingObjects and the tutorial's target; the step ends on the tutorial event named
/// completeOn (e.g. "OnPatient", "OnOrder", "OnSeatUsed").
/// </summary>
public class HH_TutorialItem : MonoBehaviour
{
	public GameObject[] glowingObjects = new GameObject[0];
	public GameObject[] outlines = new GameObject[0];
	public string completeOn;

	private static HH_TutorialItem shownItem;
	private static Dictionary<tk2dBaseSprite, Color> dimmed = new Dictionary<tk2dBaseSprite, Color>();

	protected HH_Tutorial tutorial;

	/// <summary>
	/// Objects made while a step is shown (order icons, carried items) are dimmed with the rest.
	/// </summary>
	public static void CatchGameObjectToShade(GameObject go)
	{
		if (shownItem)
		{
			shownItem.Dim(go);
		}
	}

	public virtual void Show(HH_Tutorial owner)
	{
		tutorial = owner;
		shownItem = this;
		gameObject.SetActive(true);
		Dim(HH_GameController.Instance.locationGO);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
		shownItem = null;
		foreach (GameObject outline in outlines)
		{
			outline.SetActive(false);
		}
		foreach (KeyValuePair<tk2dBaseSprite, Color> sprite in dimmed)
		{
			if (sprite.Key)
			{
				sprite.Key.color = sprite.Value;
			}
		}
		dimmed.Clear();
	}

	private void Dim(GameObject root)
	{
		float d = HH_Constants.dimmingDegree;
		foreach (tk2dBaseSprite sprite in root.GetComponentsInChildren<tk2dBaseSprite>())
		{
			if (!dimmed.ContainsKey(sprite) && !IsLit(sprite.transform))
			{
				dimmed.Add(sprite, sprite.color);
				sprite.color = new Color(sprite.color.r * d, sprite.color.g * d, sprite.color.b * d, sprite.color.a);
			}
		}
	}

	private bool IsLit(Transform t)
	{
		for (; t; t = t.parent)
		{
			if (t == transform || Array.IndexOf(glowingObjects, t.gameObject) >= 0
				|| (tutorial.target && t == tutorial.target.transform))
			{
				return true;
			}
		}
		return false;
	}
}
