using Antares;
using UnityEngine;

/// <summary>
/// The mini-game, loaded additively into the game scene: a Zuma-tagged root, the controller (which
/// switches itself off until a level is loaded), one level with its gun and two aligned tracks, the
/// viruses, and the ball pair, laser and points prefabs. Units are screen pixels.
/// </summary>
public static class ZumaScene
{
	static readonly Color[] palette = { Color.red, Color.green, Color.blue, Color.yellow };

	public static void Build()
	{
		GameObject root = Scenes.Object("Zuma");
		root.tag = "Zuma";
		// Sees what the main camera sees, so a tap lands on the same world point through either.
		Camera cam = Scenes.Object("ZumaCamera", root.transform, typeof(Camera)).GetComponent<Camera>();
		cam.transform.position = Camera.main.transform.position;
		cam.orthographicSize = Camera.main.orthographicSize;

		GameObject controllerObject = Scenes.Object("Controller", root.transform);
		ZumaController controller = controllerObject.AddComponent<ZumaController>();
		controller.cam = cam;
		controller.zumaBallsPairPrefab = BallPairPrefab();
		controller.zumaLaser = LaserPrefab();
		controller.comboPointsPrefab = EngineDriver.CreatePrefab("ComboPoints", go => Scenes.Object("Text", go.transform, typeof(tk2dTextMesh)));
		// Each slow motion shows one effect from the queue until it ends.
		controller.SlowMotionEffect = EngineDriver.CreatePrefab("SlowMotionEffect", go => { });
		controller.StartLevelAnimation = new HH_Animations[0];
		controller.EndLevelAnimation = new HH_Animations[0];
		controller.colors = new ZumaColorInfo[palette.Length];
		for (int i = 0; i < palette.Length; i++)
			controller.colors[i] = new ZumaColorInfo { ballSpriteId = i, slowMoBallSpriteId = palette.Length + i, lineSpriteId = i, color = palette[i] };
		controller.levels = new[] { Level(controllerObject.transform) };
		Viruses(controllerObject.transform);
	}

	/// <summary>The path runs round the gun: along the top, down the left and back along the bottom.</summary>
	static ZumaLevelInfo Level(Transform parent)
	{
		GameObject go = Scenes.Object("Level0", parent);
		ZumaLevelInfo level = go.AddComponent<ZumaLevelInfo>();
		level.ColorsCount = 2;
		level.Count = 15;
		level.endEffects = new GameObject[0];
		Vector3[] path = { new Vector3(380, 300, 0), new Vector3(-420, 300, 0), new Vector3(-420, -300, 0), new Vector3(380, -300, 0) };
		level.curves = new[] { Curve("Curve0", go.transform, path), Curve("Curve1", go.transform, path) };

		GameObject gun = Scenes.Object("Gun", go.transform);
		ZumaGunSwitcher switcher = gun.AddComponent<ZumaGunSwitcher>();
		GameObject[] current = new GameObject[palette.Length], next = new GameObject[palette.Length];
		for (int i = 0; i < palette.Length; i++)
		{
			current[i] = Scenes.Object("current" + i, gun.transform, typeof(tk2dSprite));
			next[i] = Scenes.Object("next" + i, gun.transform, typeof(tk2dSprite));
		}
		Scenes.Set(switcher, "currentColors", current);
		Scenes.Set(switcher, "nextColors", next);
		level.gunRoot = gun.transform;
		level.shootPoint = Scenes.Object("ShootPoint", gun.transform).transform;
		level.shootPoint.localPosition = new Vector3(0, 60, 0);
		return level;
	}

	static BezierCurve Curve(string name, Transform parent, Vector3[] path)
	{
		BezierCurve curve = Scenes.Object(name, parent, typeof(BezierCurve)).GetComponent<BezierCurve>();
		for (int i = 0; i < path.Length; i++)
			Scenes.Object("p" + i, curve.transform, typeof(BezierTriple)).transform.position = path[i];
		curve.Smooth();
		return curve;
	}

	static void Viruses(Transform parent)
	{
		ZumaVirusesController viruses = Scenes.Object("Viruses", parent, typeof(ZumaVirusesController)).GetComponent<ZumaVirusesController>();
		viruses.virusPrefab = EngineDriver.CreatePrefab("Virus", go =>
		{
			go.AddComponent<tk2dSprite>();
			go.AddComponent<SphereCollider>().radius = 30;
		});
		Transform point = Scenes.Object("SpawnPoint", viruses.transform).transform;
		point.position = new Vector3(-200, 0, 0);
		viruses.spawnPoints = new[] { point };
	}

	/// <summary>A pair is one ball on each track ("0" and "1"), the line between them and their glows.</summary>
	static GameObject BallPairPrefab()
	{
		return EngineDriver.CreatePrefab("ZumaBallPair", go =>
		{
			ZumaBallPair pair = go.AddComponent<ZumaBallPair>();
			ZumaBall balls = Scenes.Object("Balls", go.transform).AddComponent<ZumaBall>();
			Transform first = Scenes.Object("0", balls.transform, typeof(tk2dSprite)).transform;
			Transform second = Scenes.Object("1", balls.transform, typeof(tk2dSprite)).transform;
			Scenes.Object("line", balls.transform, typeof(tk2dSlicedSprite));
			first.gameObject.AddComponent<SphereCollider>().radius = 30;
			balls.firstBall = first;
			balls.secondBall = second;
			balls.Glows = new[] { Scenes.Object("glow", first, typeof(tk2dSprite)), Scenes.Object("glow", second, typeof(tk2dSprite)) };
			pair.CurrBalls = balls;
		});
	}

	static GameObject LaserPrefab()
	{
		return EngineDriver.CreatePrefab("ZumaLaser", go =>
		{
			go.AddComponent<ZumaLaser>().beam = Scenes.Object("beam", go.transform, typeof(tk2dSlicedSprite)).GetComponent<tk2dSlicedSprite>();
		});
	}
}
