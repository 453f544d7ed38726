/*
 * Loads a comma-separated table from Resources once, on first use of Instance, and looks up texts
 * by key in the system language, falling back to English and then to the key. The header names
 * languages from its second column on, and each row is stored whole under its trimmed first cell.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DTools
{
	/// <summary>
	/// Texts by key from Resources/Localization (CSV: Key, then one column per language, English
	/// first).
	/// </summary>
	public class DLocalizationManager
	{
		private static DLocalizationManager m_instance;
		public static DLocalizationManager Instance
		{
			get
			{
				if (m_instance == null)
					m_instance = new DLocalizationManager();
				return m_instance;
			}
		}

		private const string FILE_PATH = "Localization";
		private const string DEFAULT_LANGUAGE = "English";

		private readonly List<string> languages = new List<string>();
		private readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

		private DLocalizationManager()
		{
			var asset = Resources.Load<TextAsset>(FILE_PATH);
			if (asset == null)
				return;

			// Rows are split on '\n' and each has a trailing '\r' trimmed, so both line-ending
			// styles load alike.
			var lines = asset.text.Split('\n');
			if (lines.Length == 0)
				return;

			var header = lines[0].TrimEnd('\r').Split(',');
			for (int i = 1; i < header.Length; i++)
				languages.Add(header[i].Trim());

			for (int i = 1; i < lines.Length; i++)
			{
				var cells = lines[i].TrimEnd('\r').Split(',');
				var key = cells[0].Trim();
				if (key.Length == 0)
					continue;
				// A repeated key replaces the earlier row.
				texts[key] = cells;
			}
		}

		public string GetLocalText(string key)
		{
			// A null or unknown key is returned as it is.
			if (key == null || !texts.TryGetValue(key, out var cells))
				return key;

			// A language without a column or with an empty cell falls back to English.
			var text = GetCell(cells, Application.systemLanguage.ToString());
			if (string.IsNullOrEmpty(text))
				text = GetCell(cells, DEFAULT_LANGUAGE);
			return string.IsNullOrEmpty(text) ? key : text;
		}

		private string GetCell(string[] cells, string language)
		{
			// With a header "Key,English,French", French is at list index 1, so column 2. An
			// unknown language gives -1 + 1 = 0 and returns null, as does a row too short for the
			// column.
			int column = languages.IndexOf(language) + 1;
			if (column <= 0 || column >= cells.Length)
				return null;
			return cells[column].Trim();
		}
	}
}
