using UnityEngine;

/// <summary>
/// The language used when the lockit database cannot be loaded: English with no records, so every
/// lookup shows its id.
/// </summary>
public static class DefaultLockit
{
    public static LanguageRecord GetDefaultLanguage()
    {
        LanguageRecord record = new LanguageRecord();
        record.languageId = "en";
        record.languageName = "English";
        record.languageExportName = SystemLanguage.English.ToString();
        return record;
    }
}
