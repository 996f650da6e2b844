using System;
using System.Collections.Generic;

/// <summary>
/// Caches one reversed clip per clip in a static table, shared by all callers.
/// </summary>
public static class tk2dSpriteAnimationClipExtensions
{
	private static Dictionary<tk2dSpriteAnimationClip, tk2dSpriteAnimationClip> reverseTable = new Dictionary<tk2dSpriteAnimationClip, tk2dSpriteAnimationClip>();

	public static tk2dSpriteAnimationClip Reverse(this tk2dSpriteAnimationClip clip)
	{
		tk2dSpriteAnimationClip reversed;
		if (!tk2dSpriteAnimationClipExtensions.reverseTable.TryGetValue(clip, out reversed))
		{
			reversed = new tk2dSpriteAnimationClip();
			reversed.CopyFrom(clip);
			Array.Reverse(reversed.frames);
			// Both directions are stored, so reversing the reversed clip returns the original
			// instance rather than a new copy.
			tk2dSpriteAnimationClipExtensions.reverseTable.Add(clip, reversed);
			tk2dSpriteAnimationClipExtensions.reverseTable.Add(reversed, clip);
		}
		return reversed;
	}
}
