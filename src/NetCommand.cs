/// <summary>
/// Game server command ids. Sent and received commands share some numbers (11, 12, 21, 28, 29, 30
/// and 32), so the same value has a name for each direction.
/// </summary>
public class Net
{
    public enum Command : int
    {
        // Client to server
        HANDSHAKE = 0,
        UPDATE_PLAYER_DOTS = 4,
        PLAYER_SPLIT = 5,
        PLAYER_RESPAWN = 8,
        PLAYER_FEED = 10,
        SEND_CHAT_MESSAGE = 11,
        SEND_PING = 12,
        SEND_BAN = 13,
        ACTIVATE_POWERUP = 16,
        ADVERT_START = 19,
        UPDATE_STAT = 21,
        ACH_GET = 22,
        CREATE_TEAM = 28,
        INVITE_PLAYER = 29,
        REQUEST_JOIN = 30,
        LEAVE_PARTY = 32,

        // Server to client
        PLAYER_JOINED = 1,
        PLAYER_LEAVED = 2,
        HANDSHAKE_OK = 3,
        UPDATE_FOOD = 6,
        CLIENT_QUIT = 7,
        RESPAWN = 9,
        RECEIVE_CHAT_MESSAGE = 11,
        RECEIVE_PING = 12,
        DOT_EATEN = 14,
        POWERUP = 15,
        ACTIVATE_EFFECT = 17,
        ACTIVATE_DOT_EFFECT = 18,
        GET_STAT = 21,
        SYNC_DOTS_NEW = 23,
        ADD_FOOD_NEW = 24,
        PLAYER_LIST_NEW = 25,
        GOAL = 26,
        TEAM_LIST = 27,
        TEAM_CREATE = 28,
        TEAM_INVITE = 29,
        JOIN_REQUESTED = 30,
        JOIN_ACCEPTED = 31,
        PLAYER_KICK = 32,
        PAINT_ZONES = 33,
        SNAKES = 34
    }
}
