using UnityEngine;

/// <summary>
/// Text data shipped with the game (level files, configs, lists) read from Resources.
/// </summary>
public static class HH_StreamingAssets
{
	public static string LoadTextFromResources(string path)
	{
		TextAsset textAsset = (TextAsset)Resources.Load(path);
		string text = textAsset.text;
		Resources.UnloadAsset(textAsset);
		return text;
	}
}
