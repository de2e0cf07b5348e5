// Stand-in for the SmartLocalization plug-in: the texts of one language, read from
// Resources/Localization/<code>.json (key to text).
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization {

	public class SmartCultureInfo {
		public string languageCode;

		public SmartCultureInfo (string languageCode) { this.languageCode = languageCode; }
	}

	public class LanguageManager {
		static LanguageManager instance;
		Dictionary<string, string> texts = new Dictionary<string, string> ();

		public static LanguageManager Instance { get { return instance ?? (instance = new LanguageManager ()); } }

		/// <summary>
		/// The system's language where the game has its texts, else English.
		/// </summary>
		public SmartCultureInfo GetSupportedSystemLanguage () {
			string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return new SmartCultureInfo (Resources.Load ("Localization/" + code) != null ? code : "en");
		}

		public void ChangeLanguage (SmartCultureInfo language) {
			TextAsset file = Resources.Load<TextAsset> ("Localization/" + language.languageCode);
			texts = JsonSerializer.Deserialize<Dictionary<string, string>> (file.text);
		}

		public string GetTextValue (string key) {
			string text;
			return texts.TryGetValue (key, out text) ? text : null;
		}
	}
}
