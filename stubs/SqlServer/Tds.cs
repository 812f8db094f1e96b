// Stand-in for SQL Server, which cannot be had here: this part of the TDS server that hands statements on to
// PostgreSQL reads and writes TDS 7.4 packets, tokens and typed values (MS-TDS), as far as the client needs them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>One client message: the packets of one request put together.</summary>
    internal sealed class TdsMessage
    {
        public byte Type;
        public byte Status;
        public byte[] Data;

        /// <summary>Reads the packets up to the end-of-message bit; null when the client has gone.</summary>
        public static TdsMessage Read(Stream s)
        {
            TdsMessage m = null;
            MemoryStream data = new MemoryStream();
            byte[] head = new byte[8];
            while (true)
            {
                if (!Fill(s, head, 8)) return null;
                int len = (head[2] << 8) | head[3];
                byte[] body = new byte[Math.Max(0, len - 8)];
                if (!Fill(s, body, body.Length)) return null;
                if (m == null) m = new TdsMessage { Type = head[0], Status = head[1] };
                data.Write(body, 0, body.Length);
                if ((head[1] & 0x01) != 0) break;
            }
            m.Data = data.ToArray();
            return m;
        }

        private static bool Fill(Stream s, byte[] buf, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = s.Read(buf, got, count - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }
    }

    /// <summary>Reads little-endian values from a request payload.</summary>
    internal sealed class TdsReader
    {
        private readonly byte[] buf;
        public int Pos;

        public TdsReader(byte[] data, int pos) { buf = data; Pos = pos; }
        public bool More { get { return Pos < buf.Length; } }
        public byte Byte() { return buf[Pos++]; }
        public ushort UShort() { ushort v = BitConverter.ToUInt16(buf, Pos); Pos += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(buf, Pos); Pos += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(buf, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { byte[] b = new byte[n]; Array.Copy(buf, Pos, b, 0, n); Pos += n; return b; }
        public string Chars(int n) { string s = Encoding.Unicode.GetString(buf, Pos, n * 2); Pos += n * 2; return s; }
        public string BVarChar() { return Chars(Byte()); }

        /// <summary>Skips ALL_HEADERS when present (TDS 7.2+ batches, RPCs and transaction requests).</summary>
        public void SkipAllHeaders()
        {
            if (buf.Length - Pos >= 4 && buf[Pos + 2] == 0 && buf[Pos + 3] == 0)
            {
                int total = BitConverter.ToInt32(buf, Pos);
                if (total >= 4 && total <= buf.Length - Pos) Pos += total;
            }
        }
    }

    /// <summary>The type of a column, an RPC parameter or an output value.</summary>
    internal sealed class TdsType
    {
        public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, DecimalN = 0x6A, NumericN = 0x6C, MoneyN = 0x6E,
            DateTimeN = 0x6F, GuidN = 0x24, DateN = 0x28, DateTime2N = 0x2A, BigVarBin = 0xA5, BigVarChar = 0xA7,
            BigBinary = 0xAD, BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF, Image = 0x22, Text = 0x23, NText = 0x63;

        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // Latin1_General_CI_AS

        public byte Type;
        public int Size;          // bytes; 0xFFFF = MAX (PLP)
        public byte Precision = 38, Scale;

        public bool Plp { get { return Size == 0xFFFF && (Type == NVarChar || Type == BigVarBin); } }

        #region Reading (RPC parameters)

        /// <summary>TYPE_INFO of an RPC parameter (the client sends the nullable types only).</summary>
        public static TdsType ReadInfo(TdsReader r)
        {
            TdsType t = new TdsType { Type = r.Byte() };
            switch (t.Type)
            {
                case IntN: case BitN: case FltN: case MoneyN: case DateTimeN: case GuidN:
                    t.Size = r.Byte(); break;
                case DecimalN: case NumericN:
                    t.Size = r.Byte(); t.Precision = r.Byte(); t.Scale = r.Byte(); break;
                case DateN: break;
                case DateTime2N:
                    t.Scale = r.Byte(); break;
                case BigVarBin: case BigBinary:
                    t.Size = r.UShort(); break;
                case BigVarChar: case BigChar: case NVarChar: case NChar:
                    // The five collation bytes the client sends are skipped. Varchar, char and
                    // text values are then decoded as Latin-1 whatever that collation was, whereas
                    // SQL Server uses the code page of the collation given.
                    t.Size = r.UShort(); r.Bytes(5); break;
                case Image:
                    t.Size = r.Int(); break;
                case Text: case NText:
                    t.Size = r.Int(); r.Bytes(5); break;
                default:
                    // Only the types listed above are read. Any other parameter type that SQL
                    // Server accepts, such as time, datetimeoffset, xml or a table-valued
                    // parameter, ends the request with this exception here.
                    throw new NotSupportedException("Parameter type 0x" + t.Type.ToString("X2") + " is not supported by the stand-in.");
            }
            return t;
        }

        /// <summary>Reads a value of this type as a .NET object (null for NULL).</summary>
        public object ReadValue(TdsReader r)
        {
            int len;
            switch (Type)
            {
                case IntN:
                    len = r.Byte();
                    if (len == 0) return null;
                    return len == 1 ? r.Byte() : len == 2 ? (short)r.UShort() : len == 4 ? r.Int() : r.Long();
                case BitN:
                    return r.Byte() == 0 ? null : (object)(r.Byte() != 0);
                case FltN:
                    len = r.Byte();
                    if (len == 0) return null;
                    return len == 4 ? (double)BitConverter.ToSingle(r.Bytes(4), 0) : BitConverter.ToDouble(r.Bytes(8), 0);
                case MoneyN:
                    len = r.Byte();
                    return len == 0 ? null : Money(r, len);
                case DateTimeN:
                    len = r.Byte();
                    return len == 0 ? null : OldDateTime(r, len);
                case GuidN:
                    len = r.Byte();
                    return len == 0 ? null : (object)new Guid(r.Bytes(16));
                case DecimalN: case NumericN:
                    len = r.Byte();
                    if (len == 0) return null;
                    bool positive = r.Byte() == 1;
                    string digits = new BigInteger(r.Bytes(len - 1), true, false).ToString().PadLeft(Scale + 1, '0');
                    return (positive ? "" : "-") + digits.Insert(digits.Length - Scale, Scale > 0 ? "." : "");
                case DateN:
                    len = r.Byte();
                    return len == 0 ? null : (object)new DateTime(1, 1, 1).AddDays(Int24(r));
                case DateTime2N:
                    len = r.Byte();
                    if (len == 0) return null;
                    byte[] tb = new byte[8];
                    Array.Copy(r.Bytes(len - 3), tb, len - 3);
                    TimeSpan time = new TimeSpan(BitConverter.ToInt64(tb, 0) * (long)Math.Pow(10, 7 - Scale));
                    return new DateTime(1, 1, 1).AddDays(Int24(r)).Add(time);
                case BigVarBin: case BigBinary: case BigVarChar: case BigChar: case NVarChar: case NChar:
                    byte[] data;
                    if (Size == 0xFFFF) data = ReadPlp(r);
                    else
                    {
                        len = r.UShort();
                        data = len == 0xFFFF ? null : r.Bytes(len);
                    }
                    return Decode(data);
                case Image: case Text: case NText:
                    len = r.Int();
                    return len < 0 ? null : Decode(r.Bytes(len));
            }
            return null;
        }

        private object Decode(byte[] data)
        {
            if (data == null) return null;
            if (Type == NVarChar || Type == NChar || Type == NText) return Encoding.Unicode.GetString(data);
            if (Type == BigVarChar || Type == BigChar || Type == Text) return Encoding.Latin1.GetString(data);
            return data;
        }

        private static byte[] ReadPlp(TdsReader r)
        {
            ulong total = (ulong)r.Long();
            if (total == ulong.MaxValue) return null;
            MemoryStream ms = new MemoryStream();
            int chunk;
            while ((chunk = r.Int()) != 0) ms.Write(r.Bytes(chunk), 0, chunk);
            return ms.ToArray();
        }

        private static int Int24(TdsReader r)
        {
            return r.Byte() | (r.Byte() << 8) | (r.Byte() << 16);
        }

        private static object OldDateTime(TdsReader r, int len)
        {
            DateTime epoch = new DateTime(1900, 1, 1);
            if (len == 4) return epoch.AddDays(r.UShort()).AddMinutes(r.UShort());
            int days = r.Int();
            uint ticks = (uint)r.Int();
            return epoch.AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3));
        }

        private static object Money(TdsReader r, int len)
        {
            long v = len == 4 ? r.Int() : ((long)r.Int() << 32) | (uint)r.Int();
            return v / 10000m;
        }

        #endregion

        #region Writing (columns and output values)

        public void WriteInfo(TdsWriter w)
        {
            w.Byte(Type);
            switch (Type)
            {
                case IntN: case BitN: case FltN: case DateTimeN:
                    w.Byte((byte)Size); break;
                case DecimalN:
                    // Decimal columns and output values always announce a 17-byte value, whatever
                    // their precision. SQL Server sizes this length from the precision and sends 5
                    // bytes for a precision of 9 or less.
                    w.Byte(17); w.Byte(Precision); w.Byte(Scale); break;
                case NVarChar:
                    w.UShort((ushort)Size); w.Bytes(Collation); break;
                case BigVarBin:
                    w.UShort((ushort)Size); break;
            }
        }

        public void WriteValue(TdsWriter w, object v)
        {
            if (v == null || v is DBNull)
            {
                if (Plp) w.Long(-1);
                else if (Type == NVarChar || Type == BigVarBin) w.UShort(0xFFFF);
                else w.Byte(0);
                return;
            }
            switch (Type)
            {
                case IntN:
                    long l = Convert.ToInt64(v, CultureInfo.InvariantCulture);
                    w.Byte((byte)Size);
                    for (int i = 0; i < Size; i++) w.Byte((byte)(l >> (8 * i)));
                    break;
                case BitN:
                    w.Byte(1);
                    w.Byte((byte)(ToBool(v) ? 1 : 0));
                    break;
                case FltN:
                    double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    w.Byte((byte)Size);
                    w.Bytes(Size == 4 ? BitConverter.GetBytes((float)d) : BitConverter.GetBytes(d));
                    break;
                case DecimalN:
                    decimal m = Math.Round(Convert.ToDecimal(v, CultureInfo.InvariantCulture), Scale, MidpointRounding.AwayFromZero);
                    int[] bits = decimal.GetBits(m);
                    BigInteger mag = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                    mag *= BigInteger.Pow(10, Scale - ((bits[3] >> 16) & 0xFF));
                    byte[] mb = new byte[16];
                    mag.ToByteArray(true, false).CopyTo(mb, 0);
                    w.Byte(17);
                    w.Byte((byte)(m < 0 ? 0 : 1));
                    w.Bytes(mb);
                    break;
                case DateTimeN:
                    DateTime dt = ToDateTime(v);
                    int days = (int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays;
                    long ticks = (long)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                    if (ticks >= 25920000) { days++; ticks = 0; }
                    w.Byte(8);
                    w.Int(days);
                    w.Int((int)ticks);
                    break;
                case NVarChar:
                case BigVarBin:
                    byte[] data = Type == NVarChar ? Encoding.Unicode.GetBytes(ToText(v)) : (byte[])v;
                    if (Plp)
                    {
                        w.Long(data.Length);
                        if (data.Length > 0) { w.Int(data.Length); w.Bytes(data); }
                        w.Int(0);
                    }
                    else
                    {
                        w.UShort((ushort)data.Length);
                        w.Bytes(data);
                    }
                    break;
            }
        }

        /// <summary>The column type for a .NET field type that Npgsql reports.</summary>
        public static TdsType ForClr(Type t)
        {
            if (t == typeof(int)) return new TdsType { Type = IntN, Size = 4 };
            if (t == typeof(short) || t == typeof(byte)) return new TdsType { Type = IntN, Size = 2 };
            if (t == typeof(long) || t == typeof(uint)) return new TdsType { Type = IntN, Size = 8 };
            if (t == typeof(bool)) return new TdsType { Type = BitN, Size = 1 };
            if (t == typeof(decimal)) return new TdsType { Type = DecimalN, Precision = 38 };
            if (t == typeof(double)) return new TdsType { Type = FltN, Size = 8 };
            if (t == typeof(float)) return new TdsType { Type = FltN, Size = 4 };
            if (t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(DateOnly)) return new TdsType { Type = DateTimeN, Size = 8 };
            if (t == typeof(byte[])) return new TdsType { Type = BigVarBin, Size = 8000 };
            return new TdsType { Type = NVarChar, Size = 8000 };
        }

        /// <summary>The type an output value is answered in, after the type the client declared for it.</summary>
        public TdsType ForOutput(object value)
        {
            switch (Type)
            {
                case IntN:
                    return new TdsType { Type = IntN, Size = Size };
                case BitN:
                    return new TdsType { Type = BitN, Size = 1 };
                case FltN:
                    return new TdsType { Type = FltN, Size = 8 };
                case DecimalN: case NumericN: case MoneyN:
                    return new TdsType { Type = DecimalN, Precision = Type == MoneyN ? (byte)19 : Precision, Scale = Type == MoneyN ? (byte)4 : Scale };
                // Date and datetime2 outputs are answered as datetime, so they lose any fraction
                // finer than 1/300 second. SQL Server answers an output parameter in the type the
                // procedure declared for it.
                case DateTimeN: case DateN: case DateTime2N:
                    return new TdsType { Type = DateTimeN, Size = 8 };
                case BigVarBin: case BigBinary: case Image:
                    return new TdsType { Type = BigVarBin, Size = value is byte[] && ((byte[])value).Length > 8000 ? 0xFFFF : 8000 };
            }
            return new TdsType { Type = NVarChar, Size = value != null && ToText(value).Length > 4000 ? 0xFFFF : 8000 };
        }

        public static DateTime ToDateTime(object v)
        {
            if (v is DateTime) return ((DateTime)v).Kind == DateTimeKind.Utc ? ((DateTime)v).ToLocalTime() : (DateTime)v;
            if (v is DateTimeOffset) return ((DateTimeOffset)v).LocalDateTime;
            if (v is DateOnly) return ((DateOnly)v).ToDateTime(TimeOnly.MinValue);
            return DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        private static bool ToBool(object v)
        {
            if (v is string) return ((string)v).Trim() == "1" || ((string)v).Trim().StartsWith("t", StringComparison.OrdinalIgnoreCase);
            return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }

        public static string ToText(object v)
        {
            if (v is string) return (string)v;
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (v is byte[]) return "0x" + Convert.ToHexString((byte[])v);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>A parameter value as the text PostgreSQL is handed (an unknown-typed literal).</summary>
        public static string ToPgText(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is bool) return (bool)v ? "true" : "false";
            if (v is DateTime)
            {
                DateTime d = (DateTime)v;
                return d.ToString(d.Millisecond != 0 ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is byte[]) return "\\x" + Convert.ToHexString((byte[])v);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        #endregion
    }

    /// <summary>Collects response tokens and sends them as packets of the negotiated size.</summary>
    internal sealed class TdsWriter
    {
        public const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

        private readonly MemoryStream ms = new MemoryStream();

        public void Byte(byte b) { ms.WriteByte(b); }
        public void UShort(ushort v) { Bytes(BitConverter.GetBytes(v)); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
        public void Bytes(byte[] b) { ms.Write(b, 0, b.Length); }
        public void BVarChar(string s) { s = s ?? ""; if (s.Length > 255) s = s.Substring(0, 255); Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { s = s ?? ""; if (s.Length > 32000) s = s.Substring(0, 32000); UShort((ushort)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public long Length { get { return ms.Length; } }

        #region Tokens

        public void Done(byte token, ushort status, ushort curCmd, long count)
        {
            Byte(token);
            UShort(status);
            UShort(curCmd);
            Long(count);
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UShort((ushort)(3 + newValue.Length + oldValue.Length));
            Byte(type);
            Byte((byte)(newValue.Length));
            Bytes(newValue);
            Byte((byte)(oldValue.Length));
            Bytes(oldValue);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            byte[] nv = Encoding.Unicode.GetBytes(newValue), ov = Encoding.Unicode.GetBytes(oldValue);
            Byte(0xE3);
            UShort((ushort)(3 + nv.Length + ov.Length));
            Byte(type);
            Byte((byte)newValue.Length);
            Bytes(nv);
            Byte((byte)oldValue.Length);
            Bytes(ov);
        }

        public void Error(int number, byte severity, string message)
        {
            string server = "SQLSTANDIN";
            Byte(0xAA);
            UShort((ushort)(4 + 1 + 1 + 2 + 2 * Math.Min(message.Length, 32000) + 1 + 2 * server.Length + 1 + 4));
            Int(number);
            // The state is always 1, the procedure name is always empty and the line number is
            // always 1. SQL Server sends the real state, the name of the procedure that raised the
            // error and the line within the batch.
            Byte(1);
            Byte(severity);
            UsVarChar(message);
            BVarChar(server);
            BVarChar("");
            Int(1);
        }

        public void LoginAck()
        {
            string prog = "Microsoft SQL Server";
            Byte(0xAD);
            UShort((ushort)(1 + 4 + 1 + 2 * prog.Length + 4));
            Byte(1);
            Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(prog);
            Bytes(new byte[] { 11, 0, 0x0C, 0x38 });
        }

        public void ColMetadata(List<string> names, List<TdsType> types)
        {
            Byte(0x81);
            UShort((ushort)names.Count);
            for (int i = 0; i < names.Count; i++)
            {
                Int(0);                 // user type
                UShort(0x0009);         // nullable, updatable unknown
                types[i].WriteInfo(this);
                BVarChar(names[i]);
            }
        }

        public void ReturnValue(ushort ordinal, string name, TdsType type, object value)
        {
            Byte(0xAC);
            UShort(ordinal);
            BVarChar(name);
            Byte(0x01);
            Int(0);
            UShort(0x0009);
            type.WriteInfo(this);
            type.WriteValue(this, value);
        }

        public void ReturnStatus(int status)
        {
            Byte(0x79);
            Int(status);
        }

        #endregion

        /// <summary>Sends everything collected as one message of the given packet type.</summary>
        public void Send(Stream s, byte type, int packetSize)
        {
            byte[] all = ms.ToArray();
            int room = packetSize - 8, pos = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(room, all.Length - pos);
                bool last = pos + n >= all.Length;
                byte[] p = new byte[n + 8];
                p[0] = type;
                p[1] = (byte)(last ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8);
                p[3] = (byte)(n + 8);
                // The SPID in bytes 4 and 5 and the window in byte 7 are left at zero in every
                // packet. SQL Server writes the session's process id into the SPID bytes of each
                // packet it sends.
                p[6] = id++;
                Array.Copy(all, pos, p, 8, n);
                s.Write(p, 0, p.Length);
                pos += n;
            }
            while (pos < all.Length);
            s.Flush();
            ms.SetLength(0);
        }
    }
}
