/*
 * Converts network commands to and from bytes. Each Send method writes one command's Data values
 * to a BinaryWriter, and each Receive method reads a fixed run of fields from a BinaryReader and
 * stores them in the command's Data under string keys. Master server commands and server commands
 * share one format: strings as chars followed by a zero byte, ints and floats as 4-byte values,
 * booleans packed into a flags byte, and lists as a 4-byte count followed by the elements. Fields
 * carry no tags or lengths, so a reader must consume exactly the types and order the peer wrote;
 * one mismatch shifts every later field. ReadNTString, ReadCount, WriteFlags and ReadRoom are the
 * shared helpers behind this format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Serializer
{
    #region Master Server Commands

    #region Send

    /// <summary>
    /// Name and password are written as zero-terminated strings, then the type as a 4-byte int.
    /// Each Data value must hold exactly the cast type, or the cast throws.
    /// </summary>
    public static void RoomRequest(MasterServerCommand command, BinaryWriter writer)
    {
        // Write(char[]) adds no length prefix, so the zero byte after it is the only marker of
        // where the string ends. A string holding a zero character would therefore end early when
        // read.
        writer.Write(((string)command.Data["name"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["password"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write((int)command.Data["type"]);
    }

    /// <summary>
    /// Layout: cid, email, password, then an achievement count with name and time per entry, then a
    /// statistic count with name and value per entry, and finally oldEmail and platform.
    /// </summary>
    public static void Register(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["cid"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["email"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["password"]).ToCharArray());
        writer.Write((byte)0);

        Achievement[] achievList = (Achievement[])command.Data["achievs"];
        // The counts are written ahead of the entries so the receiver knows how many to read. An
        // empty array writes just a 0.
        writer.Write(achievList.Length);
        for (int i = 0; i < achievList.Length; i++)
        {
            writer.Write(achievList[i].name.ToCharArray());
            writer.Write((byte)0);
            writer.Write(achievList[i].time);
        }

        Statistic[] statList = (Statistic[])command.Data["stats"];
        writer.Write(statList.Length);
        for (int j = 0; j < statList.Length; j++)
        {
            writer.Write(statList[j].name.ToCharArray());
            writer.Write((byte)0);
            writer.Write(statList[j].value);
        }
        writer.Write(((string)command.Data["oldEmail"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["platform"]).ToCharArray());
        writer.Write((byte)0);
    }

    /// <summary>
    /// Same first three strings as Register, followed by platform.
    /// </summary>
    public static void Login(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["cid"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["email"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["password"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["platform"]).ToCharArray());
        writer.Write((byte)0);
    }

    public static void Logout(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["cid"]).ToCharArray());
        writer.Write((byte)0);
    }

    /// <summary>
    /// The old credentials are written before the new ones.
    /// </summary>
    public static void ChangeInfo(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["old_email"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["old_pass"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["email"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["password"]).ToCharArray());
        writer.Write((byte)0);
    }

    public static void Buy(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["itemId"]).ToCharArray());
        writer.Write((byte)0);
    }

    /// <summary>
    /// The whole body is a single 4-byte int.
    /// </summary>
    public static void SpecialEvent(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write((int)command.Data["type"]);
    }

    public static void Payment(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["productId"]).ToCharArray());
        writer.Write((byte)0);
    }

    public static void Version(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write((int)command.Data["version"]);
    }

    public static void BuyRealMoneySkin(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["skinName"]).ToCharArray());
        writer.Write((byte)0);
    }

    #endregion

    #region Receive

    /// <summary>
    /// Reads a count and then that many rooms in ReadRoom's layout. A count of 0 stores an empty
    /// array.
    /// </summary>
    public static void NewRoomList(MasterServerCommand command, BinaryReader reader)
    {
        int count = ReadCount(reader);
        Room[] rooms = new Room[count];
        for (int i = 0; i < count; i++)
        {
            rooms[i] = ReadRoom(reader);
        }
        command.Data["rooms"] = rooms;
    }

    public static void RoomResponse(MasterServerCommand command, BinaryReader reader)
    {
        Room room = ReadRoom(reader);
        command.Data["room"] = room;
    }

    /// <summary>
    /// The reason string comes before the int type.
    /// </summary>
    public static void Message(MasterServerCommand command, BinaryReader reader)
    {
        command.Data["reason"] = ReadNTString(reader);
        command.Data["type"] = reader.ReadInt32();
    }

    /// <summary>
    /// Only bit 0 of the flags byte is used. For example, 0x03 and 0x01 both give success true, and
    /// 0x02 gives false.
    /// </summary>
    public static void AccountResponse(MasterServerCommand command, BinaryReader reader)
    {
        byte flags = reader.ReadByte();
        bool isValid = (flags & (1 << 0)) != 0;
        command.Data["success"] = isValid;

        command.Data["result"] = ReadNTString(reader);
    }

    /// <summary>
    /// Reads three counted lists in a fixed order: achievements, statistics, then stash items. A
    /// device flags byte follows them.
    /// </summary>
    public static void Stats(MasterServerCommand command, BinaryReader reader)
    {
        int achievCount = ReadCount(reader);
        Achievement[] achievements = new Achievement[achievCount];

        for (int i = 0; i < achievCount; i++)
        {
            achievements[i] = new Achievement();
            achievements[i].name = ReadNTString(reader);
            achievements[i].time = reader.ReadSingle();
        }

        int statCount = ReadCount(reader);
        Statistic[] statistics = new Statistic[statCount];

        for (int i = 0; i < statCount; i++)
        {
            statistics[i] = new Statistic();
            statistics[i].name = ReadNTString(reader);
            statistics[i].value = reader.ReadSingle();
        }

        int storageCount = ReadCount(reader);
        StashItem[] storage = new StashItem[storageCount];

        for (int i = 0; i < storageCount; i++)
        {
            storage[i] = new StashItem();
            storage[i].id = ReadNTString(reader);
            storage[i].timeToEnd = reader.ReadSingle();
            storage[i].category = ReadNTString(reader);
        }

        // These keys are stored only after all three lists are read. A failure earlier in the
        // method leaves none of them in Data.
        command.Data["achievements"] = achievements;
        command.Data["statistics"] = statistics;
        command.Data["items"] = storage;

        //Devices                  
        byte flags = reader.ReadByte();
        bool isWebGL = (flags & (1 << 0)) != 0;
        command.Data["log_webgl"] = isWebGL;

        bool isMobile = (flags & (1 << 1)) != 0;
        command.Data["log_mobile"] = isMobile;
    }

    /// <summary>
    /// The coin balance comes before the item count.
    /// </summary>
    public static void Shop(MasterServerCommand command, BinaryReader reader)
    {
        command.Data["coins"] = reader.ReadInt32();

        int shopCount = ReadCount(reader);
        Item[] items = new Item[shopCount];

        for (int i = 0; i < shopCount; i++)
        {
            items[i] = new Item();

            items[i].id = ReadNTString(reader);
            items[i].price = reader.ReadInt32();
            items[i].category = ReadNTString(reader);
            items[i].type = ReadNTString(reader);
        }

        command.Data["items"] = items;
    }

    /// <summary>
    /// Layout: flags byte with success in bit 0, result string, coin balance, then the item id.
    /// </summary>
    public static void BuyResponse(MasterServerCommand command, BinaryReader reader)
    {
        byte flags = reader.ReadByte();
        bool success = (flags & (1 << 0)) != 0;
        command.Data["success"] = success;

        command.Data["result"] = ReadNTString(reader);
        command.Data["coins"] = reader.ReadInt32();
        command.Data["itemId"] = ReadNTString(reader);
    }

    /// <summary>
    /// Data["lastPing"] must be a boxed float. Unboxing a boxed double with this cast throws.
    /// </summary>
    public static void SendMSPing(MasterServerCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["msg"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write((float)command.Data["lastPing"]);
    }

    /// <summary>
    /// Mirrors SendMSPing's layout.
    /// </summary>
    public static void ReceiveMSPing(MasterServerCommand command, BinaryReader reader)
    {
        command.Data["msg"] = ReadNTString(reader);
        command.Data["lastPing"] = reader.ReadSingle();
    }

    #endregion

    #endregion

    #region Server Commands

    #region Send
    /// <summary>
    /// The version int sits between the avatar and horn strings, so the horn starts right after its
    /// 4 bytes.
    /// </summary>
    public static void Handshake(ClientCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["name"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["secret"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["password"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["avatar"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write((int)command.Data["version"]);
        writer.Write(((string)command.Data["horn"]).ToCharArray());
        writer.Write((byte)0);
    }

    /// <summary>
    /// The list order sets the bit: premiumRespawn is bit 0 and coinsPayment is bit 1. For example,
    /// false and true give the byte 2. The float mass follows.
    /// </summary>
    public static void PlayerRespawn(ClientCommand command, BinaryWriter writer)
    {
        List<bool> flags = new List<bool>();
        flags.Add((bool)command.Data["premiumRespawn"]);
        flags.Add((bool)command.Data["coinsPayment"]);
        writer.Write(WriteFlags(flags));
        writer.Write((float)command.Data["newMass"]);
    }

    /// <summary>
    /// Only the first two entries of dir are written, so dir needs at least two.
    /// </summary>
    public static void PlayerSplit(ClientCommand command, BinaryWriter writer)
    {
        float[] dir = (float[])command.Data["dir"];
        writer.Write(dir[0]);
        writer.Write(dir[1]);
    }

    /// <summary>
    /// Same two-float layout as PlayerSplit.
    /// </summary>
    public static void PlayerFeed(ClientCommand command, BinaryWriter writer)
    {
        float[] dir = (float[])command.Data["dir"];
        writer.Write(dir[0]);
        writer.Write(dir[1]);
    }

    /// <summary>
    /// The cursor position goes out as x then y.
    /// </summary>
    public static void UpdatePlayerDots(ClientCommand command, BinaryWriter writer)
    {
        Vector2 pos = (Vector2)command.Data["cursorWorldPosition"];
        writer.Write(pos.x);
        writer.Write(pos.y);
    }

    /// <summary>
    /// Writes nothing; this command has no body.
    /// </summary>
    public static void ActivatePowerup(ClientCommand command, BinaryWriter writer)
    {
    }

    /// <summary>
    /// Writes nothing; this command has no body.
    /// </summary>
    public static void AdvertStart(ClientCommand command, BinaryWriter writer)
    {
    }

    public static void SendChatMessage(ClientCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["msg"]).ToCharArray());
        writer.Write((byte)0);
    }

    public static void SendPing(ClientCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["msg"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write((float)command.Data["lastPing"]);
    }

    /// <summary>
    /// Layout: target id, reason, signature, magic string, then hours as an int. These match the
    /// keys ObjectAdminView's form fills through GameManager.GM.commands.SendBan.
    /// </summary>
    public static void SendBan(ClientCommand command, BinaryWriter writer)
    {
        writer.Write((int)command.Data["playerID"]);
        writer.Write(((string)command.Data["reason"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["signature"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write(((string)command.Data["magicString"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write((int)command.Data["time"]);
    }

    /// <summary>
    /// The float value is read back in the same order by GetStat.
    /// </summary>
    public static void UpdateStat(ClientCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["name"]).ToCharArray());
        writer.Write((byte)0);
        writer.Write((float)command.Data["value"]);
    }

    public static void AchGet(ClientCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["name"]).ToCharArray());
        writer.Write((byte)0);
    }

    /// <summary>
    /// The key spellings differ between methods ("id_player", "TeamId", "Player_id") and must match
    /// the keys the command builders use exactly.
    /// </summary>
    public static void TeamInvite(ClientCommand command, BinaryWriter writer)
    {
        writer.Write((int)command.Data["id_player"]);
    }

    public static void TeamCreateSend(ClientCommand command, BinaryWriter writer)
    {
        writer.Write(((string)command.Data["Name"]).ToCharArray());
        writer.Write((byte)0);
    }

    public static void TeamRequest(ClientCommand command, BinaryWriter writer)
    {
        writer.Write((int)command.Data["TeamId"]);
    }

    public static void PlayerLeaveParty(ClientCommand command, BinaryWriter writer)
    {
        writer.Write((int)command.Data["Player_id"]);
    }

    #endregion

    #region Receive

    /// <summary>
    /// A packet id comes before the dot count. Each dot then takes 32 bytes: two ids, position x
    /// and y, direction x and y, mass, and type.
    /// </summary>
    public static void NewSynchronizeDots(ClientCommand command, BinaryReader reader)
    {
        int packetId = reader.ReadInt32();
        int dotsCount = ReadCount(reader);
        NewDotData[] dots = new NewDotData[dotsCount];

        for (int i = 0; i < dotsCount; i++)
        {
            dots[i] = new NewDotData();
            dots[i].id = reader.ReadInt32();
            dots[i].playerID = reader.ReadInt32();
            dots[i].pos = new float[2];
            dots[i].pos[0] = reader.ReadSingle();
            dots[i].pos[1] = reader.ReadSingle();
            dots[i].dir = new float[2];
            dots[i].dir[0] = reader.ReadSingle();
            dots[i].dir[1] = reader.ReadSingle();
            dots[i].mass = reader.ReadSingle();
            // The int is cast without checking that it is a defined DotType value.
            int dotType = reader.ReadInt32();
            dots[i].type = (NewDotData.DotType)dotType;
        }

        command.Data["uid"] = packetId;
        command.Data["dots"] = dots;
    }

    /// <summary>
    /// Each eaten entry is a pair of food id and dot id. They are stored in two arrays that share
    /// the same index.
    /// </summary>
    public static void NewFoodEaten(ClientCommand command, BinaryReader reader)
    {
        int count = ReadCount(reader);
        int[] ids = new int[count];
        int[] dotsIds = new int[count];

        for (int i = 0; i < count; i++)
        {
            ids[i] = reader.ReadInt32();
            dotsIds[i] = reader.ReadInt32();
        }

        int countNewFoods = ReadCount(reader);
        int[] foods = new int[countNewFoods];

        for (int i = 0; i < countNewFoods; i++)
        {
            foods[i] = reader.ReadInt32();
        }

        command.Data["oldFoods"] = ids;
        command.Data["newFoods"] = foods;
        command.Data["dotsIds"] = dotsIds;
    }

    /// <summary>
    /// Players are read in two passes. First come all fixed fields for every player, then one horn
    /// string per player in the same order. With a count of 2 the stream holds record0, record1,
    /// horn0, horn1.
    /// </summary>
    public static void NewPlayerList(ClientCommand command, BinaryReader reader)
    {
        int count = ReadCount(reader);
        NewClientPlayer[] list = new NewClientPlayer[count];

        for (int i = 0; i < count; i++)
        {
            list[i] = new NewClientPlayer();
            list[i].id = reader.ReadInt32();
            list[i].name = ReadNTString(reader);
            list[i].color = reader.ReadInt32();
            list[i].team = reader.ReadInt32();
            list[i].avatar = ReadNTString(reader);
            list[i].level = reader.ReadInt32();
        }

        for (int i = 0; i < count; i++)
        {
            NewClientPlayer player = list[i];
            player.horn = ReadNTString(reader);
        }

        command.Data["players"] = list;
    }

    public static void Goal(ClientCommand command, BinaryReader reader)
    {
        command.Data["playerId"] = reader.ReadInt32();
        command.Data["team"] = reader.ReadInt32();
    }

    /// <summary>
    /// Each zone is four int coordinates, two corners as x1, y1 then x2, y2.
    /// </summary>
    public static void PaintZones(ClientCommand command, BinaryReader reader)
    {
        int count = ReadCount(reader);
        PaintZone[] paintZones = new PaintZone[count];

        for (int i = 0; i < count; i++)
        {
            paintZones[i] = new PaintZone();

            paintZones[i].x1 = reader.ReadInt32();
            paintZones[i].y1 = reader.ReadInt32();
            paintZones[i].x2 = reader.ReadInt32();
            paintZones[i].y2 = reader.ReadInt32();
        }

        command.Data["paintZones"] = paintZones;
    }

    /// <summary>
    /// The member count is read as a plain int, not through ReadCount, so a zero or negative size
    /// reads no ids.
    /// </summary>
    public static void TeamCreateReceived(ClientCommand command, BinaryReader reader)
    {
        TeamPlayer createdTeam = new TeamPlayer();

        createdTeam.id = reader.ReadInt32();
        createdTeam.name = ReadNTString(reader);
        createdTeam.color = reader.ReadInt32();
        createdTeam.size = reader.ReadInt32();
        // Each id read overwrites playerLeaderId, so only the last of the size ids is kept.
        for (int j = 0; j < createdTeam.size; j++)
        {
            createdTeam.playerLeaderId = reader.ReadInt32();
        }

        command.Data["team"] = createdTeam;
    }

    public static void TeamList(ClientCommand command, BinaryReader reader)
    {
        int teamListcount = ReadCount(reader);
        TeamPlayer[] teams = new TeamPlayer[teamListcount];

        for (int i = 0; i < teamListcount; i++)
        {
            TeamPlayer team = teams[i] = new TeamPlayer();
            team.id = reader.ReadInt32();
            team.name = ReadNTString(reader);
            team.color = reader.ReadInt32();
            team.size = reader.ReadInt32();

            // Each member id is wrapped with the fixed name "random".
            for (int j = 0; j < team.size; j++)
            {
                TeamPlayer.PlayerByTeam player = new TeamPlayer.PlayerByTeam(reader.ReadInt32(), "random");

                team.PlayerList.Add(player);
            }
        }

        command.Data["Teams"] = teams;
    }

    /// <summary>
    /// The key here is "Player_Id" with a capital I, while TeamRequested, TeamAccepted and
    /// PlayerKick use "Player_id".
    /// </summary>
    public static void TeamInvited(ClientCommand command, BinaryReader reader)
    {
        command.Data["Player_Id"] = reader.ReadInt32();
        command.Data["Team_id"] = reader.ReadInt32();
    }

    public static void TeamRequested(ClientCommand command, BinaryReader reader)
    {
        command.Data["Player_id"] = reader.ReadInt32();
        command.Data["Team_id"] = reader.ReadInt32();
    }

    public static void TeamAccepted(ClientCommand command, BinaryReader reader)
    {
        command.Data["Player_id"] = reader.ReadInt32();
        command.Data["Team_id"] = reader.ReadInt32();
    }

    public static void PlayerKick(ClientCommand command, BinaryReader reader)
    {
        command.Data["Player_id"] = reader.ReadInt32();
    }

    public static void Snakes(ClientCommand command, BinaryReader reader)
    {
        // Each snake starts with four common fields: type, head dot id, mass and velocity. Any
        // extra payload depends on the type.
        int snakesCount = ReadCount(reader);
        SnakeData[] snakes = new SnakeData[snakesCount];

        for (int i = 0; i < snakesCount; i++)
        {
            SnakeData snake = snakes[i] = new SnakeData();
            // The int is cast without a range check. An undefined value falls through the switch,
            // leaving nodes and firstNode unset.
            snake.type = (SnakeData.SnakeCommandType)reader.ReadInt32();
            snake.headDotId = reader.ReadInt32();
            snake.mass = reader.ReadSingle();
            snake.velocity = reader.ReadSingle();

            // The payload after the common fields depends on the command type: a refresh carries a
            // node list, a removal nothing, an insert a single node; any other value reads nothing
            // more.
            switch (snake.type)
            {
                case SnakeData.SnakeCommandType.REFRESH:
                    int nodeCount = ReadCount(reader);
                    snake.nodes = new SnakeNode[nodeCount];
                    for (int j = 0; j < nodeCount; j++)
                    {
                        // Each node is six floats (24 bytes): a point, then its left and right
                        // control points.
                        SnakeNode node = snake.nodes[j] = new SnakeNode();
                        node.x = reader.ReadSingle();
                        node.y = reader.ReadSingle();
                        node.leftControlX = reader.ReadSingle();
                        node.leftControlY = reader.ReadSingle();
                        node.rightControlX = reader.ReadSingle();
                        node.rightControlY = reader.ReadSingle();
                    }
                    break;
                case SnakeData.SnakeCommandType.REMOVE_LAST_NODE:
                    break;
                case SnakeData.SnakeCommandType.INSERT_FIRST_NODE:
                    snake.firstNode = new SnakeNode();
                    snake.firstNode.x = reader.ReadSingle();
                    snake.firstNode.y = reader.ReadSingle();
                    snake.firstNode.leftControlX = reader.ReadSingle();
                    snake.firstNode.leftControlY = reader.ReadSingle();
                    snake.firstNode.rightControlX = reader.ReadSingle();
                    snake.firstNode.rightControlY = reader.ReadSingle();
                    break;
            }
        }

        command.Data["snakes"] = snakes;
    }

    /// <summary>
    /// The order differs from NewPlayerList, where id comes before name. Here name leads, and
    /// secret sits between id and color.
    /// </summary>
    public static void PlayerJoined(ClientCommand command, BinaryReader reader)
    {
        command.Data["name"] = ReadNTString(reader);
        command.Data["playerID"] = reader.ReadInt32();
        command.Data["secret"] = ReadNTString(reader);
        command.Data["color"] = reader.ReadInt32();
        command.Data["team"] = reader.ReadInt32();
        command.Data["avatar"] = ReadNTString(reader);
        command.Data["level"] = reader.ReadInt32();
        command.Data["horn"] = ReadNTString(reader);
    }

    /// <summary>
    /// The player id comes before the reason string.
    /// </summary>
    public static void PlayerLeaved(ClientCommand command, BinaryReader reader)
    {
        command.Data["playerID"] = reader.ReadInt32();
        command.Data["reason"] = ReadNTString(reader);
    }

    /// <summary>
    /// The food data is kept as a raw block of count bytes. ReadBytes returns fewer bytes if the
    /// stream ends first, but on a seekable stream ReadCount has already rejected counts larger
    /// than what remains.
    /// </summary>
    public static void UpdateFoods(ClientCommand command, BinaryReader reader)
    {
        int count = ReadCount(reader);
        command.Data["foods"] = reader.ReadBytes(count);
    }

    public static void Powerup(ClientCommand command, BinaryReader reader)
    {
        command.Data["type"] = reader.ReadInt32();
    }

    /// <summary>
    /// Same layout as DotEffect. Here the first int is a player id rather than a dot id.
    /// </summary>
    public static void Effect(ClientCommand command, BinaryReader reader)
    {
        command.Data["playerID"] = reader.ReadInt32();
        command.Data["powerupID"] = reader.ReadInt32();
        command.Data["powerupTime"] = reader.ReadSingle();
    }

    public static void DotEffect(ClientCommand command, BinaryReader reader)
    {
        command.Data["dotID"] = reader.ReadInt32();
        command.Data["powerupID"] = reader.ReadInt32();
        command.Data["powerupTime"] = reader.ReadSingle();
    }

    public static void DotEaten(ClientCommand command, BinaryReader reader)
    {
        command.Data["mass"] = reader.ReadSingle();
    }

    /// <summary>
    /// Mirrors UpdateStat: name, then float value.
    /// </summary>
    public static void GetStat(ClientCommand command, BinaryReader reader)
    {
        command.Data["name"] = ReadNTString(reader);
        command.Data["value"] = reader.ReadSingle();
    }

    public static void ReceiveChatMessage(ClientCommand command, BinaryReader reader)
    {
        command.Data["msg"] = ReadNTString(reader);
    }

    public static void ReceivePing(ClientCommand command, BinaryReader reader)
    {
        command.Data["msg"] = ReadNTString(reader);
        command.Data["lastPing"] = reader.ReadSingle();
    }
    #endregion

    #endregion

    /// <summary>
    /// Collects bytes up to the first zero byte, consuming that zero but not keeping it, then
    /// decodes them as UTF-8. For example, 42 6F 62 00 gives "Bob", and a lone 00 gives an empty
    /// string. A stream that ends before the zero throws from ReadByte.
    /// </summary>
    private static string ReadNTString(BinaryReader reader)
    {
        List<byte> reads = new List<byte>();
        byte value;
        while ((value = reader.ReadByte()) != 0x00)
        {
            reads.Add(value);
        }
        return System.Text.Encoding.UTF8.GetString(reads.ToArray());
    }    

    /// <summary>
    /// Every counted element takes at least one byte, so on a seekable stream a count above the
    /// remaining bytes cannot be valid. For example, at Position 10 of Length 18, a count of 8
    /// passes and 9 throws. Non-seekable streams only get the negative check.
    /// </summary>
    private static int ReadCount(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        Stream stream = reader.BaseStream;
        if (count < 0 || (stream.CanSeek && count > stream.Length - stream.Position))
            throw new InvalidDataException("Invalid element count: " + count);
        return count;
    }

    /// <summary>
    /// Entry i sets bit i. For example, true, false, true gives 0b101 = 5. Shifting 1 by 8 or more
    /// overflows the byte cast to 0, so only the first eight entries can show up.
    /// </summary>
    private static byte WriteFlags(List<bool> flags)
    {
        byte result = 0;
        int currentBit = 0;

        for (int i = 0; i < flags.Count; i++)
        {
            if (flags[i])
                result |= (byte)(1 << (currentBit));

            currentBit += 1;
        }

        return result;
    }

    /// <summary>
    /// Layout: name, IP, player count, localization string, flags byte with the password flag in
    /// bit 0, type int, then sizeX and sizeY.
    /// </summary>
    private static Room ReadRoom(BinaryReader reader)
    {
        Room room = new Room();
        room.name = ReadNTString(reader);
        room.IP = ReadNTString(reader);
        room.players = reader.ReadInt32();
        room.localization = ReadNTString(reader);
        byte flags = reader.ReadByte();
        room.password = (flags & (1 << 0)) != 0;
        int modeInt = reader.ReadInt32();
        // The int is cast to RoomType without checking that the value is defined.
        room.type = (MasterServerCommand.RoomType)modeInt;
        room.sizeX = reader.ReadInt32();
        room.sizeY = reader.ReadInt32();

        return room;
    }
}
