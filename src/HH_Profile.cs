using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// One player's progress and settings; name is the profile name. ToString is the saved form, kept
/// under the key "Data" of the profile's container, and FromString reads it back. Locations and
/// levels are zero-based.
/// </summary>
public class HH_Profile : ScriptableObject
{
	public const int LocationsCount = 7;
	public const int LevelsCount = 15;

	public bool exists;
	public int index;
	public bool easyMode;
	public int Balance;
	public bool IsCanBuyFirstUpgrade;
	public bool GameOverThree;
	public int GameOverCount;
	// 0 none, 1 waiting to be shown, 2 shown, -1 waiting after the free level limit.
	public int congratulationsAShowState;
	public int congratulationsBShowState;
	public bool finalCutsceneNewYorkShouldPlay;
	public bool finalCutsceneNewYorkPlayed;
	public bool finalCutsceneJapanShouldPlay;
	public bool finalCutsceneJapanPlayed;
	public bool finalCutsceneGameShouldPlay;
	// Bit i is set once the i-th offer has been shown.
	public int wasOfferShown;
	public float MusicVolume = 1f;
	public float SoundsVolume = 1f;
	public bool IsFullscreen;
	public bool isSystemCursor;
	public HH_LocationSaveData[] LocationSaveDatas = Locked();

	// Bit n is set once the tutorial of mini-game level n has been shown.
	private int minigameTutorials;

	public int FairBalance
	{
		get { return Balance; }
	}

	/// <summary>
	/// Back to a new game's progress: only location 0 is bought and unlocked, each location's first
	/// level opens with it, nothing is played and no upgrade is bought.
	/// </summary>
	public void LockEverything()
	{
		LocationSaveDatas = Locked();
	}

	private static HH_LocationSaveData[] Locked()
	{
		HH_LocationSaveData[] locations = new HH_LocationSaveData[LocationsCount];
		for (int i = 0; i < locations.Length; i++)
			locations[i] = new HH_LocationSaveData();
		locations[0].Bought = true;
		locations[0].Unlocked = true;
		locations[0].LevelsUnlocked[0] = true;
		return locations;
	}

	public bool IsLocationUnlocked(int location) { return LocationSaveDatas[location].Unlocked; }

	public void UnlockLocation(int location)
	{
		LocationSaveDatas[location].Unlocked = true;
		UnlockLevel(location, 0);
	}

	public bool IsLocationBought(int location) { return LocationSaveDatas[location].Bought; }
	public void BuyLocation(int location, bool bought) { LocationSaveDatas[location].Bought = bought; }

	public bool IsCutscenePlayed(int location) { return LocationSaveDatas[location].CutscenePlayed; }
	public void CutscenePlayed(int location) { LocationSaveDatas[location].CutscenePlayed = true; }

	public bool IsLevelUnlocked(int location, int level) { return LocationSaveDatas[location].LevelsUnlocked[level]; }
	public void UnlockLevel(int location, int level) { LocationSaveDatas[location].LevelsUnlocked[level] = true; }

	public int GetScore(int location, int level) { return LocationSaveDatas[location].Scores[level]; }
	public void SetScore(int location, int level, int score) { LocationSaveDatas[location].Scores[level] = score; }

	public bool GetTarget(int location, int level) { return LocationSaveDatas[location].Targets[level]; }
	public void SetTarget(int location, int level, bool reached) { LocationSaveDatas[location].Targets[level] = reached; }

	public bool GetStarTarget(int location, int level) { return LocationSaveDatas[location].StarTargets[level]; }
	public void SetStarTarget(int location, int level, bool reached) { LocationSaveDatas[location].StarTargets[level] = reached; }

	public bool GetRelaxed(int location, int level) { return LocationSaveDatas[location].Relaxed[level]; }
	public void SetRelaxed(int location, int level, bool relaxed) { LocationSaveDatas[location].Relaxed[level] = relaxed; }

	public int GetLostPatients(int location, int level) { return LocationSaveDatas[location].LostPatients[level]; }
	public void SetLostPatients(int location, int level, int lost) { LocationSaveDatas[location].LostPatients[level] = lost; }

	/// <summary>
	/// True when every level of the location was played without losing a patient.
	/// </summary>
	public bool GetLocationNoLostPatients(int location)
	{
		return LocationSaveDatas[location].LostPatients.Take(HH_UILevelSelect.Instance.Locations[location].levelsNumber).All(lost => lost == 0);
	}

	/// <summary>
	/// The mini-game opens once every level of the location has been passed.
	/// </summary>
	public bool IsMinigameUnlocked(int location)
	{
		return LocationSaveDatas[location].Scores.Take(HH_UILevelSelect.Instance.Locations[location].levelsNumber).All(score => score != -1);
	}

	public bool GetMinigameTutorial(int level) { return (minigameTutorials & (1 << level)) != 0; }

	public void SetMinigameTutorial(int level, bool shown)
	{
		if (shown)
			minigameTutorials |= 1 << level;
		else
			minigameTutorials &= ~(1 << level);
	}

