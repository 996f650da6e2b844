// Stand-in for UnityEngine.Application: scenes are builders registered with EngineDriver; the data folder is GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10
	}

	public static class Application
	{
		/// <summary>
		/// Always English here; the engine reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static bool runInBackground { get; set; }
		public static int loadedLevel { get; internal set; }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hospital-game");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void LoadLevel(string name) { EngineDriver.LoadScene(name); }
		public static void LoadLevel(int index) { EngineDriver.LoadScene(EngineDriver.sceneNames[index]); }
		public static bool CanStreamedLevelBeLoaded(string levelName) { return EngineDriver.sceneNames.Contains(levelName); }

		// Loaded a frame later; activated then, or once allowSceneActivation is set.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation { done = false, progressValue = 0f, scene = levelName };
			EngineDriver.loads.Add(op);
			return op;
		}
	}
}
