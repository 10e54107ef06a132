// Stand-in for SQL Server (stubs/SqlServer): the TDS packet layer and the token writer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Reads whole TDS messages (all packets up to end-of-message) and writes messages split into
    /// packets of the negotiated size.
    /// </summary>
    class TdsStream
    {
        readonly Stream stream;
        public int PacketSize = 4096;

        public TdsStream(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// The next message: its packet type and payload; null when the client has gone.
        /// </summary>
        /// <summary>
        /// The status byte of the last message's first packet (0x08/0x10: reset the connection).
        /// </summary>
        public byte Status;

        public byte[] ReadMessage(out byte type)
        {
            MemoryStream payload = new MemoryStream();
            type = 0;
            byte[] header = new byte[8];
            while (true)
            {
                if (!ReadExactly(header, 8))
                    return null;
                if (payload.Length == 0) Status = header[1];
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadExactly(body, body.Length))
                    return null;
                payload.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    return payload.ToArray();
            }
        }

        bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        public void WriteMessage(byte type, byte[] payload)
        {
            int chunk = PacketSize - 8, offset = 0;
            byte packetId = 1;
            do
            {
                int size = Math.Min(chunk, payload.Length - offset);
                bool last = offset + size >= payload.Length;
                byte[] packet = new byte[size + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                // Only the type, status, length and packet id bytes are filled in. The SPID and
                // window bytes stay zero, whereas SQL Server puts the session's SPID in every
                // packet it sends.
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, size);
                stream.Write(packet, 0, packet.Length);
                offset += size;
            }
            while (offset < payload.Length);
            stream.Flush();
        }
    }

    /// <summary>
    /// Little-endian reader over a message payload.
    /// </summary>
    class PayloadReader
    {
        readonly byte[] data;
        public int Position;

        public PayloadReader(byte[] data, int position = 0)
        {
            this.data = data;
            Position = position;
        }

        public bool AtEnd { get { return Position >= data.Length; } }
        public byte Byte() { return data[Position++]; }
        public ushort UShort() { ushort v = BitConverter.ToUInt16(data, Position); Position += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(data, Position); Position += 4; return v; }
        public uint UInt() { uint v = BitConverter.ToUInt32(data, Position); Position += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(data, Position); Position += 8; return v; }
        public ulong ULong() { ulong v = BitConverter.ToUInt64(data, Position); Position += 8; return v; }
        public byte[] Bytes(int count) { byte[] v = new byte[count]; Buffer.BlockCopy(data, Position, v, 0, count); Position += count; return v; }
        public string Unicode(int chars) { string v = Encoding.Unicode.GetString(data, Position, chars * 2); Position += chars * 2; return v; }
        public void Skip(int count) { Position += count; }

        /// <summary>
        /// A partially length-prefixed value; null for the null marker.
        /// </summary>
        public byte[] Plp()
        {
            ulong total = ULong();
            if (total == ulong.MaxValue)
                return null;
            MemoryStream value = new MemoryStream();
            while (true)
            {
                int chunk = Int();
                if (chunk == 0)
                    return value.ToArray();
                value.Write(data, Position, chunk);
                Position += chunk;
            }
        }
    }

    /// <summary>
    /// Builds a response of TDS tokens.
    /// </summary>
    class TokenWriter
    {
        readonly MemoryStream buffer = new MemoryStream();
        readonly BinaryWriter w;

        public TokenWriter()
        {
            w = new BinaryWriter(buffer, Encoding.Unicode);
        }

        public byte[] ToArray() { return buffer.ToArray(); }
        public void Byte(byte v) { w.Write(v); }
        public void UShort(int v) { w.Write((ushort)v); }
        public void Int(int v) { w.Write(v); }
        public void Long(long v) { w.Write(v); }
        public void Bytes(byte[] v) { w.Write(v); }

        public void BVarChar(string s)
        {
            s = s ?? "";
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        public void USVarChar(string s)
        {
            s = s ?? "";
            w.Write((ushort)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>
        /// WriteTypeInfo gives every character column this one fixed collation, whereas SQL Server
        /// sends each column's own collation.
        /// </summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write(newValue);
            w.Write(oldValue);
        }

        public static byte[] BVarCharBytes(string s)
        {
            byte[] text = Encoding.Unicode.GetBytes(s ?? "");
            byte[] result = new byte[text.Length + 1];
            result[0] = (byte)(text.Length / 2);
            Buffer.BlockCopy(text, 0, result, 1, text.Length);
            return result;
        }

        public static byte[] BVarByte(byte[] v)
        {
            byte[] result = new byte[v.Length + 1];
            result[0] = (byte)v.Length;
            Buffer.BlockCopy(v, 0, result, 1, v.Length);
            return result;
        }

        public void Message(bool error, int number, byte state, byte severity, string text, string procedure, int line)
        {
            TokenWriter body = new TokenWriter();
            body.Int(number);
            body.Byte(state);
            body.Byte(severity);
            body.USVarChar(text);
            // The server-name field is always this fixed text, whereas SQL Server sends its own
            // server name.
            body.BVarChar("SQLSTANDIN");
            body.BVarChar(procedure ?? "");
            body.Int(line);
            byte[] bytes = body.ToArray();
            w.Write((byte)(error ? 0xAA : 0xAB));
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        public void Done(byte token, int status, int command, long rowCount)
        {
            w.Write(token);
            w.Write((ushort)status);
            w.Write((ushort)command);
            w.Write(rowCount);
        }

        public void ReturnStatus(int value)
        {
            w.Write((byte)0x79);
            w.Write(value);
        }
    }
}
