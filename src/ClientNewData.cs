/// <summary>
/// Holds data records for dots, players, paint zones and snake shapes. NewDotData names a dot's
/// kind with a single DotType value instead of DotData's separate flags. Each constructor sets ids
/// to -1, positions and directions to zeroed two-element arrays, and the dot type to NONE.
/// SnakeData groups a command type, a head dot id, mass, velocity and either a node array or a
/// single first node, all of which start undefined, -1, zero or null. Each ToString turns its
/// record into one readable line.
/// </summary>
public class NewDotData
{
    public int id;
    public int playerID;
    public float[] pos;
    public float[] dir;
    public float mass;
    public DotType type;

    /// <summary>
    /// NONE (-1) is the value the constructor assigns before any real kind is set.
    /// </summary>
    public enum DotType
    {
        NONE = -1,
        PLAYER = 0,
        VIRUS = 1,
        FOOD = 2,
        POWERUP = 3,
        BOMB = 4,
        POISON = 5,
        BALL = 6,
        COLUMN = 7
    }

    ////////////////
    // Public API //
    ////////////////

    public NewDotData()
    {
        id = -1;
        playerID = -1;
        pos = new float[2] { 0, 0 };
        dir = new float[2] { 0, 0 };
        mass = 0;
        type = DotType.NONE;
    }

    public override string ToString()
    {
        string data = "Id: " + id + " playerId: " + playerID +
            " pos: [" + pos[0] + "," + pos[1] + "]" +
            " dir: [" + dir[0] + "," + dir[1] + "]" +
            " mass: " + mass + " type: " + type;
        return data;
    }
}

public class NewClientPlayer
{
    public int id;
    public string name;
    public int color;
    public int team;
    public string avatar;
    public int level;
    public string horn;

    /// <summary>
    /// Only name and avatar start as empty strings. horn is not assigned, so it stays null, and
    /// level starts at -1.
    /// </summary>
    public NewClientPlayer()
    {
        id = -1;
        name = string.Empty;
        color = 0;
        team = -1;
		avatar = string.Empty;
		level = -1;
    }
}



public class PaintZone
{
    public int x1; // Min X.
    public int y1; // Min Y.
    public int x2; // Max X.
    public int y2; // Max Y.

    /// <summary>
    /// Starts as the degenerate rectangle [0, 0] - [0, 0].
    /// </summary>
    public PaintZone()
    {
        x1 = y1 = x2 = y2 = 0;
    }

    public override string ToString()
    {
        return string.Format("Paint Zone: [{0}, {1}] - [{2}, {3}]", x1, y1, x2, y2);
    }
}

/// <summary>
/// One point on a snake's curve with its two Bezier handles. The constructor sets only x and y, and
/// the four control fields default to 0.
/// </summary>
public class SnakeNode
{
    public float x;
    public float y;

    // Bezier control points.
    public float leftControlX;
    public float leftControlY;
    public float rightControlX;
    public float rightControlY;

    public SnakeNode()
    {
        x = y = 0;
    }

    public override string ToString()
    {
        return string.Format("Node Pos: [{0}, {1}] | Left Control: [{2}, {3}] | Right Control: [{4}, {5}]", x, y, leftControlX, leftControlY, rightControlX, rightControlY);
    }
}

public class SnakeData
{
    // Properties.
    public enum SnakeCommandType
    {
        UNDEFINED = -1,
        REFRESH = 0,
        REMOVE_LAST_NODE = 1,
        INSERT_FIRST_NODE = 2,
    }
    /// <summary>
    /// Chooses among refreshing all nodes, removing the last node or inserting a first node.
    /// </summary>
    public SnakeCommandType type;
    public int headDotId;
    public float mass;
    public float velocity;
    /// <summary>
    /// Stays null until filled, and ToString treats null as no nodes.
    /// </summary>
    public SnakeNode[] nodes;
    public SnakeNode firstNode;

    public SnakeData()
    {
        type = SnakeCommandType.UNDEFINED;
        headDotId = -1;
        mass = 0;
        velocity = 0;
        nodes = null;
        firstNode = null;
    }

    /// <summary>
    /// Missing nodes or a missing firstNode print as empty text. Each node is followed by a space,
    /// so two nodes give "Node Pos: ... Node Pos: ... " before the FirstNode part.
    /// </summary>
    public override string ToString()
    {
        // Concat nodes.
        string nodesStr = string.Empty;
        if (nodes != null)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                nodesStr += nodes[i].ToString() + " ";
            }
        }

        // First node.
        string firstNodeStr = string.Empty;
        if (firstNode != null)
            firstNodeStr = firstNode.ToString();

        return string.Format("[Snake Data] | Type: {0} | HeadDotId: {1} | Mass: {2} | Velocity: {3} | Nodes: {4} | FirstNode: {5}",
            type.ToString(), headDotId, mass, velocity, nodesStr, firstNodeStr);
    }
        
}
