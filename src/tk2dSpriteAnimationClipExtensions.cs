using System;
using System.Collections.Generic;

public static class tk2dSpriteAnimationClipExtensions
{
	/// <summary>
	/// Entries are never removed, so every reversed clip stays referenced.
	/// </summary>
	private static Dictionary<tk2dSpriteAnimationClip, tk2dSpriteAnimationClip> reverseTable = new Dictionary<tk2dSpriteAnimationClip, tk2dSpriteAnimationClip>();

	public static tk2dSpriteAnimationClip Reverse(this tk2dSpriteAnimationClip clip)
	{
		tk2dSpriteAnimationClip tk2dSpriteAnimationClip = null;
		if (!tk2dSpriteAnimationClipExtensions.reverseTable.TryGetValue(clip, out tk2dSpriteAnimationClip))
		{
			tk2dSpriteAnimationClip = new tk2dSpriteAnimationClip();
			tk2dSpriteAnimationClip.CopyFrom(clip);
			Array.Reverse(tk2dSpriteAnimationClip.frames);
			// Both directions are stored, so reversing the returned clip gives back the original
			// instance instead of a new copy.
			tk2dSpriteAnimationClipExtensions.reverseTable.Add(clip, tk2dSpriteAnimationClip);
			tk2dSpriteAnimationClipExtensions.reverseTable.Add(tk2dSpriteAnimationClip, clip);
		}
		return tk2dSpriteAnimationClip;
	}
}
