// Stand-in for UnityEngine.PlayerPrefs: key=value lines in prefs.txt in the data folder, written on each set.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			int result;
			// Ints and strings share one store here, so a stored string that parses comes back as
			// an int and an int reads back as its digits; Unity keeps the two types apart and
			// gives the default.
			return Read().TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Read().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

		public static void SetString(string key, string value)
		{
			Dictionary<string, string> prefs = Read();
			prefs[key] = value;
			StringBuilder file = new StringBuilder();
			foreach (KeyValuePair<string, string> pref in prefs)
				file.Append(Escape(pref.Key)).Append('=').Append(Escape(pref.Value)).Append('\n');
			File.WriteAllText(FilePath, file.ToString());
		}

		static Dictionary<string, string> Read()
		{
			Dictionary<string, string> prefs = new Dictionary<string, string>();
			if (File.Exists(FilePath))
			{
				foreach (string line in File.ReadAllText(FilePath).Split('\n'))
				{
					int separator = line.IndexOf('=');
					if (separator >= 0)
						prefs[Unescape(line.Substring(0, separator))] = Unescape(line.Substring(separator + 1));
				}
			}
			return prefs;
		}

		// Backslash, '=', control characters and surrogate halves become \\ or \uXXXX, so every string survives a line of the file.
		static string Escape(string s)
		{
			StringBuilder escaped = new StringBuilder();
			foreach (char c in s)
			{
				if (c == '\\')
					escaped.Append("\\\\");
				else if (c == '=' || c < ' ' || char.IsSurrogate(c))
					escaped.Append("\\u").Append(((int)c).ToString("x4"));
				else
					escaped.Append(c);
			}
			return escaped.ToString();
		}

		static string Unescape(string s)
		{
			StringBuilder unescaped = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\')
					unescaped.Append(s[i]);
				else if (s[++i] == 'u')
				{
					unescaped.Append((char)System.Convert.ToInt32(s.Substring(i + 1, 4), 16));
					i += 4;
				}
				else
					unescaped.Append(s[i]);
			}
			return unescaped.ToString();
		}
	}
}
