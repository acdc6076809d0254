using System.Collections.Generic;

/// <summary>
/// A text in several languages, keyed by language identifier ("en", "de").
/// </summary>
public class Text_Localized : Text_Container
{
    private Dictionary<string, string> texts = new Dictionary<string, string>();

    public void SetText(string languageIdentifier, string text)
    {
        texts[languageIdentifier] = text;
        RaiseTextChanged();
    }

    /// <summary>
    /// The current language's text, else the default language's, else "".
    /// </summary>
    public override string GetText()
    {
        string text;
        if (texts.TryGetValue(GeneralTranslationHolder.I.CurrentLanguage, out text)) return text;
        if (texts.TryGetValue(GeneralTranslationHolder.I.DefaultLanguage, out text)) return text;
        return string.Empty;
    }
}