	/// <summary>
	/// "key=value" pairs joined by ';', lists comma-separated, e.g. "Balance=120;L0.Scores=310,-1,...".
	/// Name, existence and slot index are saved apart by HH_ProfileController.
	/// </summary>
	public override string ToString()
	{
		Entries entries = new Entries();
		Exchange(entries);
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> entry in entries)
			pairs.Add(entry.Key + "=" + entry.Value);
		return string.Join(";", pairs.ToArray());
	}

	/// <summary>
	/// Empty data leaves the defaults. Unreadable data resets the progress and recreates the
	/// profile's file, leaving the broken-file message.
	/// </summary>
	public void FromString(string data, string path)
	{
		if (string.IsNullOrEmpty(data))
			return;
		try
		{
			Entries entries = new Entries();
			entries.load = true;
			foreach (string pair in data.Split(';'))
			{
				int separator = pair.IndexOf('=');
				entries[pair.Substring(0, separator)] = pair.Substring(separator + 1);
			}
			Exchange(entries);
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			LockEverything();
			HH_SaveDataContainer.RecreateFile(path, true);
		}
	}

	private void Exchange(Entries entries)
	{
		entries.Sync("easyMode", ref easyMode);
		entries.Sync("Balance", ref Balance);
		entries.Sync("IsCanBuyFirstUpgrade", ref IsCanBuyFirstUpgrade);
		entries.Sync("GameOverThree", ref GameOverThree);
		entries.Sync("GameOverCount", ref GameOverCount);
		entries.Sync("congratulationsAShowState", ref congratulationsAShowState);
		entries.Sync("congratulationsBShowState", ref congratulationsBShowState);
		entries.Sync("finalCutsceneNewYorkShouldPlay", ref finalCutsceneNewYorkShouldPlay);
		entries.Sync("finalCutsceneNewYorkPlayed", ref finalCutsceneNewYorkPlayed);
		entries.Sync("finalCutsceneJapanShouldPlay", ref finalCutsceneJapanShouldPlay);
		entries.Sync("finalCutsceneJapanPlayed", ref finalCutsceneJapanPlayed);
		entries.Sync("finalCutsceneGameShouldPlay", ref finalCutsceneGameShouldPlay);
		entries.Sync("wasOfferShown", ref wasOfferShown);
		entries.Sync("minigameTutorials", ref minigameTutorials);
		entries.Sync("MusicVolume", ref MusicVolume);
		entries.Sync("SoundsVolume", ref SoundsVolume);
		entries.Sync("IsFullscreen", ref IsFullscreen);
		entries.Sync("isSystemCursor", ref isSystemCursor);
		for (int i = 0; i < LocationSaveDatas.Length; i++)
		{
			HH_LocationSaveData location = LocationSaveDatas[i];
			string prefix = "L" + i + ".";
			entries.Sync(prefix + "Bought", ref location.Bought);
			entries.Sync(prefix + "Unlocked", ref location.Unlocked);
			entries.Sync(prefix + "CutscenePlayed", ref location.CutscenePlayed);
			entries.Sync(prefix + "UpgradeLevels", location.UpgradeLevels);
			entries.Sync(prefix + "Scores", location.Scores);
			entries.Sync(prefix + "LostPatients", location.LostPatients);
			entries.Sync(prefix + "Targets", location.Targets);
			entries.Sync(prefix + "StarTargets", location.StarTargets);
			entries.Sync(prefix + "Relaxed", location.Relaxed);
			entries.Sync(prefix + "LevelsUnlocked", location.LevelsUnlocked);
		}
	}

	/// <summary>
	/// The saved pairs. Each Sync writes the value into the pairs, or, when loading, reads it back
	/// if the key is there, so ToString and FromString share one list of what is saved.
	/// </summary>
	private class Entries : Dictionary<string, string>
	{
		public bool load;

		public void Sync(string key, List<int> values)
		{
			string text;
			if (!load)
				this[key] = string.Join(",", values.ConvertAll(value => value.ToString(CultureInfo.InvariantCulture)).ToArray());
			else if (TryGetValue(key, out text))
			{
				values.Clear();
				if (text.Length > 0)
					values.AddRange(Array.ConvertAll(text.Split(','), item => int.Parse(item, CultureInfo.InvariantCulture)));
			}
		}

		public void Sync(string key, int[] values)
		{
			List<int> list = new List<int>(values);
			Sync(key, list);
			list.CopyTo(0, values, 0, Math.Min(list.Count, values.Length));
		}

		public void Sync(string key, bool[] values)
		{
			int[] numbers = Array.ConvertAll(values, value => value ? 1 : 0);
			Sync(key, numbers);
			for (int i = 0; i < values.Length; i++)
				values[i] = numbers[i] == 1;
		}

		public void Sync(string key, ref int value)
		{
			int[] values = { value };
			Sync(key, values);
			value = values[0];
		}

		public void Sync(string key, ref bool value)
		{
			bool[] values = { value };
			Sync(key, values);
			value = values[0];
		}

		public void Sync(string key, ref float value)
		{
			string text;
			if (!load)
				this[key] = value.ToString(CultureInfo.InvariantCulture);
			else if (TryGetValue(key, out text))
				value = float.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
