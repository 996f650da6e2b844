// Stand-in for the Android wallpaper plugin: reports the call on the log and keeps the last path.
using UnityEngine;

public static class WallpaperController
{
	public static string LastPath { get; private set; }

	public static void Set(string path)
	{
		Debug.Log("WallpaperController.Set(" + path + ")");
		LastPath = path;
	}
}
