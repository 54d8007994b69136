/*
 * Builds the ClientCommand objects the game sends over its server link, one factory method per
 * message type. Each method starts from ClientCommand.Empty, sets the command Id from Net.Command
 * and fills Data with named fields; nothing is sent or stored here, so callers pass the result on,
 * for example to ClientToServer.SendCommand.
 */
using UnityEngine;

public class Commands : MonoBehaviour
{
    #region Commands Methods

    /// <summary>
    /// The handshake carries the protocol version alongside the player's name, secret, room
    /// password, avatar and horn.
    /// </summary>
    public ClientCommand Handshake(string playerName, string secretKey, string roomPassword, string avatar, int protocolVersion, string hornName)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.HANDSHAKE;

        command.Data["name"] = playerName;
        command.Data["secret"] = secretKey;
        command.Data["password"] = roomPassword;
        command.Data["avatar"] = avatar;
        command.Data["version"] = protocolVersion;
        command.Data["horn"] = hornName;

        return command;
    }

    /// <summary>
    /// With no arguments this is a plain respawn: both flags false and newMass 0.
    /// </summary>
    public ClientCommand PlayerRespawn(bool premiumRespawn = false, bool coinsPayment = false, float mass = 0)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.PLAYER_RESPAWN;

        command.Data["premiumRespawn"] = premiumRespawn;
        command.Data["coinsPayment"] = coinsPayment;
        command.Data["newMass"] = mass;

        return command;
    }

    public ClientCommand UpdatePlayerDots(Vector2 cursorWorldPosition)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.UPDATE_PLAYER_DOTS;

        // The vector is stored as is, whereas split and feed store a two-float array.
        command.Data["cursorWorldPosition"] = cursorWorldPosition;

        return command;
    }

    public ClientCommand SplitPlayer(Vector2 direction)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.PLAYER_SPLIT;

        // The direction is copied into [x, y], e.g. (0.6, -0.8) is sent as dir = [0.6, -0.8]; no
        // normalizing is done.
        float[] arr = new float[2];
        arr[0] = direction.x;
        arr[1] = direction.y;

        command.Data["dir"] = arr;

        return command;
    }

    public ClientCommand PlayerFeed(Vector2 direction)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.PLAYER_FEED;

        // Same [x, y] layout under "dir" as SplitPlayer.
        float[] arr = new float[2];
        arr[0] = direction.x;
        arr[1] = direction.y;

        command.Data["dir"] = arr;

        return command;
    }

    public ClientCommand SendChatMessage(string msg)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.SEND_CHAT_MESSAGE;

        command.Data["msg"] = msg;

        return command;
    }

    public ClientCommand SendPing(string msg, float lastCalculatedPing)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.SEND_PING;

        command.Data["msg"] = msg;
        // The last computed ping travels with each new ping message.
        command.Data["lastPing"] = lastCalculatedPing ;

        return command;
    }

    public ClientCommand SendBan(int playerID, string reason, string signature, string magicString, int time)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.SEND_BAN;

        // All five values are copied unchanged; this method does no checking of the signature or
        // time.
        command.Data["playerID"] = playerID;
        command.Data["reason"] = reason;
        command.Data["signature"] = signature;
        command.Data["magicString"] = magicString;
        command.Data["time"] = time;

        return command;
    }

    public ClientCommand ActivatePowerup()
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.ACTIVATE_POWERUP;

        // No payload: the Id alone carries the request.
        return command;
    }

    public ClientCommand AdvertStart()
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.ADVERT_START;

        // Also sent with an empty Data.
        return command;
    }

    public ClientCommand UpdateStat(string statName, float statValue)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.UPDATE_STAT;

        // The stat name and value go under "name" and "value"; AchGet reuses the "name" key.
        command.Data["name"] = statName;
        command.Data["value"] = statValue;

        return command;
    }

    public ClientCommand AchGet(string achievName)
    {
        ClientCommand command = ClientCommand.Empty();
        command.Id = (int)Net.Command.ACH_GET;

        command.Data["name"] = achievName;

        return command;
    }

    /// <summary>
    /// The team commands use key spellings that differ in case from the others.
    /// </summary>
    public ClientCommand CreateTeam(string team)
    {
        ClientCommand command = ClientCommand.Empty();
        command.id = (int)Net.Command.CREATE_TEAM;

        command.data["Name"] = team;

        return command;
    }

    public ClientCommand TeamInvite(int playerId)
    {
        ClientCommand command = ClientCommand.Empty();
        command.id = (int)Net.Command.INVITE_PLAYER;

        // Each team method uses its own key for the id: "id_player" here, "TeamId" for a join
        // request and "Player_id" for leaving.
        command.Data["id_player"] = playerId;

        return command;
    }

    public ClientCommand TeamRequest(int id)
    {
        ClientCommand command = ClientCommand.Empty();
        command.id = (int)Net.Command.REQUEST_JOIN;

        command.Data["TeamId"] = id;

        return command;
    }

    public ClientCommand PlayerLeaveParty(int id)
    {
        ClientCommand command = ClientCommand.Empty();
        command.id = (int)Net.Command.LEAVE_PARTY;

        command.Data["Player_id"] = id;

        return command;
    }
    #endregion
}
