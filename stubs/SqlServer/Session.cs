// Stand-in for SQL Server, which cannot be had here: one client connection of the TDS server, which hands every
// statement on to its own PostgreSQL connection (Npgsql) and answers with TDS result sets, counts, outputs and errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>A result set read from PostgreSQL, rows buffered.</summary>
    internal sealed class ResultSet
    {
        public List<string> Names = new List<string>();
        public List<string> PgTypes = new List<string>();
        public List<TdsType> Types = new List<TdsType>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>An argument of a procedure call (RPC parameter or EXEC argument).</summary>
    internal sealed class ProcArg
    {
        public string Name;       // as the client wrote it (with '@' for RPC), null when positional
        public object Value;      // .NET value (RPC) or literal text (EXEC)
        public bool Output;
        public TdsType Type;      // declared type (RPC only)
        public string Bare { get { return Name == null ? null : Name.TrimStart('@'); } }
    }

    internal sealed class Session
    {
        private static readonly bool trace = Environment.GetEnvironmentVariable("TDS_TRACE") == "1";
        private readonly TcpClient client;
        private readonly string pgConnString;
        private NetworkStream stream;
        private NpgsqlConnection pg;
        private NpgsqlTransaction userTx;
        private int txDepth;
        private bool fmtOnly;
        private long txId;
        private int packetSize = 4096;
        private readonly TdsWriter w = new TdsWriter();
        private volatile NpgsqlCommand running;   // the statement an ATTENTION (cancel) from the client stops

        public Session(TcpClient client, string pgConnString)
        {
            this.client = client;
            this.pgConnString = pgConnString;
        }

        #region Request loop

        public void Run()
        {
            Timer watch = null;
            try
            {
                stream = client.GetStream();
                watch = new Timer(WatchAttention, null, 250, 250);
                TdsMessage m;
                while ((m = TdsMessage.Read(stream)) != null)
                {
                    if ((m.Status & 0x08) != 0 && userTx != null)                // pooled connection reset
                    {
                        userTx.Rollback();
                        userTx = null;
                        txDepth = 0;
                    }
                    switch (m.Type)
                    {
                        // The prelogin answer reports encryption as not supported, so clients that
                        // require TLS cannot connect, unlike a SQL Server that offers encryption.
                        case 0x12: Prelogin(); break;
                        case 0x10: Login(m.Data); break;
                        case 0x01: Batch(m.Data); break;
                        case 0x03: Rpc(m.Data); break;
                        case 0x0E: TransactionManager(m.Data); break;
                        case 0x06: w.Done(TdsWriter.DoneToken, TdsWriter.DoneAttn, 0, 0); break;
                        default:
                            // Packet types other than prelogin, login, batch, RPC, transaction
                            // manager and attention, such as bulk load, which SQL Server accepts,
                            // are answered with error 50000.
                            w.Error(50000, 16, "The stand-in does not handle TDS packet type " + m.Type + ".");
                            w.Done(TdsWriter.DoneToken, TdsWriter.DoneError, 0, 0);
                            break;
                    }
                    running = null;
                    w.Send(stream, 0x04, packetSize);
                    if (pg != null && pg.State != System.Data.ConnectionState.Open) break;
                }
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is SocketException)) Console.Error.WriteLine("tds: " + ex);
            }
            finally
            {
                if (watch != null) watch.Dispose();
                if (pg != null) pg.Dispose();
                client.Close();
            }
        }

        /// <summary>While a statement runs, an ATTENTION packet waiting on the socket (or the client going away)
        /// cancels it in PostgreSQL; the packet itself is read afterwards and answered with DONE (attention).</summary>
        private void WatchAttention(object state)
        {
            NpgsqlCommand cmd = running;
            try
            {
                byte[] b = new byte[1];
                if (cmd == null || !client.Client.Poll(0, SelectMode.SelectRead)) return;
                if (client.Client.Available == 0 || client.Client.Receive(b, 0, 1, SocketFlags.Peek) == 1 && b[0] == 0x06)
                {
                    running = null;
                    cmd.Cancel();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Prelogin()
        {
            // options VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS, then their data
            byte[][] data = { new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                w.Byte((byte)i);
                w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
                w.Byte((byte)(data[i].Length >> 8)); w.Byte((byte)data[i].Length);
                offset += data[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] d in data) w.Bytes(d);
        }

        private void Login(byte[] data)
        {
            TdsReader r = new TdsReader(data, 8);
            int size = r.Int();
            if (size >= 512 && size <= 32767) packetSize = size;
            r.Pos = 68;
            int dbOffset = r.UShort(), dbLength = r.UShort();
            r.Pos = dbOffset;
            string database = dbLength > 0 ? r.Chars(dbLength) : "master";
            try
            {
                // No user name or password from the login packet is checked: any login succeeds
                // once PostgreSQL can be reached, unlike SQL Server, which authenticates the
                // login.
                pg = new NpgsqlConnection(pgConnString);
                pg.Open();
            }
            catch (Exception ex)
            {
                w.Error(18456, 14, "Login failed: PostgreSQL could not be reached (" + ex.Message + ").");
                w.Done(TdsWriter.DoneToken, TdsWriter.DoneError, 0, 0);
                return;
            }
            // The requested database is only echoed back in this ENVCHANGE. Every statement runs
            // in the database of the PostgreSQL connection string, whereas SQL Server would switch
            // to the named database.
            w.EnvChange(1, database, "master");
            w.EnvChange(7, TdsType.Collation, new byte[0]);
            w.EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
            w.LoginAck();
            w.Done(TdsWriter.DoneToken, 0, 0, 0);
        }

        #endregion

        #region SQL batch

        private void Batch(byte[] data)
        {
            TdsReader r = new TdsReader(data, 0);
            r.SkipAllHeaders();
            string sql = Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos);
            bool ok = RunText(sql, null, TdsWriter.DoneToken);
            w.Done(TdsWriter.DoneToken, ok ? (ushort)0 : TdsWriter.DoneError, 0, 0);
        }

        /// <summary>Runs the statements of a T-SQL text; <paramref name="values"/> holds sp_executesql
        /// parameters by lower-case name with '@'. Returns false after an error (already answered).</summary>
        private bool RunText(string sql, Dictionary<string, string> values, byte doneToken)
        {
            if (trace) Console.WriteLine("tds batch: " + sql);
            foreach (List<Tok> stmt in TSql.Split(TSql.Tokenize(sql)))
            {
                List<Tok> sig = TSql.Sig(stmt);
                string first = sig[0].Text.ToLowerInvariant();
                string verb = TSql.TransactionVerb(sig);
                try
                {
                    if (verb != null)
                    {
                        if (verb == "begin") BeginUserTx();
                        else if (verb == "commit" || verb == "rollback") EndUserTx(verb == "commit", false);
                        w.Done(doneToken, TdsWriter.DoneMore, 0, 0);
                    }
                    else if (first == "set" && !(sig.Count > 1 && sig[1].Kind == TokKind.Var) || first == "use")
                    {
                        if (sig.Count > 2 && sig[1].Is("fmtonly")) fmtOnly = sig[2].Is("on");
                        w.Done(doneToken, TdsWriter.DoneMore, 0, 0);   // session options: accepted, nothing else to do
                    }
                    else if (fmtOnly && first != "select")
                    {
                        w.Done(doneToken, TdsWriter.DoneMore, 0, 0);   // SET FMTONLY ON: nothing is run
                    }
                    else if (first == "exec" || first == "execute")
                    {
                        List<ProcArg> args = new List<ProcArg>();
                        string name = TSql.ParseExec(stmt, args, values);
                        if (!CallProcedure(name, args, false)) return false;
                    }
                    else
                    {
                        RewriteContext ctx = new RewriteContext { Names = values == null ? null : values.Keys, Function = FunctionName };
                        string pgSql = TSql.Rewrite(stmt, ctx).Trim();
                        List<string> args = new List<string>();
                        foreach (string n in ctx.Order) args.Add(values[n]);
                        if (fmtOnly) pgSql = "select * from (" + pgSql + ") as fmtonly limit 0";   // columns only
                        if (trace) Console.WriteLine("tds pg: " + pgSql);
                        Guarded(delegate { RunStatement(pgSql, args, doneToken); });
                    }
                }
                catch (Exception ex)
                {
                    Fail(ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>One statement: a result set (COLMETADATA, ROW..., DONE with the row count) or a row count.</summary>
        private void RunStatement(string sql, List<string> args, byte doneToken)
        {
            using (NpgsqlCommand cmd = Command(sql, args))
            using (NpgsqlDataReader rd = cmd.ExecuteReader())
            {
                do
                {
                    if (rd.FieldCount > 0)
                    {
                        ResultSet rs = ReadSet(rd);
                        SendSet(rs, doneToken);
                    }
                    else if (rd.RecordsAffected >= 0)
                        w.Done(doneToken, TdsWriter.DoneMore | TdsWriter.DoneCount, 0xC3, rd.RecordsAffected);
                    else
                        w.Done(doneToken, TdsWriter.DoneMore, 0, 0);
                }
                while (rd.NextResult());
            }
        }

        #endregion

        #region RPC

        private void Rpc(byte[] data)
        {
            TdsReader r = new TdsReader(data, 0);
            r.SkipAllHeaders();
            string name;
            int len = r.UShort();
            if (len == 0xFFFF)
            {
                int id = r.UShort();
                // Only procedure id 10 (sp_executesql) is recognized. Other well-known ids that
                // SQL Server accepts, such as those of sp_prepare or sp_prepexec, turn into a name
                // that no function matches and end in error 2812.
                name = id == 10 ? "sp_executesql" : "procid " + id;
            }
            else name = r.Chars(len);
            r.UShort();                                          // option flags
            List<ProcArg> args = new List<ProcArg>();
            try
            {
                while (r.More)
                {
                    ProcArg a = new ProcArg();
                    a.Name = r.BVarChar();
                    if (a.Name.Length == 0) a.Name = null;
                    a.Output = (r.Byte() & 0x01) != 0;
                    a.Type = TdsType.ReadInfo(r);
                    a.Value = a.Type.ReadValue(r);
                    args.Add(a);
                }
            }
            catch (Exception ex)
            {
                Fail(ex);
                w.Done(TdsWriter.DoneProcToken, TdsWriter.DoneError, 0, 0);
                return;
            }
            string bare = Bare(name);
            if (fmtOnly) w.Done(TdsWriter.DoneProcToken, 0, 0, 0);                // SET FMTONLY ON: nothing is run
            else if (bare.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) ExecuteSql(args);
            else CallProcedure(bare, args, true);
        }

        /// <summary>sp_executesql: statement, parameter declarations, then the named values.</summary>
        private void ExecuteSql(List<ProcArg> args)
        {
            string sql = args.Count > 0 ? Convert.ToString(args[0].Value, CultureInfo.InvariantCulture) : "";
            Dictionary<string, string> values = new Dictionary<string, string>();
            for (int i = 2; i < args.Count; i++)
                if (args[i].Name != null) values["@" + args[i].Bare.ToLowerInvariant()] = TdsType.ToPgText(args[i].Value);
            bool ok = RunText(sql, values, TdsWriter.DoneInProcToken);
            if (ok)
            {
                w.ReturnStatus(0);
                for (int i = 2; i < args.Count; i++)
                    if (args[i].Output) ReturnValue(i, args[i], args[i].Value);
            }
            w.Done(TdsWriter.DoneProcToken, ok ? (ushort)0 : TdsWriter.DoneError, 0, 0);
        }

        /// <summary>Calls the PostgreSQL function of that name (found case-insensitively) in named notation with
        /// unknown-typed text values; refcursor columns become result sets, other OUT columns output values.</summary>
        private bool CallProcedure(string name, List<ProcArg> args, bool rpc)
        {
            byte doneToken = rpc ? TdsWriter.DoneInProcToken : TdsWriter.DoneToken;
            Dictionary<string, object> outputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            try
            {
                StringBuilder sql = new StringBuilder();
                List<string> values = new List<string>();
                bool anyOutput = false, first = true;
                foreach (ProcArg a in args)
                {
                    if (a.Output && a.Name != null) { anyOutput = true; continue; }
                    if (!first) sql.Append(", ");
                    first = false;
                    if (a.Name != null) sql.Append('"').Append(a.Bare.ToLowerInvariant()).Append("\" => ");
                    values.Add(TdsType.ToPgText(a.Value));
                    sql.Append('$').Append(values.Count);
                }
                sql.Append(')');
                Guarded(delegate
                {
                    string fn = FindFunction(Bare(name));
                    sql.Insert(0, "select * from \"" + fn.Replace("\"", "\"\"") + "\"(");
                    if (trace) Console.WriteLine("tds call: " + sql + " [" + string.Join(", ", values) + "]");
                    ResultSet call;
                    using (NpgsqlCommand cmd = Command(sql.ToString(), values))
                    using (NpgsqlDataReader rd = cmd.ExecuteReader())
                        call = ReadSet(rd);
                    List<int> cursors = new List<int>();
                    for (int i = 0; i < call.PgTypes.Count; i++)
                        if (call.PgTypes[i] == "refcursor") cursors.Add(i);
                    foreach (object[] row in call.Rows)
                        foreach (int c in cursors)
                        {
                            if (row[c] == null) continue;
                            string cursor = "\"" + ((string)row[c]).Replace("\"", "\"\"") + "\"";
                            RunStatement("fetch all from " + cursor, null, doneToken);
                            using (NpgsqlCommand close = Command("close " + cursor, null)) close.ExecuteNonQuery();
                        }
                    bool isVoid = call.PgTypes.Count == 1 && call.PgTypes[0] == "void";
                    if (cursors.Count == 0 && !anyOutput && !isVoid) SendSet(call, doneToken);
                    if (call.Rows.Count > 0)
                        for (int i = 0; i < call.Names.Count; i++)
                            if (!cursors.Contains(i)) outputs[call.Names[i]] = call.Rows[0][i];
                }, true);
            }
            catch (Exception ex)
            {
                Fail(ex);
                if (rpc) w.Done(TdsWriter.DoneProcToken, TdsWriter.DoneError, 0, 0);
                return false;
            }
            if (rpc)
            {
                // The return status is always 0, where SQL Server would send the value of the
                // procedure's RETURN statement.
                w.ReturnStatus(0);
                for (int i = 0; i < args.Count; i++)
                {
                    ProcArg a = args[i];
                    if (!a.Output || a.Name == null) continue;
                    object v;
                    ReturnValue(i, a, outputs.TryGetValue(a.Bare, out v) ? v : a.Value);
                }
                w.Done(TdsWriter.DoneProcToken, 0, 0, 0);
            }
            return true;
        }

        private void ReturnValue(int ordinal, ProcArg a, object value)
        {
            TdsType t = a.Type.ForOutput(value);
            try
            {
                TdsWriter probe = new TdsWriter();
                t.WriteValue(probe, value);
            }
            catch (Exception)
            {
                // An output value that the declared type cannot carry is sent as NVARCHAR(MAX)
                // text, where SQL Server would always answer in the parameter's declared type.
                t = new TdsType { Type = TdsType.NVarChar, Size = 0xFFFF };   // not convertible: answered as text
            }
            w.ReturnValue((ushort)ordinal, a.Name, t, value);
        }

        /// <summary>The function's real name: exact match first, else case-insensitive.</summary>
        private string FindFunction(string name)
        {
            using (NpgsqlCommand cmd = Command("select proname::text from pg_proc where lower(proname) = lower($1) and pg_function_is_visible(oid) order by proname = $1 desc limit 1", new List<string> { name }))
            {
                object found = cmd.ExecuteScalar();
                if (found == null) throw new TdsError(2812, "Could not find stored procedure '" + name + "'.");
                return (string)found;
            }
        }

        /// <summary>dbo.Name( in a statement: the quoted real name when a function matches, else Name as written.</summary>
        private string FunctionName(string name)
        {
            try
            {
                return "\"" + FindFunction(name).Replace("\"", "\"\"") + "\"";
            }
            catch (TdsError)
            {
                return name;
            }
        }

        private static string Bare(string name)
        {
            List<Tok> t = TSql.Sig(TSql.Tokenize(name.Trim()));
            Tok last = t.Count == 0 ? new Tok(TokKind.Word, name) : t[t.Count - 1];
            return last.Kind == TokKind.Bracket || last.Kind == TokKind.Quoted ? last.Text.Substring(1, last.Text.Length - 2) : last.Text;
        }

        #endregion

        #region Transactions

        private void TransactionManager(byte[] data)
        {
            TdsReader r = new TdsReader(data, 0);
            r.SkipAllHeaders();
            int request = r.UShort();
            try
            {
                switch (request)
                {
                    case 5: BeginUserTx(); break;                          // TM_BEGIN_XACT
                    case 7: EndUserTx(true, true); break;                  // TM_COMMIT_XACT
                    case 8:                                                // TM_ROLLBACK_XACT (to a savepoint when named)
                        r.Byte();
                        string save = r.BVarChar();
                        if (save.Length > 0 && userTx != null) Execute("rollback to savepoint \"" + save.Replace("\"", "\"\"") + "\"");
                        else EndUserTx(false, true);
                        break;
                    case 9:                                                // TM_SAVE_XACT
                        string name = r.BVarChar();
                        if (userTx != null) Execute("savepoint \"" + name.Replace("\"", "\"\"") + "\"");
                        break;
                    default:
                        throw new TdsError(50000, "Distributed transactions are not supported by the stand-in.");
                }
                w.Done(TdsWriter.DoneToken, 0, 0, 0);
            }
            catch (Exception ex)
            {
                Fail(ex);
                w.Done(TdsWriter.DoneToken, TdsWriter.DoneError, 0, 0);
            }
        }

        private void BeginUserTx()
        {
            if (txDepth++ > 0) return;
            userTx = pg.BeginTransaction();
            w.EnvChange(8, BitConverter.GetBytes(++txId), new byte[0]);
        }

        private void EndUserTx(bool commit, bool whole)
        {
            if (commit && !whole && --txDepth > 0) return;
            txDepth = 0;
            if (userTx == null) return;
            NpgsqlTransaction tx = userTx;
            userTx = null;
            if (commit) tx.Commit();
            else tx.Rollback();
            tx.Dispose();
            w.EnvChange((byte)(commit ? 9 : 10), new byte[0], BitConverter.GetBytes(txId));
        }

        /// <summary>Runs work so that a failure leaves the connection usable: inside the client's transaction under
        /// a savepoint, otherwise (when <paramref name="needsTx"/>, e.g. for refcursors) in a transaction of its own.</summary>
        private void Guarded(Action work, bool needsTx = false)
        {
            if (userTx != null)
            {
                Execute("savepoint tds_stmt");
                try { work(); }
                catch
                {
                    Execute("rollback to savepoint tds_stmt");
                    throw;
                }
                Execute("release savepoint tds_stmt");
            }
            else if (needsTx)
            {
                using (NpgsqlTransaction tx = pg.BeginTransaction())
                {
                    work();
                    tx.Commit();
                }
            }
            else work();
        }

        #endregion

        #region PostgreSQL

        private NpgsqlCommand Command(string sql, List<string> args)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, pg);
            cmd.CommandTimeout = 0;
            running = cmd;
            if (args != null)
                foreach (string a in args)
                    cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = (object)a ?? DBNull.Value });
            return cmd;
        }

        private void Execute(string sql)
        {
            using (NpgsqlCommand cmd = Command(sql, null)) cmd.ExecuteNonQuery();
        }

        /// <summary>Buffers the current result; chooses NVARCHAR(4000) or NVARCHAR(MAX), decimal scale, etc.</summary>
        private static ResultSet ReadSet(NpgsqlDataReader rd)
        {
            ResultSet rs = new ResultSet();
            for (int i = 0; i < rd.FieldCount; i++)
            {
                string n = rd.GetName(i);
                rs.Names.Add(n == "?column?" ? "" : n);
                rs.PgTypes.Add(rd.GetDataTypeName(i));
                rs.Types.Add(rs.PgTypes[i] == "void" ? new TdsType { Type = TdsType.NVarChar, Size = 8000 } : TdsType.ForClr(rd.GetFieldType(i)));
            }
            while (rd.Read())
            {
                object[] row = new object[rd.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    TdsType t = rs.Types[i];
                    if (rs.PgTypes[i] == "void" || rd.IsDBNull(i)) continue;
                    object v = rd.GetValue(i);
                    if (t.Type == TdsType.NVarChar)
                    {
                        string s = TdsType.ToText(v);
                        // Column metadata follows the data rather than any declared type. A text
                        // column becomes NVARCHAR(MAX) once any value exceeds 4000 characters,
                        // binary becomes VARBINARY(MAX) past 8000 bytes, and the decimal scale is
                        // the largest scale seen, capped at 28. SQL Server reports each column's
                        // declared type instead.
                        if (s.Length > 4000) t.Size = 0xFFFF;
                        v = s;
                    }
                    else if (t.Type == TdsType.BigVarBin && ((byte[])v).Length > 8000) t.Size = 0xFFFF;
                    else if (t.Type == TdsType.DecimalN)
                        t.Scale = (byte)Math.Min(28, Math.Max(t.Scale, (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF));
                    row[i] = v;
                }
                rs.Rows.Add(row);
            }
            return rs;
        }

        private void SendSet(ResultSet rs, byte doneToken)
        {
            w.ColMetadata(rs.Names, rs.Types);
            foreach (object[] row in rs.Rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < row.Length; i++) rs.Types[i].WriteValue(w, row[i]);
            }
            w.Done(doneToken, TdsWriter.DoneMore | TdsWriter.DoneCount, 0xC1, rs.Rows.Count);
        }

        /// <summary>Answers an exception as an ERROR token (severity 16) with PostgreSQL's message.</summary>
        private void Fail(Exception ex)
        {
            if (ex is AggregateException && ex.InnerException != null) ex = ex.InnerException;
            PostgresException pe = ex as PostgresException;
            TdsError te = ex as TdsError;
            string message = pe != null ? pe.MessageText : ex.Message;
            if (trace || pe == null && te == null) Console.Error.WriteLine("tds error: " + ex.Message);
            // Errors from PostgreSQL all carry number 50000 and severity 16 with PostgreSQL's
            // message text, whereas SQL Server gives each error its own number, such as 2627 for a
            // duplicate key.
            w.Error(te != null ? te.Number : 50000, 16, message);
        }

        #endregion
    }

    /// <summary>An error with a SQL Server error number.</summary>
    internal sealed class TdsError : Exception
    {
        public readonly int Number;
        public TdsError(int number, string message) : base(message) { Number = number; }
    }
}
