using System.Collections;
using UnityEngine;

/// <summary>
/// Grows a window's panel from nothing when shown and shrinks it when hidden, in real time. With
/// startY at 0 or above the panel also slides in from that local height.
/// </summary>
public class HH_UIWindowScaling : MonoBehaviour
{
	public float startY = -1;
	public float duration = 0.25f;

	Vector3 baseScale;
	Vector3 basePosition;
	bool stored;

	public IEnumerator ShowCoroutine(HH_UIAnimatingWindow window)
	{
		return Animate(window, true);
	}

	public IEnumerator HideCoroutine(HH_UIAnimatingWindow window)
	{
		return Animate(window, false);
	}

	IEnumerator Animate(HH_UIAnimatingWindow window, bool isShowing)
	{
		if (!stored) {
			baseScale = transform.localScale;
			basePosition = transform.localPosition;
			stored = true;
		}
		var fromPosition = basePosition;
		if (startY >= 0)
			fromPosition.y = startY;

		float time = 0;
		var startTime = Time.realtimeSinceStartup;
		while (time < 1f) {
			time = (Time.realtimeSinceStartup - startTime) / duration;
			var k = isShowing ? time : 1f - time;
			transform.localScale = Vector3.Lerp(Vector3.zero, baseScale, k);
			transform.localPosition = Vector3.Lerp(fromPosition, basePosition, k);
			yield return null;
		}

		window.EndWindowAnimation();
	}

	/// <summary>
	/// Puts the panel back to its own size and place, also when an animation was cut short.
	/// </summary>
	public void Restore()
	{
		if (!stored)
			return;
		transform.localScale = baseScale;
		transform.localPosition = basePosition;
	}
}
