using UnityEngine;

/// <summary>
/// A room as the master server lists it; IP is the game server's "host:port".
/// </summary>
public class Room
{
    public string name;
    public string IP;
    public int players;
    public string localization;
    public bool password;
    public MasterServerCommand.RoomType type;
    public int sizeX;
    public int sizeY;
}
