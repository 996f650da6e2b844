using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A UI window that is being shown or hidden. While any is listed in windows, UI state changes are
/// refused, so every window must end its animation with EndWindowAnimation.
/// </summary>
public class HH_UIAnimatingWindow
{
	public static List<HH_UIAnimatingWindow> windows = new List<HH_UIAnimatingWindow>();

	public Vector3 baseScale;
	public Color[] spritesBaseColor;
	public tk2dBaseSprite[] sprites;
	public tk2dTextMesh[] labels;

	GameObject window;
	bool isShowing;
	bool shouldAnimate;
	HH_UIWindowScaling scaleAnimation;

	public HH_UIAnimatingWindow(GameObject window, bool isShowing, bool shouldAnimate, HH_UIWindowScaling scaleAnimation)
	{
		this.window = window;
		this.isShowing = isShowing;
		this.shouldAnimate = shouldAnimate;
		this.scaleAnimation = scaleAnimation;
	}

	/// <summary>
	/// Leaves the list first, then puts the window in its final look: full size and colour, labels
	/// on; a hidden window is then turned off.
	/// </summary>
	public void EndWindowAnimation()
	{
		windows.Remove(this);

		if (shouldAnimate && scaleAnimation)
			scaleAnimation.Restore();

		if (sprites != null) {
			window.transform.localScale = baseScale;
			for (int i = 0; i < sprites.Length; i++) {
				sprites[i].color = spritesBaseColor[i];
			}
		}
		if (labels != null) {
			for (int i = 0; i < labels.Length; i++) {
				labels[i].gameObject.SetActive(true);
			}
		}

		if (!isShowing)
			window.SetActive(false);
	}
}
