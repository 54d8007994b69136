// Stand-in servers: the binary frame format the game reads and writes (shared/protocol.md): int32 id, int32 body
// length, then the body; strings are UTF-8 ended by a 0 byte, lists an int32 count then the entries.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Servers
{
    public class Frame
    {
        readonly MemoryStream body = new MemoryStream();
        readonly BinaryWriter writer;
        readonly int id;

        public Frame(int id)
        {
            this.id = id;
            writer = new BinaryWriter(body);
        }

        public Frame Int(int v) { writer.Write(v); return this; }
        public Frame Float(float v) { writer.Write(v); return this; }
        public Frame Byte(byte v) { writer.Write(v); return this; }
        public Frame Bytes(byte[] v) { writer.Write(v); return this; }
        public Frame Str(string v) { writer.Write(Encoding.UTF8.GetBytes(v ?? "")); writer.Write((byte)0); return this; }

        public byte[] ToArray()
        {
            MemoryStream frame = new MemoryStream();
            BinaryWriter w = new BinaryWriter(frame);
            w.Write(id);
            w.Write((int)body.Length);
            w.Write(body.ToArray());
            return frame.ToArray();
        }
    }

    public class Message
    {
        readonly BinaryReader reader;
        public readonly int Id;

        public Message(byte[] data)
        {
            reader = new BinaryReader(new MemoryStream(data));
            Id = reader.ReadInt32();
            reader.ReadInt32();
        }

        public int Int() { return reader.ReadInt32(); }
        public float Float() { return reader.ReadSingle(); }
        public byte Byte() { return reader.ReadByte(); }

        public string Str()
        {
            List<byte> bytes = new List<byte>();
            byte b;
            while ((b = reader.ReadByte()) != 0) bytes.Add(b);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
