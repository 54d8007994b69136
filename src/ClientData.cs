/// <summary>
/// Holds plain per-dot and per-player values with fixed starting states. The cursor and both dot
/// vectors are two-element float arrays that start at zero. DotData marks a dot's kind with
/// separate boolean flags, which all start false, and it starts with id and playerID at -1.
/// ClientPlayer also starts its id and team at -1, its color at 0 and its strings empty, never
/// null.
/// </summary>
public class DotClientData
{
    public float[] cursorWorldPosition; // World coordinates of the cursor / touch ray.


    ////////////////
    // Public API //
    ////////////////

    public DotClientData()
    {
        cursorWorldPosition = new float[2] { 0, 0 };
    }
}

public class DotData
{
    public int id;
    public int playerID;
    public bool exists;
    public bool virus;
    public bool food;
    public bool powerup;
    public bool bomb;
    public bool poison;
    public float[] pos;
    public float[] dir;
    public float mass;


    ////////////////
    // Public API //
    ////////////////

    public DotData()
    {
        id = -1;
        playerID = -1;
        exists = false;
        virus = false;
        food = false;
        powerup = false;
        bomb = false;
        poison = false;
        pos = new float[2] { 0, 0 };
        dir = new float[2] { 0, 0 };
        mass = 0;
    }

    /// <summary>
    /// Prints every field on one line, with each array shown as [first,second] from indices 0 and
    /// 1.
    /// </summary>
    public override string ToString()
    {
        string data = "Id: " + id + " playerId: " + playerID + " exists: " + exists +
            " pos: [" + pos[0] + "," + pos[1] + "]" +
            " dir: [" + dir[0] + "," + dir[1] + "]" +
            " mass: " + mass + " virus: " + virus + " food: " + food + " powerup: " + powerup + " bomb: " + bomb + " poison: " + poison;
        return data;
    }
}

public class ClientPlayer
{
    public int playerID;
    public string name;
    public int color;
    public int team;
    public string avatar;

    public ClientPlayer()
    {
        playerID = -1;
        name = string.Empty;
        color = 0;
        team = -1;
        avatar = string.Empty;
    }
}
