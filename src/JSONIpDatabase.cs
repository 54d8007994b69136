using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row mapping the first IPv4 octet of a player's address to a master server name.
/// </summary>
[System.Serializable]
public class IpRecord
{
    public int ipPrefix;
    public string masterServerAdress;
}

/// <summary>
/// Where the master server of that name listens.
/// </summary>
[System.Serializable]
public class IpServerName
{
    public string name;
    public string domain;
    public int port;
    public int encryptedPort;
}

/// <summary>
/// The server list (IP_DB.json) as JsonUtility reads it. A new database holds no lists and is not
/// initialized until one is loaded.
/// </summary>
[System.Serializable]
public class JSONIpDatabase
{
    public List<IpRecord> ipRecords;
    public List<IpServerName> serverNames;

    public bool IsInitialized()
    {
        return ipRecords != null && serverNames != null;
    }

    /// <summary>
    /// Matches on the first octet, as IPv4AddressSpaceRegistry does; null when the address has no
    /// leading number or no record matches.
    /// </summary>
    public IpRecord GetIpRecord(string playerIp)
    {
        int prefix;
        if (playerIp == null || !int.TryParse(playerIp.Trim().Split('.')[0], out prefix))
        {
            return null;
        }
        foreach (IpRecord record in ipRecords)
        {
            if (record.ipPrefix == prefix)
            {
                return record;
            }
        }
        return null;
    }

    public IpServerName GetServerNameRecord(string masterServerAdress)
    {
        foreach (IpServerName serverName in serverNames)
        {
            if (serverName.name == masterServerAdress)
            {
                return serverName;
            }
        }
        return null;
    }
}
