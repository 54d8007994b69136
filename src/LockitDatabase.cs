/*
 * Holds localization data as a ScriptableObject: a list of languages, each with its own list of
 * id/value text records. The plain methods work on languages by index or by reference. The helpers
 * below find a language by its id with a linear scan and then act on that language's records. When
 * no language matches, the helpers return null, -1 or 0 instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LockitRecord {
	[SerializeField]
	public string lockitId;
	[SerializeField]
	public string lockitValue;
    
	/// <summary>
	/// These defaults are the placeholder text of a record added empty, as AddLockit does.
	/// </summary>
	public LockitRecord() {
		lockitId = "#lockit_id";
		lockitValue = "lockit_value";
	}

    public LockitRecord(string id, string value) {
        lockitId = id;
        lockitValue = value;
    }
}

[System.Serializable]
public class LanguageRecord {
	[SerializeField]
	public string languageId;
	[SerializeField]
	public string languageName;
	[SerializeField]
	public string languageExportName;
	[SerializeField]
	public List<LockitRecord> lockits;
    
	public LanguageRecord() {
		languageId = "language_id";
		languageName = "language_name";
        languageExportName = "language_export_name";
        lockits = new List<LockitRecord>();
	}
}

public class LockitDatabase : ScriptableObject {

    public List<LanguageRecord> db;

    /// <summary>
    /// A fresh asset has no serialized list; creating one here keeps the other methods from hitting
    /// null.
    /// </summary>
    void OnEnable() {
        if (db == null)
            db = new List<LanguageRecord>();
    }
    
    public void Add(LanguageRecord languageRecord) {
        db.Add(languageRecord);
    }
    
    public void Remove(LanguageRecord languageRecord) {
        db.Remove(languageRecord);
    }
    
    public int GetIndex(LanguageRecord languageRecord) {
        return db.IndexOf(languageRecord);
    }

    public void RemoveAt(int index) {
        db.RemoveAt(index);
    }

    public LanguageRecord Get(int index) {
        return db.ElementAt(index);
    }

    public int Count { get { return db.Count; } }
    
    // ------------ Additionals ------------
    
    public LockitRecord AddLockit(string languageId) {
        // The first language with a matching id gets a new placeholder record, which is returned
        // so the caller can fill it in. An unknown id adds nothing.
        foreach (var languageRecord in db) {
            if (languageRecord.languageId.Equals(languageId)) {
                var lockitRecord = new LockitRecord();
                languageRecord.lockits.Add(lockitRecord);
                return lockitRecord;
            }
        }
        return null;
    }

    public int GetLockitIndex(string languageId, LockitRecord lockitRecord) {
        foreach (var languageRecord in db) {
            if (languageRecord.languageId.Equals(languageId)) {
                // -1 means either that no language has this id or that the record is not in that
                // language's list.
                return languageRecord.lockits.IndexOf(lockitRecord);
            }
        }
        return -1;
    }
    
    public void RemoveLockitAt(string languageId, int index) {
        // This loop does not stop at the first match: every language with this id loses the record
        // at index, and an index out of range throws.
        foreach (var languageRecord in db) {
            if (languageRecord.languageId.Equals(languageId)) {
                languageRecord.lockits.RemoveAt(index);
            }
        }
    }
    
    public int GetLockitCount(string languageId) {
        foreach (var languageRecord in db) {
            if (languageRecord.languageId.Equals(languageId)) {
                return languageRecord.lockits.Count;
            }
        }
        return 0;
    }

    public LockitRecord GetLockit(string languageId, int lockitIndex) {
        foreach (var languageRecord in db) {
            if (languageRecord.languageId.Equals(languageId)) {
                // An index out of range throws rather than returning null; null only means that no
                // language has this id.
                return languageRecord.lockits.ElementAt(lockitIndex);
            }
        }
        return null;
    }


}
