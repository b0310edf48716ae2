// Stand-in for the Unity engine: PlayerPrefs, kept in a text file (GAME_PREFS, default ~/.game-prefs.txt).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Each key on one line: its type (i, f or s), a tab, the key, a tab, the value; backslash, tab and
	/// line breaks escaped as \\, \t, \n, \r. The file is written on every change.
	/// </summary>
	public static class PlayerPrefs
	{
		static string s_FilePath;
		static string s_LoadedPath;
		static readonly Dictionary<string, KeyValuePair<char, string>> s_Values = new Dictionary<string, KeyValuePair<char, string>>();

		/// <summary>Set by tests; otherwise the GAME_PREFS environment variable, else ~/.game-prefs.txt.</summary>
		public static string FilePath
		{
			get
			{
				return s_FilePath ?? Environment.GetEnvironmentVariable("GAME_PREFS")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-prefs.txt");
			}
			set { s_FilePath = value; }
		}

		static Dictionary<string, KeyValuePair<char, string>> Values
		{
			get
			{
				string path = FilePath;
				if (path != s_LoadedPath)
				{
					s_LoadedPath = path;
					s_Values.Clear();
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path))
						{
							string[] parts = line.Split('\t');
							if (parts.Length == 3 && parts[0].Length == 1)
								s_Values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
						}
					}
				}
				return s_Values;
			}
		}

		static string Get(string _Key, char _Type)
		{
			KeyValuePair<char, string> value;
			return Values.TryGetValue(_Key, out value) && value.Key == _Type ? value.Value : null;
		}

		static void Set(string _Key, char _Type, string _Value)
		{
			Values[_Key] = new KeyValuePair<char, string>(_Type, _Value);
			Save();
		}

		public static float GetFloat(string _Key, float _DefaultValue = 0f)
		{
			string v = Get(_Key, 'f');
			return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : _DefaultValue;
		}

		public static string GetString(string _Key, string _DefaultValue = "")
		{
			return Get(_Key, 's') ?? _DefaultValue;
		}

		public static void SetFloat(string _Key, float _Value) { Set(_Key, 'f', _Value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string _Key, string _Value) { Set(_Key, 's', _Value); }

		public static void DeleteKey(string _Key)
		{
			Values.Remove(_Key);
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, KeyValuePair<char, string>> entry in Values)
				lines.Add(entry.Value.Key + "\t" + Escape(entry.Key) + "\t" + Escape(entry.Value.Value));
			File.WriteAllLines(FilePath, lines);
		}

		static string Escape(string _Text)
		{
			return (_Text ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string _Text)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < _Text.Length; i++)
			{
				char c = _Text[i];
				if (c == '\\' && i + 1 < _Text.Length)
				{
					c = _Text[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
