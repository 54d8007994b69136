/*
 * Checks the binary wire format of client and master-server commands by comparing real encoders
 * and decoders against frames built by hand. Frame is the shared reference encoder: a 4-byte id, a
 * 4-byte body length, then the body. The encode tests compare whole byte arrays. The decode tests
 * feed frames into empty commands and read the parsed objects back out of Data, and the last test
 * checks that corrupt counts are rejected.
 */
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The wire format the network jobs rest on, through the game's own commands and serializer.
/// </summary>
public class ProtocolTests
{
    /// <summary>
    /// Each string is written as raw UTF-8 followed by a zero terminator, with no length prefix.
    /// Ints, floats and bytes are written little-endian by BinaryWriter, so an int takes 4 bytes
    /// and a float 4.
    /// </summary>
    static byte[] Frame(int id, params object[] fields)
    {
        MemoryStream body = new MemoryStream();
        BinaryWriter w = new BinaryWriter(body);
        foreach (object f in fields)
        {
            if (f is string) { w.Write(Encoding.UTF8.GetBytes((string)f)); w.Write((byte)0); }
            else if (f is int) w.Write((int)f);
            else if (f is float) w.Write((float)f);
            else if (f is byte) w.Write((byte)f);
        }
        // The body is built first so that its length is known before the header is written.
        MemoryStream frame = new MemoryStream();
        BinaryWriter fw = new BinaryWriter(frame);
        fw.Write(id);
        fw.Write((int)body.Length);
        fw.Write(body.ToArray());
        return frame.ToArray();
    }

    [Fact]
    public void HandshakeEncodesNamesVersionAndHornAfterTheHeader()
    {
        Commands commands = new GameObject("commands").AddComponent<Commands>();

        // The empty third argument still produces its zero terminator, so each field keeps its
        // place in the frame.
        byte[] bytes = commands.Handshake("Ann", "s3", "", "skin", 7, "default").ToBytes();

        Assert.Equal(Frame(0, "Ann", "s3", "", "skin", 7, "default"), bytes);
    }

    [Fact]
    public void RoomRequestEncodesNamePasswordAndType()
    {
        byte[] bytes = MasterServerCommand.RoomRequest("r1", "pw", (int)MasterServerCommand.RoomType.SOCCER).ToBytes();

        // The enum value is cast to int, so SOCCER is encoded as 2.
        Assert.Equal(Frame(1, "r1", "pw", 2), bytes);
    }

    [Fact]
    public void RoomListDecodesEveryRoomField()
    {
        MasterServerCommand command = MasterServerCommand.Empty();

        // Each room is read as name, address, type, region, password byte, then three ints. The
        // last two ints become sizeX and sizeY, and type 3 decodes to MINI_FFA.
        command.FromBytes(Frame(17, 2, "a", "127.0.0.1:9000", 3, "EU", (byte)1, 100, 64, 32,
            "b", "h:1", 0, "US", (byte)0, 3, 128, 128));

        Room[] rooms = (Room[])command.Data["rooms"];
        Assert.Equal(17, command.Id);
        Assert.Equal(2, rooms.Length);
        Assert.Equal("127.0.0.1:9000", rooms[0].IP);
        Assert.True(rooms[0].password);
        Assert.Equal(MasterServerCommand.RoomType.MINI_FFA, rooms[0].type);
        Assert.Equal(64, rooms[0].sizeX);
        Assert.Equal(32, rooms[0].sizeY);
        Assert.False(rooms[1].password);
        Assert.Equal(MasterServerCommand.RoomType.PAINT, rooms[1].type);
    }

    [Fact]
    public void DotSyncDecodesEachDotForTheHandlers()
    {
        ClientCommand command = ClientCommand.Empty();

        // The fields are uid 5, one dot, id 9, player 4, position (1.5, 2.5), two more floats,
        // mass 30, and type 0, which decodes to PLAYER.
        command.FromBytes(Frame(23, 5, 1, 9, 4, 1.5f, 2.5f, 0f, 1f, 30f, 0));

        NewDotData[] dots = (NewDotData[])command.Data["dots"];
        Assert.Equal(5, command.Data["uid"]);
        Assert.Single(dots);
        Assert.Equal(9, dots[0].id);
        Assert.Equal(4, dots[0].playerID);
        Assert.Equal(new float[] { 1.5f, 2.5f }, dots[0].pos);
        Assert.Equal(30f, dots[0].mass);
        Assert.Equal(NewDotData.DotType.PLAYER, dots[0].type);
    }

    [Theory]
    [InlineData(-1)]
    [InlineData(1000)]
    public void ACountThatIsNegativeOrBeyondTheBytesLeftIsRefused(int count)
    {
        // Nothing follows the count in these frames, so a count of 1000 points past the end of the
        // body. Both -1 and 1000 must throw rather than allocate or over-read.
        Assert.Throws<InvalidDataException>(() => ClientCommand.Empty().FromBytes(Frame(23, 1, count)));
        Assert.Throws<InvalidDataException>(() => MasterServerCommand.Empty().FromBytes(Frame(17, count)));
    }
}
