/*
 * Packs and unpacks network commands, each an integer id plus a Hashtable of fields. ToBytes
 * writes an 8-byte header (the id, then the payload length) followed by a payload from the
 * Serializer method that the id picks. All ToBytes calls go through one static stream and writer
 * that every instance shares. FromBytes reads the header back, and the id picks the Serializer
 * method that fills the command from the remaining bytes. Empty hands out one shared, reset
 * instance, while Create and the constructor make new ones.
 */
using System.IO;
using System.Text;
using System.Collections;

public class ClientCommand
{
    public int id;
    public Hashtable data;

    /// <summary>
    /// Keeps the given Hashtable by reference, so any later change the caller makes to it shows
    /// through data.
    /// </summary>
    public ClientCommand(int commandId, Hashtable commandData)
    {
        id = commandId;
        data = commandData;
    }

    /// <summary>
    /// Starts with 1 MiB of capacity and can grow. Every ToBytes call reuses it and nothing clears
    /// it, so its Length can be larger than the current message.
    /// </summary>
    private static MemoryStream stream = new MemoryStream(1024 * 1024); // Base stream which we want to watch.
    private static BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8); // Formatter to write it.
    /// <summary>
    /// The single instance that Empty resets and returns.
    /// </summary>
    private static ClientCommand emptyCommand = new ClientCommand(-1, new Hashtable());

    /// <summary>
    /// Returns the same shared object on every call, clearing its Hashtable in place. A command
    /// taken earlier from Empty is therefore reset to id -1 with no entries by the next call.
    /// </summary>
    public static ClientCommand Empty()
    {
        emptyCommand.id = -1;
        emptyCommand.data.Clear();
        return emptyCommand;
    }

    public static ClientCommand Create(int commandId, Hashtable commandData)
    {
        return new ClientCommand(commandId, commandData);
    }

    /// <summary>
    /// Builds the message in the shared stream and returns a copy sized to this message alone. For
    /// an id with no outgoing serializer it logs an error and returns null.
    /// </summary>
    public byte[] ToBytes()
    {
        // Skipping the first 8 bytes leaves room for the header, which can only be written once
        // the payload size is known.
        stream.Position = 8; // id + len.

        // The id alone picks the Serializer method, and each method writes its own fields from
        // data starting at the current position.
        switch (id)
        {
            case (int)Net.Command.HANDSHAKE:
                {
                    Serializer.Handshake(this, writer);
                    break;
                }
            case (int)Net.Command.UPDATE_PLAYER_DOTS:
                {
                    Serializer.UpdatePlayerDots(this, writer);
                    break;
                }
            case (int)Net.Command.PLAYER_RESPAWN:
                {
                    Serializer.PlayerRespawn(this, writer);
                    break;
                }
            case (int)Net.Command.PLAYER_SPLIT:
                {
                    Serializer.PlayerSplit(this, writer);
                    break;
                }
            case (int)Net.Command.PLAYER_FEED:
                {
                    Serializer.PlayerFeed(this, writer);
                    break;
                }
            case (int)Net.Command.SEND_CHAT_MESSAGE:
                {
                    Serializer.SendChatMessage(this, writer);
                    break;
                }
            case (int)Net.Command.SEND_PING:
                {
                    Serializer.SendPing(this, writer);
                    break;
                }
            case (int)Net.Command.SEND_BAN:
                {
                    Serializer.SendBan(this, writer);
                    break;
                }
            case (int)Net.Command.ACTIVATE_POWERUP:
                {
                    Serializer.ActivatePowerup(this, writer);
                    break;
                }
            case (int)Net.Command.ADVERT_START:
                {
                    Serializer.AdvertStart(this, writer);
                    break;
                }
            case (int)Net.Command.UPDATE_STAT:
                {
                    Serializer.UpdateStat(this, writer);
                    break;
                }
            case (int)Net.Command.ACH_GET:
                {
                    Serializer.AchGet(this, writer);
                    break;
                }
            case (int)Net.Command.CREATE_TEAM:
                {
                    Serializer.TeamCreateSend(this, writer);
                    break;
                }
            case (int)Net.Command.INVITE_PLAYER:
                {
                    Serializer.TeamInvite(this, writer);
                    break;
                }
            case (int)Net.Command.REQUEST_JOIN:
                {
                    Serializer.TeamRequest(this, writer);
                    break;
                }
            case (int)Net.Command.LEAVE_PARTY:
                {
                    Serializer.PlayerLeaveParty(this, writer);
                    break;
                }
            default:
                {
                    Logger.LogError("Client Command To Bytes - Unsupported ID: " + id);
                    return null;
                }
        }

        // The position after the payload is the whole message size. For example, a 12-byte payload
        // leaves the position at 20, so len is 20.
        int len = (int)stream.Position;
        // Rewinding to 0 lets the id overwrite the first 4 reserved bytes and the payload length
        // the next 4 (20 - 8 = 12 in the example). BinaryWriter writes each int as 4 little-endian
        // bytes.
        stream.Position = 0;
        writer.Write(id);
        writer.Write(len - 8); // Cmd.id + Cmd.len = 8 Bytes (4 + 4).

        // Only len bytes are copied because the reused stream may still hold a longer earlier
        // message past this point.
        byte[] bytes = new byte[len];
        stream.Position = 0;
        stream.Read(bytes, 0, len);
        return bytes;
    }

    /// <summary>
    /// Overwrites id from the header and leaves filling data to the chosen Serializer method. data
    /// is not cleared first, so earlier entries stay unless the serializer replaces them.
    /// </summary>
    public void FromBytes(byte[] data)
    {
        BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);

        id = reader.ReadInt32();
        // Reading the length moves the reader past the 8-byte header, so each serializer starts at
        // the payload.
        int len = reader.ReadInt32();

        switch (id)
        {
            case (int)Net.Command.PLAYER_JOINED:
                {
                    Serializer.PlayerJoined(this, reader);
                    break;
                }
            case (int)Net.Command.PLAYER_LEAVED:
                {
                    Serializer.PlayerLeaved(this, reader);
                    break;
                }
            case (int)Net.Command.UPDATE_FOOD:
                {
                    Serializer.UpdateFoods(this, reader);
                    break;
                }
            case (int)Net.Command.RECEIVE_CHAT_MESSAGE:
                {
                    Serializer.ReceiveChatMessage(this, reader);
                    break;
                }
            case (int)Net.Command.RECEIVE_PING:
                {
                    Serializer.ReceivePing(this, reader);
                    break;
                }
            case (int)Net.Command.POWERUP:
                {
                    Serializer.Powerup(this, reader);
                    break;
                }
            case (int)Net.Command.ACTIVATE_EFFECT:
                {
                    Serializer.Effect(this, reader);
                    break;
                }
            case (int)Net.Command.ACTIVATE_DOT_EFFECT:
                {
                    Serializer.DotEffect(this, reader);
                    break;
                }
            case (int)Net.Command.DOT_EATEN:
                {
                    Serializer.DotEaten(this, reader);
                    break;
                }
            case (int)Net.Command.GET_STAT:
                {
                    Serializer.GetStat(this, reader);
                    break;
                }
            // These three ids carry no payload, so only id is set.
            case (int)Net.Command.HANDSHAKE_OK:
                {
                    break;
                }
            case (int)Net.Command.CLIENT_QUIT:
                {
                    break;
                }
            case (int)Net.Command.RESPAWN:
                {
                    break;
                }
            case (int)Net.Command.SYNC_DOTS_NEW:
                {
                    Serializer.NewSynchronizeDots(this, reader);
                    break;
                }
            case (int)Net.Command.ADD_FOOD_NEW:
                {
                    Serializer.NewFoodEaten(this, reader);
                    break;
                }
            case (int)Net.Command.PLAYER_LIST_NEW:
                {
                    Serializer.NewPlayerList(this, reader);
                    break;
                }
            case (int)Net.Command.GOAL:
                {
                    Serializer.Goal(this, reader);
                    break;
                }
            case (int)Net.Command.PAINT_ZONES:
                {
                    Serializer.PaintZones(this, reader);
                    break;
                }
            case (int)Net.Command.TEAM_LIST:
                {
                    Serializer.TeamList(this, reader);
                    break;
                }
            case (int)Net.Command.TEAM_CREATE:
                {
                    Serializer.TeamCreateReceived(this, reader);
                    break;
                }
            case (int)Net.Command.TEAM_INVITE:
                {
                    Serializer.TeamInvited(this, reader);
                    break;
                }
            case (int)Net.Command.JOIN_REQUESTED:
                {
                    Serializer.TeamRequested(this, reader);
                    break;
                }
            case (int)Net.Command.JOIN_ACCEPTED:
                {
                    Serializer.TeamAccepted(this, reader);
                    break;
                }
            case (int)Net.Command.PLAYER_KICK:
                {
                    Serializer.PlayerKick(this, reader);
                    break;
                }
            case (int)Net.Command.SNAKES:
                {
                    Serializer.Snakes(this, reader);
                    break;
                }
            // For an unknown id, the command keeps that id with data unchanged. The error is
            // logged, but nothing is thrown or returned to the caller.
            default:
                {
                    Logger.LogError("Client Command From Bytes - Unsupported ID: " + id);
                    break;
                }
        }
    }

    /// <summary>
    /// Yields, for example, "Command 7" for id 7.
    /// </summary>
    public override string ToString()
    {
        return "Command " + id;
    }

    /// <summary>
    /// Id and Data read and write the same public fields, id and data.
    /// </summary>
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
