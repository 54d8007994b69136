/*
 * Looks up localized strings by id in a LockitDatabase asset and keeps registered UI Text labels
 * in step with the chosen language. Init selects English and loads the database from Resources.
 * Change swaps the active language record, rewrites every registered label and then raises
 * OnLanguageChanged. Unknown languages fall back to English, and ids without a translation come
 * back unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a lockit id with the Text label that shows its translation, so the label can be refreshed
/// on a language change.
/// </summary>
public class LockitText {
    private string id;
    private Text label;

    public LockitText(string lockitId, Text textLabel) {
        id = lockitId;
        label = textLabel;
    }

    public string Id {
        get {
            return id;
        }
        set {
            id = value;
        }
    }

    public Text Label {
        get {
            return label;
        }
        set {
            label = value;
        }
    }
}

public class LanguageManager {
    
    private const string LOCKIT_DATABASE_PATH = "Language/LockitDatabase";

    /// <summary>
    /// Raised after the registered labels have been updated, so listeners already see the new
    /// texts.
    /// </summary>
    public System.Action OnLanguageChanged;

    private LockitDatabase lockit;
    private SystemLanguage currentLanguage;
    private LanguageRecord currentLanguageRecord;
    /// <summary>
    /// Registered labels; several entries may share one id, and all of them are refreshed.
    /// </summary>
    private List<LockitText> allLockitTexts;

    public LanguageManager()
    {
        allLockitTexts = new List<LockitText>();
    }
    
    /// <summary>
    /// Must run before GetLockit or Change, since every lookup reads currentLanguageRecord.
    /// </summary>
    public void Init() {
        currentLanguage = SystemLanguage.English;
        lockit = Resources.Load<LockitDatabase>(LOCKIT_DATABASE_PATH);
        currentLanguageRecord = GetLanguageRecord(currentLanguage);
    }

    public string GetLockit(string lockitId, params string[] lockitParams) {
        string lockitString = GetLockitValue(lockitId);
        if (lockitParams.Length == 0) {
            return lockitString;
        }

        // Placeholders are numbered by position: for the value "Level {0} of {1}" and params "3",
        // "10" the result is "Level 3 of 10". A placeholder without a matching param stays in the
        // text.
        for (int i = 0; i < lockitParams.Length; i++) {
            string paramKey = "{" + i + "}";
            lockitString = lockitString.Replace(paramKey, lockitParams[i]);
        }

        return lockitString;
    }

    public void Change(SystemLanguage newLanguage) {
        currentLanguage = newLanguage;
        // GetLanguageRecord resets currentLanguage to English when no record matches, so the
        // language assigned above can be overwritten.
        currentLanguageRecord = GetLanguageRecord(currentLanguage);
        ChangeLockitTextsLanguage();

        if (OnLanguageChanged != null) {
            OnLanguageChanged();
        }
    }

    public void AddLockitText(string lockitId, Text textLabel) {
        allLockitTexts.Add(new LockitText(lockitId, textLabel));
    }

    /// <summary>
    /// Removes only the first label registered under this id.
    /// </summary>
    public void RemoveLockitText(string lockitId) {
        int lockitTextIndex = GetLockitTextIndex(lockitId);
        if (lockitTextIndex != -1) {
            allLockitTexts.RemoveAt(lockitTextIndex);
        }
    }

    private int GetLockitTextIndex(string lockitId) {
        int count = allLockitTexts.Count;

        for (int i = 0; i < count; i++) {
            if (allLockitTexts[i].Id.Equals(lockitId)) {
                return i;
            }
        }

        return -1;
    }

    private string GetLockitValue(string lockitId) {
        foreach (LockitRecord lockitRecord in currentLanguageRecord.lockits) {
            if (lockitRecord.lockitId.Equals(lockitId)) {
                return lockitRecord.lockitValue;
            }
        }

        // An id without a translation in the current record is returned as the text itself.
        return lockitId;
    }

    /// <summary>
    /// Matches the SystemLanguage name, such as English, against languageExportName; with no match
    /// it takes the first record, and without a database it takes the built-in default.
    /// </summary>
    private LanguageRecord GetLanguageRecord(SystemLanguage language) {
        if (lockit != null) {
            string languageExportName = language.ToString();
            int count = lockit.Count;
            LanguageRecord languageRecord;
            
            for (int i = 0; i < count; i++) {
                languageRecord = lockit.Get(i);
                if (languageRecord.languageExportName.Equals(languageExportName)) {
                    return languageRecord;
                }
            }

            currentLanguage = SystemLanguage.English;
            return lockit.Get(0);
        }

        currentLanguage = SystemLanguage.English;
        return DefaultLockit.GetDefaultLanguage();
    }

    private void ChangeLockitTextsLanguage() {
        foreach (LockitText lockitText in allLockitTexts)
        {
            lockitText.Label.text = GetLockit(lockitText.Id);
        }
    }

    public SystemLanguage CurrentLanguage
    {
        get
        {
            return currentLanguage;
        }
    }
}
