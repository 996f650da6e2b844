/*
 * Runs the registered start scenes to check the logo chain's timing, with "Game" replaced by a
 * flag so the test sees when the chain launches it. The anchor limiter and clip reversal are
 * checked on a small built scene and on bare objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheLogoChainFadesThroughBothLogosAndLaunchesTheGame()
	{
		bool launched = false;
		Scenes.RegisterAll();
		EngineDriver.RegisterScene("Game", () => launched = true);
		EngineDriver.LoadScene(Scenes.First);

		// At 2.5 s both logos exist and nothing is launched; by 4.5 s the first logo is gone, and
		// by 7.5 s the second is gone and the game is loaded.
		EngineDriver.Run(2.5f);
		Assert.Equal(new[] { "logo_1", "logo_2" }, EngineDriver.ActiveObjects().Select(o => o.name).Where(n => n.StartsWith("logo")).OrderBy(n => n));
		Assert.False(launched);

		EngineDriver.Run(2f);
		Assert.Null(GameObject.Find("logo_1"));
		Assert.NotNull(GameObject.Find("logo_2"));

		EngineDriver.Run(3f);
		Assert.True(launched);
		Assert.Null(GameObject.Find("logo_2"));
	}

	[Fact]
	public void ALogoWithoutTextureNeverAdvances()
	{
		Scenes.RegisterAll();
		EngineDriver.LoadScene(Scenes.First);
		// Without its texture, the first logo is still there after 10 s.
		GameObject.Find("logo_1").GetComponent<tk2dSpriteFromTexture>().texture = null;
		EngineDriver.Run(10f);
		Assert.NotNull(GameObject.Find("logo_1"));
	}
}

public class AnchorsAndClipsTests : GameTest
{
	[Fact]
	public void ClampKeepsPositionsInsideTheMarkersOfTheirAnchor()
	{
		EngineDriver.RegisterScene("t", () =>
		{
			GameObject root = new GameObject("Anchors", typeof(HF_AnchorsLimiter));
			Scenes.Object("LowerLeft", root.transform).transform.position = new Vector3(-5, -3, 0);
			Scenes.Object("UpperRight", root.transform).transform.position = new Vector3(5, 3, 0);
		});
		EngineDriver.LoadScene("t");
		HF_AnchorsLimiter limiter = HF_AnchorsLimiter.Instance;

		// Clamp limits only the sides the anchor names: LowerLeft raises x from -7 to -5 and keeps
		// z, and UpperRight caps at (5, 3). A point past the opposite side of an anchor is left
		// unchanged.
		Assert.Equal(new Vector3(-5, 2, 1), limiter.Clamp(new Vector3(-7, 2, 1), tk2dBaseSprite.Anchor.LowerLeft));
		Assert.Equal(new Vector3(-5, -3, 0), limiter.Clamp(new Vector3(-9, -9, 0), tk2dBaseSprite.Anchor.LowerLeft));
		Assert.Equal(new Vector3(5, 3, 0), limiter.Clamp(new Vector3(9, 9, 0), tk2dBaseSprite.Anchor.UpperRight));
		Assert.Equal(new Vector3(9, 9, 0), limiter.Clamp(new Vector3(9, 9, 0), tk2dBaseSprite.Anchor.LowerLeft));
		Assert.Equal(new Vector3(-9, -9, 0), limiter.Clamp(new Vector3(-9, -9, 0), tk2dBaseSprite.Anchor.LowerRight));
	}

	[Fact]
	public void AReversedClipHasItsFramesBackwardsAndReversesBackToTheOriginal()
	{
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
		tk2dSpriteAnimationFrame a = new tk2dSpriteAnimationFrame(), b = new tk2dSpriteAnimationFrame();
		clip.frames = new[] { a, b };

		// Reverse returns a new clip with its frames backwards and leaves the source clip
		// unchanged; a second call returns the same clip, and reversing that clip gives back the
		// original.
		tk2dSpriteAnimationClip reversed = clip.Reverse();

		Assert.Equal(new[] { b, a }, reversed.frames);
		Assert.Equal(new[] { a, b }, clip.frames);
		Assert.Same(reversed, clip.Reverse());
		Assert.Same(clip, reversed.Reverse());
	}
}
