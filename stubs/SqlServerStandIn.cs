// Stand-in for SQL Server, for the tests and the example only: a TCP server on 127.0.0.1:1433 that
// speaks the part of TDS 7.4 that System.Data.SqlClient uses, and hands the SQL to one in-memory
// SQLite database shared by all connections. Any login is taken: it does no sign-in.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Stubs
{
    public class SqlServerStandIn
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private readonly SqliteConnection Db = new SqliteConnection("Data Source=:memory:");
        private readonly Dictionary<string, string> Procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public SqlServerStandIn(string SchemaFile)
        {
            Db.Open();
            foreach (string Batch in Regex.Split(File.ReadAllText(SchemaFile), @"^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline))
                Execute(Batch, new Dictionary<string, object>(), new Reply(), 0xFD);
        }

        public void Run()
        {
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 1433);
            Listener.Start();
            while (true)
            {
                TcpClient Client = Listener.AcceptTcpClient();
                new Thread(() => Serve(Client)).Start();
            }
        }

        private void Serve(TcpClient Client)
        {
            using NetworkStream Stream = Client.GetStream();
            try
            {
                while (true)
                {
                    byte[] Data = ReadMessage(Stream, out byte Type);
                    Reply R = new Reply();
                    if (Type == 0x12)
                        R.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2, 0, 0 });
                    else if (Type == 0x10)
                        Login(R);
                    else if (Type == 0x06)
                        R.Done(0xFD, 0x20, 0, 0);
                    else
                    {
                        ushort Status = 0;
                        int Headers = BitConverter.ToInt32(Data, 0);
                        try
                        {
                            lock (Db)
                            {
                                if (Type == 0x03)
                                    Call(Data, Headers, R);
                                else
                                    Execute(Encoding.Unicode.GetString(Data, Headers, Data.Length - Headers), new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), R, 0xFD);
                            }
                        }
                        catch (Exception Ex)
                        {
                            // Every failure, SQLite's own errors included, goes out as error
                            // 50000, severity 16, state 1, carrying SQLite's message text rather
                            // than SQL Server's own error numbers and messages.
                            R.Error(Ex.Message);
                            Status = 0x02;
                        }
                        R.Done((byte)(Type == 0x03 ? 0xFE : 0xFD), Status, 0, 0);
                    }
                    R.SendTo(Stream);
                }
            }
            catch (IOException)
            {
            }
        }

        private static byte[] ReadMessage(Stream Stream, out byte Type)
        {
            MemoryStream Message = new MemoryStream();
            byte[] Header = new byte[8];
            do
            {
                Stream.ReadExactly(Header);
                Type = Header[0];
                byte[] Payload = new byte[(Header[2] << 8 | Header[3]) - 8];
                Stream.ReadExactly(Payload);
                Message.Write(Payload);
            }
            while ((Header[1] & 0x01) == 0);
            return Message.ToArray();
        }

        private static void Login(Reply R)
        {
            R.Token(0xE3, B => { B.Write((byte)1); B.BVarchar("BackEnd"); B.BVarchar("master"); });
            R.Token(0xE3, B => { B.Write((byte)7); B.Write((byte)5); B.Write(Collation); B.Write((byte)0); });
            R.Token(0xE3, B => { B.Write((byte)4); B.BVarchar("4096"); B.BVarchar("4096"); });
            R.Token(0xAD, B => { B.Write((byte)1); B.Write(new byte[] { 0x74, 0, 0, 4 }); B.BVarchar("Stand-in"); B.Write(new byte[] { 16, 0, 0, 0 }); });
            R.Done(0xFD, 0, 0, 0);
        }

        // An RPC: sp_executesql (ProcID 10) or a procedure made by CREATE PROCEDURE.
        private void Call(byte[] Data, int Pos, Reply R)
        {
            int NameLength = BitConverter.ToUInt16(Data, Pos);
            string Name = NameLength == 0xFFFF ? "sp_executesql" : Encoding.Unicode.GetString(Data, Pos + 2, NameLength * 2);
            Pos += NameLength == 0xFFFF ? 4 : 2 + NameLength * 2;
            Pos += 2;
            List<Parameter> Params = new List<Parameter>();
            while (Pos < Data.Length)
                Params.Add(new Parameter(Data, ref Pos));
            string Body;
            if (Name == "sp_executesql")
            {
                Body = (string)Params[0].Value;
                Params.RemoveRange(0, 2);
            }
            else if (!Procedures.TryGetValue(Name, out Body))
                throw new InvalidOperationException("Could not find stored procedure '" + Name + "'.");
            Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Parameter P in Params)
                Vars[P.Name] = P.Value;
            Execute(Body, Vars, R, 0xFF);
            R.Write((byte)0x79);
            // The return status sent after a call is always 0, whatever the procedure body does,
            // whereas SQL Server sends the procedure's RETURN value.
            R.Write(0);
            for (int i = 0; i < Params.Count; i++)
            {
                Parameter P = Params[i];
                if ((P.Status & 0x01) == 0)
                    continue;
                R.Write((byte)0xAC);
                R.Write((ushort)i);
                R.BVarchar(P.Name);
                R.Write((byte)1);
                R.Write(0u);
                R.Write((ushort)1);
                R.TypeInfo(P.Type, P.MaxLength);
                R.Value(P.Type, P.MaxLength, Vars[P.Name]);
            }
        }

        private void Execute(string Sql, Dictionary<string, object> Vars, Reply R, byte DoneToken)
        {
            // CREATE PROCEDURE only stores the text after AS under the procedure's name, and the
            // declared parameters are not kept. A later call therefore binds whatever parameters
            // it sends by name, and SQL Server's checks for missing or extra parameters never
            // happen.
            Match Create = Regex.Match(Sql, @"^\s*CREATE\s+PROC(EDURE)?\s+([\w.\[\]]+).*?\bAS\b(.*)$", Options);
            if (Create.Success)
            {
                Procedures[Create.Groups[2].Value] = Create.Groups[3].Value;
                return;
            }
            // Statements are split at semicolons outside quotes and each is run separately by
            // SQLite. Apart from SET @x = and @@ROWCOUNT, T-SQL syntax is passed to SQLite
            // unchanged rather than interpreted as SQL Server would.
            foreach (Match Statement in Regex.Matches(Sql, @"(?:'[^']*'|[^;'])+"))
            {
                if (Statement.Value.Trim().Length == 0)
                    continue;
                Match Set = Regex.Match(Statement.Value, @"^\s*SET\s+(@\w+)\s*=(.*)$", Options);
                SqliteCommand Cmd = Db.CreateCommand();
                Cmd.CommandText = Regex.Replace(Set.Success ? "SELECT " + Set.Groups[2].Value : Statement.Value, "@@ROWCOUNT", "changes()", RegexOptions.IgnoreCase);
                foreach (KeyValuePair<string, object> Var in Vars)
                    Cmd.Parameters.AddWithValue(Var.Key, Var.Value ?? DBNull.Value);
                if (Set.Success)
                {
                    Vars[Set.Groups[1].Value] = Cmd.ExecuteScalar();
                    continue;
                }
                using SqliteDataReader Reader = Cmd.ExecuteReader();
                if (Reader.FieldCount == 0)
                {
                    R.Done(DoneToken, 0x11, 0xC3, Reader.RecordsAffected);
                    continue;
                }
                List<object[]> Rows = new List<object[]>();
                while (Reader.Read())
                {
                    object[] Row = new object[Reader.FieldCount];
                    Reader.GetValues(Row);
                    Rows.Add(Row);
                }
                byte[] Types = new byte[Reader.FieldCount];
                R.Write((byte)0x81);
                R.Write((ushort)Types.Length);
                for (int i = 0; i < Types.Length; i++)
                {
                    object First = Rows.Select(Row => Row[i]).FirstOrDefault(V => V is not DBNull);
                    // Column types come from the first non-null value. Integers go out as 8-byte
                    // INTN, so SELECT 1 reads back as a long where SQL Server gives an int. Reals
                    // go out as FLOAT, and anything else, or a column that is entirely null, goes
                    // out as NVARCHAR(MAX).
                    Types[i] = (byte)(First is long ? 0x26 : First is double ? 0x6D : 0xE7);
                    R.Write(0u);
                    R.Write((ushort)1);
                    R.TypeInfo(Types[i], Types[i] == 0xE7 ? 0xFFFF : 8);
                    R.BVarchar(Reader.GetName(i));
                }
                foreach (object[] Row in Rows)
                {
                    R.Write((byte)0xD1);
                    for (int i = 0; i < Types.Length; i++)
                        R.Value(Types[i], Types[i] == 0xE7 ? 0xFFFF : 8, Row[i]);
                }
                R.Done(DoneToken, 0x11, 0xC1, Rows.Count);
            }
        }

        // One RPC parameter: its name, status flags, type (INTN or NVARCHAR) and value.
        private class Parameter
        {
            public string Name;
            public byte Status, Type;
            public int MaxLength;
            public object Value = DBNull.Value;

            public Parameter(byte[] Data, ref int Pos)
            {
                Name = Encoding.Unicode.GetString(Data, Pos + 1, Data[Pos] * 2);
                Pos += 1 + Data[Pos] * 2;
                Status = Data[Pos++];
                Type = Data[Pos++];
                if (Type == 0x26)
                {
                    MaxLength = Data[Pos++];
                    int Length = Data[Pos++];
                    if (Length > 0)
                        Value = Length == 1 ? Data[Pos] : Length == 2 ? BitConverter.ToInt16(Data, Pos) : Length == 4 ? BitConverter.ToInt32(Data, Pos) : BitConverter.ToInt64(Data, Pos);
                    Pos += Length;
                    return;
                }
                // Only INTN and NVARCHAR parameters are read. Any other type, such as bit or
                // datetime, fails with NotSupportedException, although SQL Server accepts those
                // types.
                if (Type != 0xE7)
                    throw new NotSupportedException("Parameter " + Name + ": type 0x" + Type.ToString("X2") + " is not supported by the stand-in.");
                MaxLength = BitConverter.ToUInt16(Data, Pos);
                Pos += 7;
                MemoryStream Text = new MemoryStream();
                if (MaxLength != 0xFFFF)
                {
                    int Length = BitConverter.ToUInt16(Data, Pos);
                    Pos += 2;
                    if (Length == 0xFFFF)
                        return;
                    Text.Write(Data, Pos, Length);
                    Pos += Length;
                }
                else
                {
                    bool Null = BitConverter.ToUInt64(Data, Pos) == ulong.MaxValue;
                    Pos += 8;
                    if (Null)
                        return;
                    for (int Chunk; (Chunk = BitConverter.ToInt32(Data, Pos)) != 0; Pos += Chunk)
                        Text.Write(Data, Pos += 4, Chunk);
                    Pos += 4;
                }
                Value = Encoding.Unicode.GetString(Text.ToArray());
            }
        }

        // The tokens of one reply, sent as packets of type 0x04.
        private class Reply : BinaryWriter
        {
            public Reply() : base(new MemoryStream())
            {
            }

            public void BVarchar(string S)
            {
                Write((byte)S.Length);
                Write(Encoding.Unicode.GetBytes(S));
            }

            public void Token(byte Type, Action<Reply> Body)
            {
                Reply B = new Reply();
                Body(B);
                byte[] Bytes = ((MemoryStream)B.BaseStream).ToArray();
                Write(Type);
                Write((ushort)Bytes.Length);
                Write(Bytes);
            }

            public void Done(byte Type, ushort Status, ushort Command, long Count)
            {
                Write(Type);
                Write(Status);
                Write(Command);
                Write(Count);
            }

            public void Error(string Message)
            {
                Token(0xAA, B => { B.Write(50000); B.Write((byte)1); B.Write((byte)16); B.Write((ushort)Message.Length); B.Write(Encoding.Unicode.GetBytes(Message)); B.BVarchar(""); B.BVarchar(""); B.Write(1); });
            }

            public void TypeInfo(byte Type, int MaxLength)
            {
                Write(Type);
                if (Type != 0xE7)
                {
                    Write((byte)MaxLength);
                    return;
                }
                Write((ushort)MaxLength);
                Write(Collation);
            }

            public void Value(byte Type, int MaxLength, object V)
            {
                bool Null = V == null || V is DBNull;
                if (Type != 0xE7)
                {
                    Write((byte)(Null ? 0 : MaxLength));
                    if (!Null && Type == 0x6D)
                        Write(Convert.ToDouble(V, CultureInfo.InvariantCulture));
                    else if (!Null)
                        Write(BitConverter.GetBytes(Convert.ToInt64(V, CultureInfo.InvariantCulture)), 0, MaxLength);
                    return;
                }
                byte[] Bytes = Null ? null : Encoding.Unicode.GetBytes(Convert.ToString(V, CultureInfo.InvariantCulture));
                if (MaxLength != 0xFFFF)
                {
                    Write((ushort)(Null ? 0xFFFF : Bytes.Length));
                    if (!Null)
                        Write(Bytes);
                    return;
                }
                Write(Null ? ulong.MaxValue : (ulong)Bytes.Length);
                if (Null)
                    return;
                if (Bytes.Length > 0)
                {
                    Write(Bytes.Length);
                    Write(Bytes);
                }
                Write(0);
            }

            public void SendTo(Stream Stream)
            {
                byte[] Data = ((MemoryStream)BaseStream).ToArray();
                int Offset = 0;
                byte Id = 1;
                do
                {
                    int Length = Math.Min(4088, Data.Length - Offset);
                    bool Last = Offset + Length == Data.Length;
                    Stream.Write(new byte[] { 4, (byte)(Last ? 1 : 0), (byte)((Length + 8) >> 8), (byte)(Length + 8), 0, 0, Id++, 0 });
                    Stream.Write(Data, Offset, Length);
                    Offset += Length;
                }
                while (Offset < Data.Length);
            }
        }
    }
}
