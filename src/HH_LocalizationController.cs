using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Texts by key from the table Resources/Localization: a "[language]" line opens each language's
/// section, then one "key=value" line per text; "^n" in a value is a new line. The language is the
/// system's one when the table has it, else the table's first.
/// </summary>
public class HH_LocalizationController : MonoBehaviour
{
	public enum LocsConfig
	{
		LC_One,
		LC_Many
	}

	public static HH_LocalizationController Instance;

	public string LvlEndFlight = "lbl_flight";
	public string LvlEndFlightPassed = "lbl_flight_passed";
	public string LvlFailedLbl = "lbl_flight_failed";

	private static List<string> languages;
	private static Dictionary<string, Dictionary<string, string>> tables;
	private static string language;

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// A key the table lacks comes back as it is.
	/// </summary>
	public static string Get(string key)
	{
		Load();
		string text;
		return tables[language].TryGetValue(key, out text) ? text : key;
	}

	public string[] GetAllLanguages()
	{
		Load();
		return languages.ToArray();
	}

	/// <summary>
	/// LC_One: the build has one language, so there is no language screen.
	/// </summary>
	public LocsConfig GetLocsConfig()
	{
		Load();
		return languages.Count == 1 ? LocsConfig.LC_One : LocsConfig.LC_Many;
	}

	/// <summary>
	/// Unity's language name in lower case ("english") to the two-letter code ("en"); "en" when unknown.
	/// </summary>
	public static string UnitySystemLanguageToAdSystemLanguageCodes(string lowerCaseUnityLanguageName)
	{
		foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
			if (culture.EnglishName.ToLower() == lowerCaseUnityLanguageName)
				return culture.TwoLetterISOLanguageName;
		return "en";
	}

	private static void Load()
	{
		if (tables != null)
			return;
		languages = new List<string>();
		tables = new Dictionary<string, Dictionary<string, string>>();
		Dictionary<string, string> table = null;
		TextAsset asset = (TextAsset)Resources.Load("Localization");
		foreach (string line in asset.text.Split('\n'))
		{
			string entry = line.TrimEnd('\r');
			int separator = entry.IndexOf('=');
			if (entry.StartsWith("["))
			{
				languages.Add(entry.Trim('[', ']'));
				table = new Dictionary<string, string>();
				tables.Add(languages[languages.Count - 1], table);
			}
			else if (separator > 0)
				table[entry.Substring(0, separator)] = entry.Substring(separator + 1).Replace(HH_Constants.NewLineSymbol, "\n");
		}
		Resources.UnloadAsset(asset);
		language = HH_ProfileController.GetDefaultLanguage();
		if (!tables.ContainsKey(language))
			language = languages[0];
	}
}
