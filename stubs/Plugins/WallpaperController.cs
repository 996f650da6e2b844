// Stand-in for the Android wallpaper plugin: reports the call on the log.
using UnityEngine;

public static class WallpaperController
{
	public static void Set(string path)
	{
		Debug.Log("WallpaperController.Set(" + path + ")");
	}
}
