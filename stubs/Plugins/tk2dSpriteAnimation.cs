// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimationClip, tk2dSpriteAnimationFrame).
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>
	/// Plays nothing; 2D Toolkit starts the default clip.
	/// </summary>
	public void Play()
	{
	}
}

public class tk2dSpriteAnimationFrame
{
}

public class tk2dSpriteAnimationClip
{
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];

	public void CopyFrom(tk2dSpriteAnimationClip source)
	{
		frames = (tk2dSpriteAnimationFrame[])source.frames.Clone();
	}
}
