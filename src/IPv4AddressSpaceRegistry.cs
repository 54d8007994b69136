/*
 * Stores records that map the first number of an IPv4 address to a master server address, kept as
 * a list in a ScriptableObject with add, remove and index access. A lookup returns the address
 * from the first record whose prefix matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class IPv4DatabaseRecord {
    [SerializeField]
    public int ipPrefix;
    [SerializeField]
    public string masterServerAdress;
    [SerializeField]
    public string designation;

    public IPv4DatabaseRecord() {
        ipPrefix = -1;
        masterServerAdress = "111.222.333.444";
        designation = "EMPTY";
    }
}


public class IPv4AddressSpaceRegistry : ScriptableObject {
    public List<IPv4DatabaseRecord> IPv4Database;

    public IPv4AddressSpaceRegistry() {
    }

    void OnEnable() {
        // A freshly created asset has no serialized list yet; this keeps Add and Count from
        // hitting null.
        if (IPv4Database == null)
            IPv4Database = new List<IPv4DatabaseRecord>();
    }

    public void Add(IPv4DatabaseRecord IPv4Record) {
        IPv4Database.Add(IPv4Record);
    }

    public void Remove(IPv4DatabaseRecord IPv4Record) {
        IPv4Database.Remove(IPv4Record);
    }

    public void RemoveAt(int index) {
        IPv4Database.RemoveAt(index);
    }

    public IPv4DatabaseRecord Get(int index) {
        return IPv4Database.ElementAt(index);
    }

    public string GetMasterServerAdressByIp(string ip) {
        // Only the text before the first dot is used, parsed as the prefix. A non-numeric first
        // part makes int.Parse throw, and when no record matches an empty string is returned.
        var words = ip.Split('.');
        var firstNum = words[0];
        var prefix = int.Parse(firstNum);
        foreach (var IPv4Record in IPv4Database) {
            if (IPv4Record.ipPrefix == prefix) {
                return IPv4Record.masterServerAdress;
            }
        }

        return string.Empty;
    }

    public int Count { get { return IPv4Database.Count; } }
}
