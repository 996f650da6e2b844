using System.Collections;
using UnityEngine;

public static class HH_Utils
{
	/// <summary>
	/// Depth-first search below parent for a transform with the given name.
	/// </summary>
	public static Transform FindDeepChild(Transform parent, string name)
	{
		foreach (Transform child in parent) {
			if (child.name == name)
				return child;
			var found = FindDeepChild(child, name);
			if (found)
				return found;
		}
		return null;
	}

	/// <summary>
	/// First direct child whose name contains the text.
	/// </summary>
	public static Transform GetChildThatContains(Transform parent, string text)
	{
		foreach (Transform child in parent) {
			if (child.name.Contains(text))
				return child;
		}
		return null;
	}

	public static void SetActiveAll(GameObject[] objects, bool active)
	{
		foreach (var go in objects) {
			if (go)
				go.SetActive(active);
		}
	}

	/// <summary>
	/// Waits in real time, so it also ends while the game time is slowed or stopped.
	/// </summary>
	public static IEnumerator WaitForRealTime(float seconds)
	{
		var end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end) {
			yield return null;
		}
	}

	public static Vector3 WithNewZ(Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}
}
