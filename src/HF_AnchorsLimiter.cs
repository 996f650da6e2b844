/*
 * Keeps positions inside borders marked by child transforms: Awake stores each child whose name
 * matches an anchor, and Clamp pushes a world position back to the inner side of that anchor's
 * marker. The static Instance points to the component that woke most recently and is cleared in
 * OnDestroy. Because of ExecuteInEditMode, the lookup also runs in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class HF_AnchorsLimiter : MonoBehaviour
{
	public static HF_AnchorsLimiter Instance;

	/// <summary>
	/// Holds only the anchors that have a matching child; Clamp treats any missing anchor as
	/// unbounded.
	/// </summary>
	private Dictionary<tk2dBaseSprite.Anchor, Transform> _limiters = new Dictionary<tk2dBaseSprite.Anchor,Transform>();

	void OnDestroy ()
	{
		Instance = null;
	}

	void Awake ()
	{
		Instance = this;
		if (_limiters == null)
		{
			_limiters = new Dictionary<tk2dBaseSprite.Anchor, Transform>();
		}
		else
		{
			// Clearing first means each anchor is added at most once per Awake, so Add never meets
			// a duplicate key.
			_limiters.Clear();
		}
		AddIfContains(tk2dBaseSprite.Anchor.LowerCenter);
		AddIfContains(tk2dBaseSprite.Anchor.LowerLeft);
		AddIfContains(tk2dBaseSprite.Anchor.LowerRight);
		AddIfContains(tk2dBaseSprite.Anchor.MiddleCenter);
		AddIfContains(tk2dBaseSprite.Anchor.MiddleLeft);
		AddIfContains(tk2dBaseSprite.Anchor.MiddleRight);
		AddIfContains(tk2dBaseSprite.Anchor.UpperCenter);
		AddIfContains(tk2dBaseSprite.Anchor.UpperLeft);
		AddIfContains(tk2dBaseSprite.Anchor.UpperRight);
	}

	private void AddIfContains (tk2dBaseSprite.Anchor anchor)
	{
		// The child is found by the enum's name, so a child named LowerLeft becomes the LowerLeft
		// limiter.
		var limiter = transform.FindChild(anchor.ToString());
		if (limiter != null)
		{
			_limiters.Add(anchor, limiter);
		}
	}

	public Vector3 Clamp (Vector3 pos, tk2dBaseSprite.Anchor anchorType)
	{
		if (!_limiters.ContainsKey(anchorType))
		{
			return pos;
		}
		var limiterPos = _limiters[anchorType].position;
		// Lower anchors set a minimum y, Upper a maximum y, Left a minimum x and Right a maximum
		// x, and z is never touched; a LowerLeft marker at (-5, -3) turns (-7, 2, 0) into (-5, 2,
		// 0).
		switch (anchorType)
		{
		case tk2dBaseSprite.Anchor.LowerCenter:
		{
			if (pos.y < limiterPos.y)
			{
				pos.y = limiterPos.y;
			}
		}
			break;
		case tk2dBaseSprite.Anchor.LowerLeft:
		{
			if (pos.y < limiterPos.y)
			{
				pos.y = limiterPos.y;
			}
			if (pos.x < limiterPos.x)
			{
				pos.x = limiterPos.x;
			}
		}
			break;
		case tk2dBaseSprite.Anchor.LowerRight:
		{
			if (pos.y < limiterPos.y)
			{
				pos.y = limiterPos.y;
			}
			if (pos.x > limiterPos.x)
			{
				pos.x = limiterPos.x;
			}
		}
			break;
		case tk2dBaseSprite.Anchor.MiddleLeft:
		{
			if (pos.x < limiterPos.x)
			{
				pos.x = limiterPos.x;
			}
		}
			break;
		case tk2dBaseSprite.Anchor.MiddleRight:
		{
			if (pos.x > limiterPos.x)
			{
				pos.x = limiterPos.x;
			}
		}
			break;
		case tk2dBaseSprite.Anchor.UpperCenter:
		{
			if (pos.y > limiterPos.y)
			{
				pos.y = limiterPos.y;
			}
		}
			break;
		case tk2dBaseSprite.Anchor.UpperLeft:
		{
			if (pos.y > limiterPos.y)
			{
				pos.y = limiterPos.y;
			}
			if (pos.x < limiterPos.x)
			{
				pos.x = limiterPos.x;
			}
		}
			break;
		case tk2dBaseSprite.Anchor.UpperRight:
		{
			if (pos.y > limiterPos.y)
			{
				pos.y = limiterPos.y;
			}
			if (pos.x > limiterPos.x)
			{
				pos.x = limiterPos.x;
			}
		}
			break;
		// MiddleCenter has no bound, so the position comes back unchanged even if its marker
		// exists.
		case tk2dBaseSprite.Anchor.MiddleCenter:
		default:
			break;
		}
		return pos;
	}
}
