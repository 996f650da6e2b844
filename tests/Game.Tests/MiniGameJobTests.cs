/*
 * Plays the ball-chain mini-game through the host: the map button, its tutorial, shots fired by
 * clicking balls, and the results screen that pays the points into the profile balance. Target
 * picks a ball whose repainting would line up three of the gun's colour, so the shot loop scores
 * without aiming logic of its own. Two tests replace the Zuma scene builder before starting, one
 * to reshape the path and one to drop the slow-motion effect prefab.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MiniGameJobTests : GameTest
{
	static ZumaController Zuma { get { return ZumaController.instance; } }

	/// <summary>A ball that, painted in the gun's colour, joins two of that colour; else the newest ball.</summary>
	static ZumaBallPair Target()
	{
		int gun = ZumaGunSwitcher.instance.currentType;
		ZumaBallPair[] chain = Zuma.balls.ToArray();
		for (int i = 0; i < chain.Length; i++)
		{
			// For index i the windows are (i-2, i-1), (i-1, i+1) and (i+1, i+2). For example, with
			// gun colour 2 and types [2, 2, 5], index 2 matches the first window and is returned
			// because it is not colour 2 already.
			bool joinsTwo = (i > 1 && chain[i - 1].Type == gun && chain[i - 2].Type == gun)
				|| (i > 0 && i < chain.Length - 1 && chain[i - 1].Type == gun && chain[i + 1].Type == gun)
				|| (i < chain.Length - 2 && chain[i + 1].Type == gun && chain[i + 2].Type == gun);
			if (chain[i].Type != gun && joinsTwo)
				return chain[i];
		}
		// With no such ball it takes chain[0], so an empty chain has no element to return; the
		// loop below checks Count first.
		return chain[0];
	}

	[Fact]
	public void TheMiniGameOpensFromTheMapOnceTheLevelsArePassedTeachesOnceAndPaysItsPointsIntoTheBalance()
	{
		// The job runs up to the mini-game button, which is active only once the job's levels are
		// passed.
		string[] lines = Play.Job("job-minigame.txt");
		int map = Array.IndexOf(lines, "click btn_minigame");
		Play.Do(lines.Take(map).ToArray());
		Assert.False(Play.Active("btn_minigame/mini game_non_activ"));
		Assert.True(Play.Active("btn_minigame/mini game_activ"));
		Play.Do("click btn_minigame", "wait 2");
		Assert.True(Play.Active("ZumaTutorial/btn_zuma_tutorial_ok"));
		int balance = HH_ProfileController.Instance.CurrentProfile.Balance;

		Play.Do("click btn_zuma_tutorial_ok", "wait 3");
		Assert.True(Play.Active("Zuma_HUD"));
		Assert.True(Zuma.balls.Count >= 3);
		// The last ball in the list moves forward along the path within one second of play.
		float lead = Zuma.balls.Last.Value.position;
		EngineDriver.Run(1f);
		Assert.True(Zuma.balls.Last.Value.position > lead);

		// Fires up to 200 shots 0.3 s apart until the end screen shows; each shot clicks the
		// chosen pair's first ball object.
		for (int shot = 0; shot < 200 && !Play.Active("ZumaLevelEnd"); shot++)
		{
			if (Zuma.balls.Count > 0)
				Program.Click(Target().CurrBalls.firstBall.gameObject);
			EngineDriver.Run(0.3f);
		}
		int points = Zuma.points;
		Assert.True(points >= 5);
		// A floating text starting with "+" marks points scored.
		Assert.Contains(EngineDriver.ActiveObjects(), o => o.name == "Text" && o.GetComponent<tk2dTextMesh>().text.StartsWith("+"));

		Play.Do("wait 5");
		Assert.Equal(points.ToString(), Play.Text("ZumaLevelEnd/Obtained"));
		// The end screen shows the points and the balance they raise; continuing removes the Zuma
		// object and stores that sum.
		Assert.Equal((balance + points).ToString(), Play.Text("ZumaLevelEnd/Balance"));
		Play.Do("click btn_zuma_continue", "wait 1");
		Assert.Null(GameObject.FindGameObjectWithTag("Zuma"));
		Assert.Equal(balance + points, HH_ProfileController.Instance.CurrentProfile.Balance);

		Play.Do("click btn_minigame", "wait 2");
		// A second visit skips the tutorial.
		Assert.False(Play.Active("ZumaTutorial"));
		Assert.True(Play.Active("Zuma_HUD"));
	}

	[Fact]
	public void AShotPaintsTheNearestBallOnItsLineNotTheOneAimedAtBehindIt()
	{
		Play.Start();
		// The path runs straight down toward the gun, so the balls stand in line in front of it.
		EngineDriver.RegisterScene("Zuma", () =>
		{
			ZumaScene.Build();
			foreach (BezierCurve curve in GameObject.Find("Level0").GetComponentsInChildren<BezierCurve>())
			{
				Antares.BezierTriple[] points = curve.GetComponentsInChildren<Antares.BezierTriple>();
				for (int i = 0; i < points.Length; i++)
					points[i].transform.position = new Vector3(0, 750 - 200 * i, 0);
				curve.Smooth();
			}
		});
		HH_GameController.Instance.StartZumaGame();
		Play.Do("wait 2", "click btn_zuma_tutorial_ok", "wait 4");
		// Last is the nearest ball; the one two places before it stands behind it on the same
		// line.
		ZumaBallPair nearest = Zuma.balls.Last.Value, aimed = Zuma.balls.Last.Previous.Previous.Value;
		int aimedType = aimed.Type;
		// With the gun set to colour 3, clicking the rear ball must repaint only the nearest one.
		ZumaGunSwitcher.instance.currentType = 3;

		Program.Click(aimed.CurrBalls.firstBall.gameObject);

		Assert.Equal(3, nearest.Type);
		Assert.Equal(aimedType, aimed.Type);
	}

	[Fact]
	public void TheResultsScreenStopsDelayingOnceSkippedOrOnceItsCountingEnds()
	{
		Play.Start();
		Play.NewProfile();
		for (int game = 0; game < 2; game++)
		{
			HH_GameController.Instance.StartZumaGame();
			Play.Do("wait 2", "click btn_zuma_tutorial_ok");
			// No shots: the balls reach the path's end and the game is lost.
			for (int second = 0; second < 60 && !Play.Active("ZumaLevelEnd"); second++)
				EngineDriver.Run(1f);
			// The continue button is also the screen's skip button.
			if (game == 0)
				Play.Do("click btn_zuma_continue");
			else
				EngineDriver.Run(10f);
			// Whether the screen is skipped or left to count for 10 s, ShouldDelay reports false;
			// the second game starts after the first game's screen.
			Assert.False(HH_UIZumaLevelEnd.Instance.ShouldDelay());
			Play.Do("wait 1");
		}
	}

	[Fact]
	public void SlowMotionEndsAfterItsTimeWithoutAnEffectPrefab()
	{
		Play.Start();
		EngineDriver.RegisterScene("Zuma", () =>
		{
			ZumaScene.Build();
			// Removing the effect prefab checks that slow motion still times out by itself.
			GameObject.Find("Zuma/Controller").GetComponent<ZumaController>().SlowMotionEffect = null;
		});
		HH_GameController.Instance.StartZumaGame();
		Play.Do("wait 2", "click btn_zuma_tutorial_ok", "wait 4");

		Zuma.slowMotion = true;
		// Runs one second past SlowMotionTime.
		EngineDriver.Run(Zuma.SlowMotionTime + 1f);

		Assert.False(Zuma.slowMotion);
	}
}
