// Stand-in for the e-shop's SQL Server, which these machines lack: a TCP listener on 127.0.0.1 that
// speaks enough of the TDS protocol for Mono's System.Data.SqlClient (Encrypt=false) and runs what
// it receives in an in-memory SQLite database, fresh at each start. database.sql holds its tables
// and procedures; SQL files named on the command line are run after it (seed rows).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Database db = new Database();
            db.Load(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["database"])));
            foreach (string seed in args)
                db.Load(File.ReadAllText(seed));
            TcpListener listener = new TcpListener(IPAddress.Parse(ConfigurationManager.AppSettings["address"]), int.Parse(ConfigurationManager.AppSettings["port"]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on {0}", listener.LocalEndpoint);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client, db).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>One statement's outcome: a result set (Names, Rows) or a count of changed rows.</summary>
    public class Result
    {
        public string[] Names;
        public List<object[]> Rows = new List<object[]>();
        public int Affected;
    }

    /// <summary>The SQLite database with the procedures defined for it.</summary>
    public class Database
    {
        private readonly SqliteConnection _cn = new SqliteConnection("Data Source=:memory:");
        private readonly Dictionary<string, KeyValuePair<string[], string>> _procedures = new Dictionary<string, KeyValuePair<string[], string>>(StringComparer.OrdinalIgnoreCase);

        public Database()
        {
            _cn.Open();
        }

        /// <summary>
        /// Runs a script of chunks separated by lines "go"; a chunk "create procedure NAME @a, @b as
        /// BODY" defines a procedure whose BODY runs with the arguments bound in order.
        /// </summary>
        public void Load(string script)
        {
            script = Regex.Replace(script, @"^\s*--.*$", "", RegexOptions.Multiline);
            foreach (string chunk in Regex.Split(script, @"^\s*go\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                Match m = Regex.Match(chunk, @"^\s*create\s+procedure\s+(\w+)(.*?)\bas\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    List<string> names = new List<string>();
                    foreach (Match p in Regex.Matches(m.Groups[2].Value, @"@\w+"))
                        names.Add(p.Value);
                    _procedures[m.Groups[1].Value] = new KeyValuePair<string[], string>(names.ToArray(), m.Groups[3].Value);
                }
                else if (chunk.Trim().Length > 0)
                {
                    Run(chunk, new Dictionary<string, object>());
                }
            }
        }

        /// <summary>
        /// Runs a batch: a procedure call ("[EXEC] name arg, ..." with literals or @parameters) or
        /// any other SQL text with its named parameters.
        /// </summary>
        public List<Result> Run(string sql, Dictionary<string, object> parameters)
        {
            // This lock makes every session's batches run one at a time on one shared SQLite
            // connection, unlike SQL Server, which runs sessions side by side. The text goes to
            // SQLite as it is, so T-SQL that SQLite does not accept fails here.
            lock (this)
            {
                Match call = Regex.Match(sql, @"^\s*(?:exec(?:ute)?\s+)?(\w+)(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                KeyValuePair<string[], string> procedure;
                if (!call.Success || !_procedures.TryGetValue(call.Groups[1].Value, out procedure))
                    return Execute(sql, parameters);
                List<object> args = Arguments(call.Groups[2].Value, parameters);
                Dictionary<string, object> bound = new Dictionary<string, object>();
                for (int i = 0; i < procedure.Key.Length; i++)
                    bound[procedure.Key[i]] = i < args.Count ? args[i] : DBNull.Value;
                return Execute(procedure.Value, bound);
            }
        }

        /// <summary>Reads 'text', N'text', numbers and @names, separated by commas.</summary>
        private static List<object> Arguments(string text, Dictionary<string, object> parameters)
        {
            List<object> args = new List<object>();
            foreach (Match m in Regex.Matches(text, @"N?'((?:[^']|'')*)'|@\w+|[^,\s]+"))
            {
                if (m.Groups[1].Success)
                    args.Add(m.Groups[1].Value.Replace("''", "'"));
                else if (m.Value.StartsWith("@"))
                    args.Add(parameters.ContainsKey(m.Value) ? parameters[m.Value] : DBNull.Value);
                else
                {
                    long number;
                    args.Add(long.TryParse(m.Value, out number) ? (object)number : m.Value);
                }
            }
            return args;
        }

        private List<Result> Execute(string sql, Dictionary<string, object> parameters)
        {
            List<Result> results = new List<Result>();
            foreach (Match statement in Regex.Matches(sql, @"(?:'(?:[^']|'')*'|[^;'])+"))
            {
                if (statement.Value.Trim().Length == 0)
                    continue;
                using (SqliteCommand cmd = new SqliteCommand(statement.Value, _cn))
                {
                    foreach (KeyValuePair<string, object> p in parameters)
                        if (Regex.IsMatch(statement.Value, Regex.Escape(p.Key) + @"\b"))
                            cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        Result result = new Result();
                        if (reader.FieldCount > 0)
                        {
                            result.Names = new string[reader.FieldCount];
                            for (int i = 0; i < reader.FieldCount; i++)
                                result.Names[i] = reader.GetName(i);
                            while (reader.Read())
                            {
                                object[] row = new object[reader.FieldCount];
                                reader.GetValues(row);
                                result.Rows.Add(row);
                            }
                        }
                        else
                        {
                            result.Affected = reader.RecordsAffected;
                        }
                        results.Add(result);
                    }
                }
            }
            return results;
        }
    }

    /// <summary>One client connection: reads TDS messages and answers each.</summary>
    public class Session
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly Database _db;

        public Session(TcpClient client, Database db)
        {
            _client = client;
            _stream = client.GetStream();
            _db = db;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                    Handle(type, message);
            }
            catch (IOException)
            {
            }
            finally
            {
                _client.Close();
            }
        }

        private byte[] ReadMessage(out byte type)
        {
            MemoryStream payload = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(header))
                    return null;
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(body))
                    return null;
                payload.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            return payload.ToArray();
        }

        private bool ReadExactly(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = _stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        private void Handle(byte type, byte[] message)
        {
            Tokens reply = new Tokens();
            switch (type)
            {
                case 0x12: // PRELOGIN: no encryption
                    // This reply is fixed and ignores what the client's PRELOGIN asked for, unlike
                    // SQL Server, which answers from the client's options and its own settings.
                    byte[] prelogin = { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 };
                    Send(prelogin);
                    return;
                // Unlike SQL Server, nothing in the login is checked. The reply carries only a
                // collation change and the acknowledgement, with no database, language or packet
                // size change.
                case 0x10: // LOGIN7: accepted as it is
                    reply.EnvChangeCollation(Collation);
                    reply.LoginAck();
                    reply.Done(0, 0, 0);
                    break;
                case 0x06: // ATTENTION
                    reply.Done(0x20, 0, 0);
                    break;
                case 0x01: // SQL batch: ALL_HEADERS, then the text
                    int headers = BitConverter.ToInt32(message, 0);
                    Answer(reply, Encoding.Unicode.GetString(message, headers, message.Length - headers), new Dictionary<string, object>());
                    break;
                case 0x03: // RPC: sp_executesql or a named procedure
                    Rpc(reply, message);
                    break;
                // Other message types, such as transaction manager requests, get an empty DONE and
                // no action, unlike SQL Server, which carries them out.
                default:
                    reply.Done(0, 0, 0);
                    break;
            }
            Send(reply.ToArray());
        }

        private void Rpc(Tokens reply, byte[] m)
        {
            int pos = BitConverter.ToInt32(m, 0);
            int nameLength = BitConverter.ToUInt16(m, pos);
            pos += 2;
            string procedure = null;
            // A call by procedure id is treated as sp_executesql whatever id was sent, unlike SQL
            // Server, which also serves ids such as sp_prepare and sp_execute.
            if (nameLength == 0xFFFF)
                pos += 2;
            else
            {
                procedure = Encoding.Unicode.GetString(m, pos, nameLength * 2);
                pos += nameLength * 2;
            }
            pos += 2;
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
            while (pos < m.Length)
            {
                int n = m[pos++];
                string name = Encoding.Unicode.GetString(m, pos, n * 2);
                // The status byte after each name is skipped, so output parameters get no value
                // back, unlike SQL Server, which returns them after the call.
                pos += n * 2 + 1;
                values.Add(new KeyValuePair<string, object>(name, Value(m, ref pos)));
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (procedure != null)
            {
                // A procedure called by name: its arguments in order, as @p0, @p1, ...
                StringBuilder call = new StringBuilder(procedure);
                for (int i = 0; i < values.Count; i++)
                {
                    parameters["@p" + i] = values[i].Value;
                    call.Append(i == 0 ? " @p" : ",@p").Append(i);
                }
                Answer(reply, call.ToString(), parameters);
                return;
            }
            // The declaration string in the second value is ignored, so values keep the types they
            // were sent with, whereas SQL Server converts them to the declared types.
            for (int i = 2; i < values.Count; i++)
                parameters[values[i].Key] = values[i].Value;
            Answer(reply, (string)values[0].Value, parameters);
        }

        /// <summary>Reads one RPC parameter value after its type byte.</summary>
        private static object Value(byte[] m, ref int pos)
        {
            byte type = m[pos++];
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: // INTN, BITN, FLTN, DATETIMEN, GUID
                    pos++;
                    int length = m[pos++];
                    byte[] v = new byte[length];
                    Array.Copy(m, pos, v, 0, length);
                    pos += length;
                    if (length == 0)
                        return DBNull.Value;
                    if (type == 0x68)
                        return v[0] != 0;
                    if (type == 0x24)
                        return new Guid(v);
                    if (type == 0x6D)
                        return length == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                    if (type == 0x6F)
                        return length == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2))
                            : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(v, 4) * (TimeSpan.TicksPerSecond / 300.0)));
                    return length == 1 ? v[0] : length == 2 ? BitConverter.ToInt16(v, 0) : length == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: // (N)VARCHAR, (N)CHAR, VARBINARY, BINARY
                    int max = BitConverter.ToUInt16(m, pos);
                    pos += 2;
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text)
                        pos += 5;
                    byte[] data;
                    if (max == 0xFFFF)
                        data = Plp(m, ref pos);
                    else
                    {
                        int size = BitConverter.ToUInt16(m, pos);
                        pos += 2;
                        data = size == 0xFFFF ? null : Slice(m, ref pos, size);
                    }
                    return Decode(type, data, text);
                case 0x63: case 0x23: case 0x22: // NTEXT, TEXT, IMAGE
                    pos += 4;
                    if (type != 0x22)
                        pos += 5;
                    int count = BitConverter.ToInt32(m, pos);
                    pos += 4;
                    return Decode(type, count < 0 ? null : Slice(m, ref pos, count), type != 0x22);
                default:
                    // Parameter types not handled above, such as decimal, money, date or time,
                    // stop here, unlike SQL Server, which accepts them.
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            }
        }

        private static object Decode(byte type, byte[] data, bool text)
        {
            if (data == null)
                return DBNull.Value;
            if (!text)
                return data;
            return type == 0xE7 || type == 0xEF || type == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.UTF8.GetString(data);
        }

        private static byte[] Slice(byte[] m, ref int pos, int count)
        {
            byte[] data = new byte[count];
            Array.Copy(m, pos, data, 0, count);
            pos += count;
            return data;
        }

        private static byte[] Plp(byte[] m, ref int pos)
        {
            ulong total = BitConverter.ToUInt64(m, pos);
            pos += 8;
            if (total == ulong.MaxValue)
                return null;
            MemoryStream data = new MemoryStream();
            for (int chunk; (chunk = BitConverter.ToInt32(m, pos)) != 0; pos += chunk)
            {
                pos += 4;
                data.Write(m, pos, chunk);
            }
            pos += 4;
            return data.ToArray();
        }

        private void Answer(Tokens reply, string sql, Dictionary<string, object> parameters)
        {
            List<Result> results;
            try
            {
                results = _db.Run(sql, parameters);
            }
            catch (Exception e)
            {
                // Each failure gets the same error number, state and class, with SQLite's message,
                // unlike SQL Server, whose numbers tell errors apart.
                reply.Error(e.Message);
                reply.Done(0x02, 0, 0);
                return;
            }
            for (int i = 0; i < results.Count; i++)
            {
                ushort status = (ushort)(i == results.Count - 1 ? 0x10 : 0x11);
                if (results[i].Names != null)
                {
                    reply.ResultSet(results[i]);
                    reply.Done(status, 0xC1, results[i].Rows.Count);
                }
                else
                {
                    reply.Done(status, 0xC3, results[i].Affected);
                }
            }
            if (results.Count == 0)
                reply.Done(0, 0, 0);
        }

        private void Send(byte[] payload)
        {
            // Replies are cut into packets of this fixed size whatever packet size the client
            // asked for at login, unlike SQL Server, which uses the negotiated size.
            const int size = 4088;
            byte id = 1;
            for (int offset = 0; offset < payload.Length || offset == 0; offset += size, id++)
            {
                int length = Math.Min(size, payload.Length - offset);
                bool last = offset + length >= payload.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = id;
                Array.Copy(payload, offset, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
                if (last)
                    break;
            }
        }
    }

    /// <summary>Writes the tokens of a TDS reply.</summary>
    public class Tokens
    {
        private readonly MemoryStream _data = new MemoryStream();
        private readonly BinaryWriter _w;

        public Tokens()
        {
            _w = new BinaryWriter(_data, Encoding.Unicode);
        }

        public byte[] ToArray()
        {
            _w.Flush();
            return _data.ToArray();
        }

        private void BVarchar(string s)
        {
            _w.Write((byte)s.Length);
            _w.Write(Encoding.Unicode.GetBytes(s));
        }

        public void EnvChangeCollation(byte[] collation)
        {
            _w.Write((byte)0xE3);
            _w.Write((ushort)(3 + collation.Length));
            _w.Write((byte)7);
            _w.Write((byte)collation.Length);
            _w.Write(collation);
            _w.Write((byte)0);
        }

        public void LoginAck()
        {
            const string name = "SQL Server stand-in";
            _w.Write((byte)0xAD);
            _w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
            _w.Write((byte)1);
            _w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarchar(name);
            _w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        }

        public void Done(ushort status, ushort command, long count)
        {
            _w.Write((byte)0xFD);
            _w.Write(status);
            _w.Write(command);
            _w.Write(count);
        }

        public void Error(string message)
        {
            const string server = "stand-in";
            _w.Write((byte)0xAA);
            _w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            _w.Write(50000);
            _w.Write((byte)1);
            _w.Write((byte)16);
            _w.Write((ushort)message.Length);
            _w.Write(Encoding.Unicode.GetBytes(message));
            BVarchar(server);
            BVarchar("");
            _w.Write(1);
        }

        /// <summary>COLMETADATA and ROWs; each column's type follows its first non-null value.</summary>
        public void ResultSet(Result result)
        {
            // SQLite gives no declared type here, so each column's type is guessed from its
            // values. A column that is all null, or any column of a result with no rows, is
            // described as text, where SQL Server sends the declared type.
            int columns = result.Names.Length;
            char[] kinds = new char[columns];
            for (int c = 0; c < columns; c++)
            {
                kinds[c] = 's';
                foreach (object[] row in result.Rows)
                {
                    object v = row[c];
                    if (v == null || v is DBNull)
                        continue;
                    kinds[c] = v is byte[] ? 'b' : v is DateTime ? 'd' : v is double || v is float ? 'f' : v is long || v is int || v is short || v is byte || v is bool ? 'i' : 's';
                    break;
                }
                if (kinds[c] == 'i')
                    foreach (object[] row in result.Rows)
                        if (row[c] is long && ((long)row[c] > int.MaxValue || (long)row[c] < int.MinValue))
                            kinds[c] = 'l';
            }
            _w.Write((byte)0x81);
            _w.Write((ushort)columns);
            for (int c = 0; c < columns; c++)
            {
                _w.Write(0);
                _w.Write((ushort)0x0001);
                switch (kinds[c])
                {
                    case 'i': _w.Write(new byte[] { 0x26, 4 }); break;
                    case 'l': _w.Write(new byte[] { 0x26, 8 }); break;
                    case 'f': _w.Write(new byte[] { 0x6D, 8 }); break;
                    case 'd': _w.Write(new byte[] { 0x6F, 8 }); break;
                    case 'b': _w.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
                    default: _w.Write(new byte[] { 0xE7, 0xFF, 0xFF, 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
                }
                BVarchar(result.Names[c]);
            }
            foreach (object[] row in result.Rows)
            {
                _w.Write((byte)0xD1);
                for (int c = 0; c < columns; c++)
                    Value(kinds[c], row[c]);
            }
        }

        private void Value(char kind, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (kind)
            {
                case 'i':
                case 'l':
                    if (isNull) { _w.Write((byte)0); return; }
                    long n = Convert.ToInt64(v);
                    if (kind == 'i') { _w.Write((byte)4); _w.Write((int)n); }
                    else { _w.Write((byte)8); _w.Write(n); }
                    return;
                case 'f':
                    if (isNull) { _w.Write((byte)0); return; }
                    _w.Write((byte)8);
                    _w.Write(Convert.ToDouble(v));
                    return;
                case 'd':
                    if (isNull) { _w.Write((byte)0); return; }
                    DateTime t = (DateTime)v;
                    _w.Write((byte)8);
                    _w.Write((t.Date - new DateTime(1900, 1, 1)).Days);
                    _w.Write((uint)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)));
                    return;
                default:
                    if (isNull) { _w.Write(ulong.MaxValue); return; }
                    byte[] data = kind == 'b' ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v));
                    _w.Write((ulong)data.Length);
                    if (data.Length > 0)
                    {
                        _w.Write(data.Length);
                        _w.Write(data);
                    }
                    _w.Write(0);
                    return;
            }
        }
    }
}
