/*
 * Keeps a fixed table of eight supported languages and answers lookups between Unity's
 * SystemLanguage, lowercase language names and short identifiers. Each LanguageHolder registers
 * itself in three dictionaries from its constructor, so building the languages array is what fills
 * the lookup tables. Lookups return MISSING instead of throwing when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

// This represents all supported languages of the featureExports
public static class Supported_Languages {

	// Player Code
	private static Dictionary<string, LanguageHolder> languageHolderByIdentifier = new Dictionary<string, LanguageHolder> ();
	/// <summary>
	/// These dictionaries must stay declared above languages. Static initializers run in text
	/// order, and the holders add themselves to the dictionaries while being built.
	/// </summary>
	private static Dictionary<SystemLanguage, LanguageHolder> languageHolderByLanguage = new Dictionary<SystemLanguage, LanguageHolder> ();
	private static Dictionary<string, LanguageHolder> languageHolderByName = new Dictionary<string, LanguageHolder> ();
	public const string MISSING = "-missing-";

	/// <summary>
	/// A holder whose name, identifier or language repeats an existing one makes Dictionary.Add
	/// throw while the class initializes.
	/// </summary>
	private static LanguageHolder[] languages = 
		new LanguageHolder[8] {
			new LanguageHolder(SystemLanguage.German, "german", "de"),
			new LanguageHolder(SystemLanguage.English, "english", "en"),
			new LanguageHolder(SystemLanguage.Spanish, "spanish", "es"),
			new LanguageHolder(SystemLanguage.French, "french", "fr"),
			new LanguageHolder(SystemLanguage.Chinese, "chinese", "cn"),
			new LanguageHolder(SystemLanguage.Italian, "italian", "it"),
			new LanguageHolder(SystemLanguage.Japanese, "japanese", "ja"),
			new LanguageHolder (SystemLanguage.Russian, "russian", "ru")
	};

	public static string[] GetAllLanguageNames () {
		List<string> _retVal = new List<string>();
		// Names come out in table order.
		foreach (LanguageHolder item in languages) {
			_retVal.Add(item.name);
		}
		return _retVal.ToArray();
	}

	/// <summary>
	/// Resolved through the table, so these return the stored names "german" and "english".
	/// </summary>
	public static string GERMAN { get {return GetLanguageName(SystemLanguage.German);}}
	public static string ENGLISH { get { return GetLanguageName(SystemLanguage.English); } }
	public const string FALLBACK = "fallback";

	// PUBLIC CODE
	public static string DEFAULTLANGUAGE { get { return ENGLISH; } }

	public static string GetLanguageName (SystemLanguage language) {
		if (languageHolderByLanguage.ContainsKey (language)) {
			return languageHolderByLanguage[language].name;
		}
		return MISSING;
	}

	public static bool LanguageNameSupported (string language) {
		// The input is lowered to match the lowercase keys, so "German" is accepted.
		language = language.ToLower ();
		return languageHolderByName.ContainsKey (language);
	}

	public static string GetLanguageIdentifier (string languageName) {
		languageName = languageName.ToLower ();
		if (languageHolderByName.ContainsKey (languageName)) {
			return languageHolderByName[languageName].identifier;
		}
		return MISSING;
	}

	/// <summary>
	/// Returns "de" for German; any SystemLanguage outside the table gives MISSING.
	/// </summary>
	public static string GetLanguageIdentifier (SystemLanguage language) {
		if (languageHolderByLanguage.ContainsKey (language)) {
			return languageHolderByLanguage[language].identifier;
		}
		return MISSING;
	}

	public static string GetLanguageName (string languageIdentifier) {
		languageIdentifier = languageIdentifier.ToLower ();
		if (languageHolderByIdentifier.ContainsKey (languageIdentifier)) {
			return languageHolderByIdentifier[languageIdentifier].name;
		}
		return MISSING;
	}

	private class LanguageHolder {
		public SystemLanguage language;
		public string name;
		public string identifier;

		public LanguageHolder (SystemLanguage language, string name, string identifier) {
			// Save self-Values
			this.language = language;

			this.identifier = identifier;
			this.name = name;

			// Save ecerything for all cases
			languageHolderByIdentifier.Add (identifier, this);
			languageHolderByLanguage.Add (language, this);

			languageHolderByName.Add (name, this);
		}
	}
}
