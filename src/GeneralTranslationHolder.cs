using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI texts that do not belong to a story, read once from Resources/translations
/// (columns identifier and one per language).
/// </summary>
public class GeneralTranslationHolder
{
    public static readonly GeneralTranslationHolder I = new GeneralTranslationHolder();

    private const string TRANSLATIONFILE = "translations";

    private Dictionary<string, Text_Localized> texts;

    /// <summary>
    /// The system language's identifier, or the default language's when it is not supported.
    /// </summary>
    public string CurrentLanguage
    {
        get
        {
            string identifier = Supported_Languages.GetLanguageIdentifier(Application.systemLanguage);
            return identifier == Supported_Languages.MISSING ? DefaultLanguage : identifier;
        }
    }

    public string DefaultLanguage
    {
        get { return Supported_Languages.GetLanguageIdentifier(Supported_Languages.DEFAULTLANGUAGE); }
    }

    /// <summary>
    /// An unknown key logs an error and gives a text holding the key itself.
    /// </summary>
    public Text_Localized GetText(string key)
    {
        if (texts == null) Load();

        Text_Localized text;
        if (key != null && texts.TryGetValue(key, out text)) return text;

        Debug.LogError("Translation does not exist: " + key);
        text = new Text_Localized();
        text.SetText(DefaultLanguage, key);
        return text;
    }

    private void Load()
    {
        texts = new Dictionary<string, Text_Localized>(StringComparer.OrdinalIgnoreCase);
        foreach (var row in CSVReader.Load(TRANSLATIONFILE))
        {
            texts[CSVReader.Cell(row, "identifier")] = CSVReader.GetText(row) ?? new Text_Localized();
        }
    }
}
