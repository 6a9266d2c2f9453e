namespace DrasaLio.Localization;

/// <summary>
/// Looks up a language resource of the current localizer, with the text to use where no resource has the key
/// </summary>
public static class I18N
{
    public static string Localize(string key, string defaultText)
    {
        string text = Localizer.CurrentLocalizer?.LanguageResources[key];
        return string.IsNullOrEmpty(text) || text == key ? defaultText : text;
    }
}
