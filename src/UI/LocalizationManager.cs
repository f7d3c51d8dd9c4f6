using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace UI
{
	/// <summary>
	/// Serves the texts of the current language from Resources/Localization/&lt;language&gt;.txt, a
	/// table of "key=Text" lines. Keys are given with or without their leading "$". The table is
	/// read on first use, so the manager works before its Awake has run.
	/// </summary>
	public class LocalizationManager : MonoBehaviourSingleton<LocalizationManager>
	{
		public const string en_GB = "en_GB";

		private const string TablesPath = "Localization/";

		private string _language = en_GB;
		private Dictionary<string, string> _entries;

		public string GetLocalizedEntry(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return string.Empty;
			}
			if (_entries == null)
			{
				_entries = LoadTable(_language);
			}

			string name = key.StartsWith("$") ? key.Substring(1) : key;
			string text;
			if (_entries.TryGetValue(name, out text))
			{
				return text;
			}

			DebugLog.Warning("[LocalizationManager] No {0} text for key {1}", _language, name);
			return name;
		}

		/// <summary>
		/// The languages that have a table, by table name.
		/// </summary>
		public List<string> Languages
		{
			get { return new List<TextAsset>(Resources.LoadAll<TextAsset>(TablesPath)).ConvertAll(table => table.name); }
		}

		public void LanguageChanged(string language)
		{
			_language = language;
			_entries = LoadTable(language);
			GameEngine.Instance.EventManager.Raise(new GameEvents.LanguageChanged());
		}

		private static Dictionary<string, string> LoadTable(string language)
		{
			TextAsset table = Resources.Load<TextAsset>(TablesPath + language);
			if (table == null && language != en_GB)
			{
				DebugLog.Warning("[LocalizationManager] No table for {0}, using {1}", language, en_GB);
				table = Resources.Load<TextAsset>(TablesPath + en_GB);
			}

			Dictionary<string, string> entries = new Dictionary<string, string>();
			if (table == null)
			{
				DebugLog.Error("[LocalizationManager] No localization table in Resources/{0}", TablesPath);
				return entries;
			}

			foreach (string rawLine in table.text.Split('\n'))
			{
				string line = rawLine.Trim();
				int separator = line.IndexOf('=');
				if (line.Length == 0 || line.StartsWith("#") || separator <= 0)
				{
					continue;
				}
				entries[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
			}
			return entries;
		}
	}
}
