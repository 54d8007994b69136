/*
 * Builds and encodes the messages exchanged with the master server; each command is a numeric id
 * plus a Hashtable of named fields. The named factories fill the one shared instance returned by
 * Empty. ToBytes writes that instance through a shared stream as an 8-byte header (id, payload
 * length) followed by a payload that Serializer writes for the id. FromBytes reverses this for
 * incoming ids. Because the instance, stream and writer are static and reused, each command must
 * be encoded before the next one is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class MasterServerCommand
{
    /// <summary>
    /// Sent as a plain int in RoomRequest's "type" field; the mini modes start at 100.
    /// </summary>
    public enum RoomType : int
    {
        UNDEFINED = -1,
        FFA = 0,
        TEAMS = 1,
        SOCCER = 2,
        PAINT = 3,
        SLITHER = 4,
        PAYLOAD = 5,
        DIEP = 6,
        CTF = 7,

        MINI_FFA = 100,
        MINI_TEAMS = 101
    }

    //C2S
    public enum SpecialEventType : int
    {
        RATING = 0,
        REWARDED_AD = 1,
        PREMIUM_LOGGING = 2,
        RANDOM_PREMIUM_SKIN = 3,
        RANDOM_SPECIAL_SKIN = 4
    }

    /// <summary>
    /// Chooses the Serializer branch in ToBytes and FromBytes; -1 marks an empty command.
    /// </summary>
    public int id;

    public Hashtable data;

    public MasterServerCommand(int commandId, Hashtable commandData)
    {
        id = commandId;
        data = commandData;
    }

    /// <summary>
    /// Starts with a 1 MiB capacity and grows for larger payloads; its length never shrinks, so
    /// bytes from earlier, longer commands can remain past the current one.
    /// </summary>
    private static MemoryStream stream = new MemoryStream(1048576);
    private static BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
    /// <summary>
    /// The single instance that every named factory returns.
    /// </summary>
    private static MasterServerCommand emptyCommand = new MasterServerCommand(-1, new Hashtable());

    /// <summary>
    /// Resets and returns the shared instance. Example: holding the Login result and then calling
    /// Logout turns that same reference into id 6 with only "cid".
    /// </summary>
    public static MasterServerCommand Empty()
    {
        emptyCommand.id = -1;
        emptyCommand.data.Clear();
        return emptyCommand;
    }

    /// <summary>
    /// Builds a new list on each call; UNDEFINED and DIEP are left out.
    /// </summary>
    public static List<RoomType> GetActiveRoomTypes()
    {
        return new List<RoomType>()
        {
            RoomType.FFA,
            RoomType.TEAMS,
            RoomType.SOCCER,
            RoomType.PAINT,
            RoomType.SLITHER,
            RoomType.PAYLOAD,
            RoomType.CTF,
            RoomType.MINI_FFA,
            RoomType.MINI_TEAMS
        };
    }

    /// <summary>
    /// Unlike the named factories, gives a separate instance that holds the caller's Hashtable by
    /// reference.
    /// </summary>
    public static MasterServerCommand Create(int commandId, Hashtable commandData)
    {
        return new MasterServerCommand(commandId, commandData);
    }

    //command - 0
    //Accounts sent to match command - 1
    public static MasterServerCommand RoomRequest(string name, string password = "", int type = 0)
    {
        // type is an int, so callers cast RoomType; the default 0 equals FFA.
        MasterServerCommand result = Empty();
        result.Id = 1;
        result.Data["name"] = name;
        result.Data["password"] = password;
        result.Data["type"] = type;
        return result;
    }

    //command - 2
    //command - 3

    //Account Command - 4
    public static MasterServerCommand Register(string cid, string email, string password, Achievement[] currentAchievements, Statistic[] currentStats, string oldEmail)
    {
        MasterServerCommand result = Empty();
        result.Id = 4;
        result.Data["cid"] = cid;
        result.Data["email"] = email;
        result.Data["password"] = password;
        result.Data["achievs"] = currentAchievements;
        result.Data["stats"] = currentStats;
        result.Data["oldEmail"] = oldEmail;
        // Platform is read from Config when the command is built.
        result.Data["platform"] = Config.GetRuntimePlatform();
        return result;
    }

    //Account Command - 5
    public static MasterServerCommand Login(string cid, string email, string password)
    {
        MasterServerCommand result = Empty();
        result.Id = 5;
        result.Data["cid"] = cid;
        result.Data["email"] = email;
        result.Data["password"] = password;
        result.Data["platform"] = Config.GetRuntimePlatform();
        return result;
    }

    //Account Command - 6
    public static MasterServerCommand Logout(string cid)
    {
        MasterServerCommand result = Empty();
        result.Id = 6;
        result.Data["cid"] = cid;
        return result;
    }

    //Account Command - 7
    //Email or password changed
    public static MasterServerCommand ChangeInfo(string oldEmail, string oldPassword, string newEmail, string newPassword)
    {
        MasterServerCommand result = Empty();
        result.Id = 7;
        // Old credentials go under old_ keys; the new ones use the same "email" and "password"
        // keys as Login.
        result.Data["old_email"] = oldEmail;
        result.Data["old_pass"] = oldPassword;
        result.Data["email"] = newEmail;
        result.Data["password"] = newPassword;
        return result;
    }

    //Account Command - 8
    //Stats - 9
    //Shop - 10

    public static MasterServerCommand BuyItem(string itemId)
    {
        MasterServerCommand result = Empty();
        result.Id = 11;
        result.Data["itemId"] = itemId;
        return result;
    }

    //Bought item - 12

    public static MasterServerCommand SpecialEvent(SpecialEventType type)
    {
        MasterServerCommand result = Empty();
        result.Id = 13;
        // Stored as int, so the payload carries the enum's number.
        result.Data["type"] = (int)type;
        return result;
    }

    public static MasterServerCommand PaymentAuthorization(string productId)
    {
        MasterServerCommand result = Empty();
        result.Id = 14;
        result.Data["productId"] = productId;
        return result;
    }

    public static MasterServerCommand Version()
    {
        MasterServerCommand result = Empty();
        result.Id = 15;
        result.Data["version"] = GameManager.GM.protocolVersion;
        return result;
    }

    public static MasterServerCommand BuyRealMoneySkin(string skinName)
    {
        MasterServerCommand result = Empty();
        result.Id = 16;
        result.Data["skinName"] = skinName;
        return result;
    }

    //command - 17

    public static MasterServerCommand Ping(string msg, float lastPing)
    {
        MasterServerCommand result = Empty();
        result.Id = 18;
        result.Data["msg"] = msg;
        result.Data["lastPing"] = lastPing;
        return result;
    }

    public byte[] ToBytes()
    {
        // Skips the 8-byte header; Serializer writes the payload from here, and the header is
        // filled in once the length is known.
        stream.Position = 8;

        switch (id)
        {
            // Client To Master Server
            case 1: Serializer.RoomRequest(this, writer); break;
            case 4: Serializer.Register(this, writer); break;
            case 5: Serializer.Login(this, writer); break;
            case 6: Serializer.Logout(this, writer); break;
            case 7: Serializer.ChangeInfo(this, writer); break;
            case 11: Serializer.Buy(this, writer); break;
            case 13: Serializer.SpecialEvent(this, writer); break;
            case 14: Serializer.Payment(this, writer); break;
            case 15: Serializer.Version(this, writer); break;
            case 16: Serializer.BuyRealMoneySkin(this, writer); break;
            case 18: Serializer.SendMSPing(this, writer); break;
            // Returns null and encodes nothing; every named factory above sets an id handled here.
            default: Logger.LogError("Master Server Command To Bytes - Unsupported ID: " + id); return null;
        }

        // Example: a 20-byte payload leaves Position at 28, so the header holds the id and 20, and
        // 28 bytes are returned.
        int length = (int)stream.Position;
        stream.Position = 0;
        writer.Write(id);
        writer.Write(length - 8);

        // Copies only this command's bytes, not any older data left further on in the shared
        // stream.
        byte[] data = new byte[length];
        stream.Position = 0;
        stream.Read(data, 0, length);
        return data;
    }

    public void FromBytes(byte[] data)
    {
        // Expects the layout ToBytes produces: an Int32 id, an Int32 length, then the payload.
        BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
        id = reader.ReadInt32();
        reader.ReadInt32();// data ignored because C# is dumb with bytes

        switch (id)
        {
            // Id 0 carries no payload; only id changes.
            case 0:
                {
                    break;
                }
            case 17: Serializer.NewRoomList(this, reader); break;
            case 2:
                {
                    Serializer.RoomResponse(this, reader);
                    break;
                }
            case 3:
                {
                    Serializer.Message(this, reader);
                    break;
                }
            // CTM
            case 8: Serializer.AccountResponse(this, reader); break;
            case 9: Serializer.Stats(this, reader); break;
            case 10: Serializer.Shop(this, reader); break;
            case 12: Serializer.BuyResponse(this, reader); break;
            case 18: Serializer.ReceiveMSPing(this, reader); break;
            // Unknown ids log an error and leave data as it was.
            default: Logger.LogError("Master Server Command From Bytes - Unsupported ID: " + id); break;
        }
    }

    public override string ToString()
    {
        return "MasterServerCommand " + id;
    }

    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    public Hashtable Data
    {
        get { return data; }
        set { data = value; }
    }
}
