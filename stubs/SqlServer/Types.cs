// Stand-in for SQL Server (stubs/SqlServer): the TDS data types of result columns and parameters.
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    enum Kind { TinyInt, SmallInt, Int, BigInt, Bit, Real, Float, Decimal, NVarChar, NVarCharMax, Guid, DateTime, VarBinary, VarBinaryMax }

    /// <summary>
    /// The TDS type of a result column: chosen from a SQLite declared type or from the values, it
    /// writes its TYPE_INFO and converts and writes values.
    /// </summary>
    class ColumnType
    {
        public Kind Kind;
        public byte Precision = 38, Scale;

        public ColumnType(Kind kind) { Kind = kind; }

        /// <summary>
        /// The type for a declared column type such as "nvarchar(50)"; null for none or unknown.
        /// </summary>
        public static ColumnType FromDeclared(string declared)
        {
            if (string.IsNullOrEmpty(declared))
                return null;
            string d = declared.Trim().ToLowerInvariant();
            string name = d.Split('(', ' ')[0];
            int size = 0;
            int open = d.IndexOf('(');
            if (open >= 0)
                int.TryParse(d.Substring(open + 1).Split(',', ')')[0].Trim(), out size);
            switch (name)
            {
                case "tinyint": return new ColumnType(Kind.TinyInt);
                case "smallint": return new ColumnType(Kind.SmallInt);
                case "int": case "integer": return new ColumnType(Kind.Int);
                case "bigint": return new ColumnType(Kind.BigInt);
                case "bit": return new ColumnType(Kind.Bit);
                case "real": return new ColumnType(Kind.Real);
                case "float": case "double": return new ColumnType(Kind.Float);
                // Money and smallmoney come back as decimal with scale 4, whereas SQL Server
                // reports them as its own money types.
                case "decimal": case "numeric": case "money": case "smallmoney":
                    ColumnType dec = new ColumnType(Kind.Decimal);
                    if (open >= 0)
                    {
                        string[] parts = d.Substring(open + 1).TrimEnd(')').Split(',');
                        dec.Precision = byte.Parse(parts[0].Trim());
                        dec.Scale = parts.Length > 1 ? byte.Parse(parts[1].Trim()) : (byte)0;
                    }
                    else
                        dec.Scale = (byte)(name.Contains("money") ? 4 : 0);
                    return dec;
                case "uniqueidentifier": return new ColumnType(Kind.Guid);
                // Every date and time kind is reported as the eight-byte datetime, so date,
                // datetime2 and datetimeoffset lose the type, range and precision that SQL Server
                // reports for them.
                case "datetime": case "date": case "datetime2": case "smalldatetime": case "datetimeoffset": return new ColumnType(Kind.DateTime);
                // Varchar and char, and fixed-length nchar, are all reported as nvarchar, whereas
                // SQL Server keeps varchar, char and nchar distinct.
                case "nvarchar": case "varchar": case "nchar": case "char": case "sysname":
                    return new ColumnType(size > 0 && size <= 4000 ? Kind.NVarChar : Kind.NVarCharMax);
                // Ntext, text and xml become nvarchar(max), whereas SQL Server sends them as its
                // own text and xml types.
                case "ntext": case "text": case "xml": return new ColumnType(Kind.NVarCharMax);
                case "varbinary": case "binary":
                    return new ColumnType(size > 0 && size <= 8000 ? Kind.VarBinary : Kind.VarBinaryMax);
                // Timestamp and rowversion go out as varbinary(max) here, whereas SQL Server sends
                // them as eight-byte binary.
                case "image": case "timestamp": case "rowversion": case "blob": return new ColumnType(Kind.VarBinaryMax);
                default: return null;
            }
        }

        /// <summary>
        /// The type that holds a value (null gives none).
        /// </summary>
        public static ColumnType FromValue(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is bool) return new ColumnType(Kind.Bit);
            if (v is byte) return new ColumnType(Kind.TinyInt);
            if (v is short) return new ColumnType(Kind.SmallInt);
            if (v is int) return new ColumnType(Kind.Int);
            if (v is long) return new ColumnType((long)v >= int.MinValue && (long)v <= int.MaxValue ? Kind.Int : Kind.BigInt);
            if (v is float) return new ColumnType(Kind.Real);
            if (v is double) return new ColumnType(Kind.Float);
            if (v is decimal) return new ColumnType(Kind.Decimal) { Scale = 6 };
            if (v is Guid) return new ColumnType(Kind.Guid);
            if (v is DateTime) return new ColumnType(Kind.DateTime);
            if (v is byte[]) return new ColumnType(((byte[])v).Length <= 8000 ? Kind.VarBinary : Kind.VarBinaryMax);
            string s = Convert.ToString(v, CultureInfo.InvariantCulture);
            return new ColumnType(s.Length <= 4000 ? Kind.NVarChar : Kind.NVarCharMax);
        }

        /// <summary>
        /// Widens this type so that it also holds values of the other (for inferred columns).
        /// </summary>
        public ColumnType Merge(ColumnType other)
        {
            if (other == null || other.Kind == Kind) return this;
            if ((Kind == Kind.Int && other.Kind == Kind.BigInt) || (Kind == Kind.NVarChar && other.Kind == Kind.NVarCharMax) || (Kind == Kind.VarBinary && other.Kind == Kind.VarBinaryMax))
                return other;
            if ((other.Kind == Kind.Int && Kind == Kind.BigInt) || (other.Kind == Kind.NVarChar && Kind == Kind.NVarCharMax) || (other.Kind == Kind.VarBinary && Kind == Kind.VarBinaryMax))
                return this;
            if ((Kind == Kind.Int || Kind == Kind.BigInt) && other.Kind == Kind.Float) return other;
            if (Kind == Kind.Float && (other.Kind == Kind.Int || other.Kind == Kind.BigInt)) return this;
            return new ColumnType(Kind.NVarCharMax);
        }

        public void WriteTypeInfo(TokenWriter w)
        {
            switch (Kind)
            {
                case Kind.TinyInt: w.Byte(0x26); w.Byte(1); break;
                case Kind.SmallInt: w.Byte(0x26); w.Byte(2); break;
                case Kind.Int: w.Byte(0x26); w.Byte(4); break;
                case Kind.BigInt: w.Byte(0x26); w.Byte(8); break;
                case Kind.Bit: w.Byte(0x68); w.Byte(1); break;
                case Kind.Real: w.Byte(0x6D); w.Byte(4); break;
                case Kind.Float: w.Byte(0x6D); w.Byte(8); break;
                // The length byte is always 17 whatever the precision, whereas SQL Server sends 5,
                // 9, 13 or 17 depending on the precision.
                case Kind.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(Precision); w.Byte(Scale); break;
                // The maximum length is always 8000 bytes, not the column's declared size that SQL
                // Server sends.
                case Kind.NVarChar: w.Byte(0xE7); w.UShort(8000); w.Bytes(TokenWriter.Collation); break;
                case Kind.NVarCharMax: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(TokenWriter.Collation); break;
                case Kind.Guid: w.Byte(0x24); w.Byte(16); break;
                case Kind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                case Kind.VarBinary: w.Byte(0xA5); w.UShort(8000); break;
                case Kind.VarBinaryMax: w.Byte(0xA5); w.UShort(0xFFFF); break;
            }
        }

        public void WriteValue(TokenWriter w, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (Kind)
            {
                case Kind.TinyInt: if (isNull) w.Byte(0); else { w.Byte(1); w.Byte(Convert.ToByte(v)); } break;
                case Kind.SmallInt: if (isNull) w.Byte(0); else { w.Byte(2); w.UShort((ushort)Convert.ToInt16(v)); } break;
                case Kind.Int: if (isNull) w.Byte(0); else { w.Byte(4); w.Int(Convert.ToInt32(ToNumber(v))); } break;
                case Kind.BigInt: if (isNull) w.Byte(0); else { w.Byte(8); w.Long(Convert.ToInt64(ToNumber(v))); } break;
                case Kind.Bit: if (isNull) w.Byte(0); else { w.Byte(1); w.Byte((byte)(ToBool(v) ? 1 : 0)); } break;
                case Kind.Real: if (isNull) w.Byte(0); else { w.Byte(4); w.Bytes(BitConverter.GetBytes(Convert.ToSingle(ToNumber(v)))); } break;
                case Kind.Float: if (isNull) w.Byte(0); else { w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(ToNumber(v)))); } break;
                case Kind.Decimal:
                    if (isNull) { w.Byte(0); break; }
                    decimal d = Convert.ToDecimal(ToNumber(v), CultureInfo.InvariantCulture);
                    BigInteger unscaled = new BigInteger(Math.Round(Math.Abs(d) * (decimal)Math.Pow(10, Scale)));
                    byte[] magnitude = new byte[16];
                    byte[] raw = unscaled.ToByteArray();
                    Buffer.BlockCopy(raw, 0, magnitude, 0, Math.Min(raw.Length, 16));
                    w.Byte(17); w.Byte((byte)(d < 0 ? 0 : 1)); w.Bytes(magnitude);
                    break;
                case Kind.NVarChar:
                    if (isNull) { w.UShort(0xFFFF); break; }
                    byte[] text = Encoding.Unicode.GetBytes(ToText(v));
                    if (text.Length > 8000) text = Encoding.Unicode.GetBytes(ToText(v).Substring(0, 4000));
                    w.UShort(text.Length); w.Bytes(text);
                    break;
                case Kind.NVarCharMax: WritePlp(w, isNull ? null : Encoding.Unicode.GetBytes(ToText(v))); break;
                case Kind.Guid: if (isNull) w.Byte(0); else { w.Byte(16); w.Bytes(ToGuid(v).ToByteArray()); } break;
                case Kind.DateTime:
                    if (isNull) { w.Byte(0); break; }
                    DateTime t = ToDateTime(v);
                    TimeSpan since = t - new DateTime(1900, 1, 1);
                    w.Byte(8); w.Int(since.Days); w.Int((int)Math.Round((since - TimeSpan.FromDays(since.Days)).Ticks / 10000.0 * 0.3));
                    break;
                case Kind.VarBinary:
                    if (isNull) { w.UShort(0xFFFF); break; }
                    byte[] bin = ToBytes(v); w.UShort(bin.Length); w.Bytes(bin);
                    break;
                case Kind.VarBinaryMax: WritePlp(w, isNull ? null : ToBytes(v)); break;
            }
        }

        static void WritePlp(TokenWriter w, byte[] value)
        {
            if (value == null) { w.Long(-1); return; }
            w.Long(value.Length);
            if (value.Length > 0) { w.Int(value.Length); w.Bytes(value); }
            w.Int(0);
        }

        static object ToNumber(object v)
        {
            if (v is string) return decimal.Parse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (v is bool) return (bool)v ? 1 : 0;
            return v;
        }

        static bool ToBool(object v)
        {
            if (v is bool) return (bool)v;
            if (v is string) { string s = ((string)v).Trim(); return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase); }
            return Convert.ToDouble(v) != 0;
        }

        static string ToText(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (v is byte[]) return Encoding.UTF8.GetString((byte[])v);
            if (v is bool) return (bool)v ? "1" : "0";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static Guid ToGuid(object v)
        {
            if (v is Guid) return (Guid)v;
            if (v is byte[] && ((byte[])v).Length == 16) return new Guid((byte[])v);
            return Guid.Parse(ToText(v));
        }

        public static DateTime ToDateTime(object v)
        {
            if (v is DateTime) return (DateTime)v;
            return DateTime.Parse(ToText(v), CultureInfo.InvariantCulture);
        }

        static byte[] ToBytes(object v)
        {
            if (v is byte[]) return (byte[])v;
            if (v is Guid) return ((Guid)v).ToByteArray();
            return Encoding.UTF8.GetBytes(ToText(v));
        }
    }

    /// <summary>
    /// Reads a parameter's TYPE_INFO and value from an RPC request.
    /// </summary>
    static class ParameterReader
    {
        static readonly Encoding Ansi = Encoding.GetEncoding(28591);

        public static object Read(PayloadReader r, out string declared)
        {
            byte type = r.Byte();
            switch (type)
            {
                case 0x1F: declared = "nvarchar(4000)"; return null;
                case 0x30: declared = "tinyint"; return r.Byte();
                case 0x34: declared = "smallint"; return (short)r.UShort();
                case 0x38: declared = "int"; return r.Int();
                case 0x7F: declared = "bigint"; return r.Long();
                case 0x32: declared = "bit"; return r.Byte() != 0;
                case 0x3B: declared = "real"; return BitConverter.ToSingle(r.Bytes(4), 0);
                case 0x3E: declared = "float"; return BitConverter.ToDouble(r.Bytes(8), 0);
                case 0x3D: declared = "datetime"; return DateTimeValue(r, 8);
                case 0x26:
                    {
                        byte max = r.Byte(), n = r.Byte();
                        declared = max == 1 ? "tinyint" : max == 2 ? "smallint" : max == 4 ? "int" : "bigint";
                        if (n == 0) return null;
                        if (n == 1) return r.Byte();
                        if (n == 2) return (short)r.UShort();
                        if (n == 4) return r.Int();
                        return r.Long();
                    }
                case 0x68: { r.Byte(); byte n = r.Byte(); declared = "bit"; return n == 0 ? null : (object)(r.Byte() != 0); }
                case 0x6D:
                    {
                        r.Byte(); byte n = r.Byte(); declared = "float";
                        if (n == 0) return null;
                        return n == 4 ? (object)(double)BitConverter.ToSingle(r.Bytes(4), 0) : BitConverter.ToDouble(r.Bytes(8), 0);
                    }
                case 0x6A:
                case 0x6C:
                    {
                        r.Byte(); byte precision = r.Byte(), scale = r.Byte(), n = r.Byte();
                        declared = "decimal(" + precision + "," + scale + ")";
                        if (n == 0) return null;
                        byte sign = r.Byte();
                        byte[] bytes = r.Bytes(n - 1);
                        byte[] unsigned = new byte[bytes.Length + 1];
                        Buffer.BlockCopy(bytes, 0, unsigned, 0, bytes.Length);
                        decimal value = (decimal)new BigInteger(unsigned) / (decimal)Math.Pow(10, scale);
                        return sign == 0 ? -value : value;
                    }
                case 0x6E:
                    {
                        r.Byte(); byte n = r.Byte(); declared = "decimal(19,4)";
                        if (n == 0) return null;
                        if (n == 4) return r.Int() / 10000m;
                        long hi = r.Int(), lo = r.UInt();
                        return ((hi << 32) | lo) / 10000m;
                    }
                case 0x6F: { r.Byte(); byte n = r.Byte(); declared = "datetime"; return n == 0 ? null : (object)DateTimeValue(r, n); }
                case 0x28: { byte n = r.Byte(); declared = "date"; return n == 0 ? null : (object)Days(r); }
                // A time parameter arrives here as text declared nvarchar(32), whereas SQL Server
                // keeps it as a time value.
                case 0x29: { byte scale = r.Byte(), n = r.Byte(); declared = "nvarchar(32)"; return n == 0 ? null : (object)Time(r, n, scale).ToString(); }
                case 0x2A: { byte scale = r.Byte(), n = r.Byte(); declared = "datetime"; if (n == 0) return null; TimeSpan t = Time(r, n - 3, scale); return Days(r) + t; }
                case 0x2B:
                    {
                        byte scale = r.Byte(), n = r.Byte(); declared = "datetime";
                        if (n == 0) return null;
                        TimeSpan t = Time(r, n - 5, scale);
                        DateTime utc = Days(r) + t;
                        short offset = (short)r.UShort();
                        // The offset is added and then dropped, so a datetimeoffset parameter
                        // becomes a plain datetime, whereas SQL Server keeps both the UTC time and
                        // the offset.
                        return utc.AddMinutes(offset);
                    }
                case 0x24: { r.Byte(); byte n = r.Byte(); declared = "uniqueidentifier"; return n == 0 ? null : (object)new Guid(r.Bytes(16)); }
                case 0xE7:
                case 0xEF:
                case 0xA7:
                case 0xAF:
                    {
                        bool unicode = type == 0xE7 || type == 0xEF;
                        // The five collation bytes are skipped, so non-Unicode text is always
                        // decoded with the fixed Ansi encoding, whereas SQL Server decodes it by
                        // the code page of that collation.
                        ushort max = r.UShort(); r.Skip(5);
                        declared = max == 0xFFFF ? "nvarchar(max)" : "nvarchar(" + Math.Max(1, unicode ? max / 2 : max) + ")";
                        byte[] bytes;
                        if (max == 0xFFFF)
                            bytes = r.Plp();
                        else
                        {
                            ushort len = r.UShort();
                            bytes = len == 0xFFFF ? null : r.Bytes(len);
                        }
                        return bytes == null ? null : (unicode ? Encoding.Unicode : Ansi).GetString(bytes);
                    }
                case 0xA5:
                case 0xAD:
                    {
                        ushort max = r.UShort();
                        declared = max == 0xFFFF ? "varbinary(max)" : "varbinary(" + max + ")";
                        if (max == 0xFFFF)
                            return r.Plp();
                        ushort len = r.UShort();
                        return len == 0xFFFF ? null : r.Bytes(len);
                    }
                case 0x63:
                case 0x23:
                case 0x22:
                    {
                        r.Int();
                        if (type != 0x22) r.Skip(5);
                        declared = type == 0x22 ? "image" : "ntext";
                        int len = r.Int();
                        if (len < 0) return null;
                        byte[] bytes = r.Bytes(len);
                        return type == 0x22 ? (object)bytes : (type == 0x63 ? Encoding.Unicode : Ansi).GetString(bytes);
                    }
                default:
                    // Types that are not listed, such as xml, sql_variant or table-valued
                    // parameters, throw here, though SQL Server accepts them.
                    throw new NotSupportedException("parameter type 0x" + type.ToString("x2"));
            }
        }

        static DateTime DateTimeValue(PayloadReader r, int n)
        {
            if (n == 4)
            {
                ushort days = r.UShort(), minutes = r.UShort();
                return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(minutes);
            }
            int d = r.Int();
            uint ticks = r.UInt();
            return new DateTime(1900, 1, 1).AddDays(d).AddMilliseconds(ticks / 0.3);
        }

        static DateTime Days(PayloadReader r)
        {
            byte[] b = r.Bytes(3);
            return new DateTime(1, 1, 1).AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
        }

        static TimeSpan Time(PayloadReader r, int n, byte scale)
        {
            byte[] b = r.Bytes(n);
            long value = 0;
            for (int i = n - 1; i >= 0; i--) value = (value << 8) | b[i];
            return TimeSpan.FromTicks(value * (long)Math.Pow(10, 7 - scale));
        }
    }
}
