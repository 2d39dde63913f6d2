// Stand-in for Microsoft SQL Server, for running FedrampService on machines that can't have it.
// It is not SQL Server: it speaks the part of TDS 7.4 that Mono's SqlClient uses (prelogin without
// TLS, login, SQL batches, sp_executesql RPCs) and runs each statement in a SQLite file after the few
// rewrites that T-SQL needs there.
// Usage: dotnet run --project stubs/SqlServer -- <web root> <database file>
// It listens on 127.0.0.1 at the port that <web root>/system.ini's db.connection.string names and,
// when the database file is new, runs <web root>/App_Data/FedrampService.sql into it.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

string root = args[0];
string connectionString = "Data Source=" + args[1];
string setting = File.ReadAllLines(Path.Combine(root, "system.ini")).First(line => line.StartsWith("db.connection.string="));
int port = int.Parse(Regex.Match(setting, @"Data Source=[^,;]*,(\d+)", RegexOptions.IgnoreCase).Groups[1].Value);
if (!File.Exists(args[1]))
{
    using var db = new SqliteConnection(connectionString);
    db.Open();
    using var create = db.CreateCommand();
    create.CommandText = "PRAGMA journal_mode=WAL;" + Tds.Rewrite(File.ReadAllText(Path.Combine(root, "App_Data", "FedrampService.sql")));
    create.ExecuteNonQuery();
}
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, database {args[1]}");
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() => Tds.Serve(client, connectionString)) { IsBackground = true }.Start();
}

static class Tds
{
    const int PacketSize = 8000;
    static readonly byte[] Prelogin = [0, 0, 0x0B, 0, 6, 1, 0, 0x11, 0, 1, 0xFF, 0x0F, 0, 7, 0xD0, 0, 0, 2];
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);

    /// <summary>T-SQL to SQLite: drops what SQLite lacks, and keeps SQL Server's case-insensitive text.</summary>
    public static string Rewrite(string sql)
    {
        sql = Regex.Replace(sql, @"\bdbo\.|WITH\s*\(\s*NOLOCK\s*\)|\(MAX\)", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bN'", "'");
        sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)(\s+PRIMARY\s+KEY)?", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
        // SQLite's NOCASE folds only the ASCII letters A–Z, so "É" and "é" still differ here,
        // unlike SQL Server's usual case-insensitive collations.
        return Regex.Replace(sql, @"\bNVARCHAR(\(\d+\))?", "$0 COLLATE NOCASE", RegexOptions.IgnoreCase);
    }

    public static void Serve(TcpClient client, string connectionString)
    {
        using var connection = client;
        using var db = new SqliteConnection(connectionString);
        db.Open();
        NetworkStream stream = client.GetStream();
        try
        {
            while (true)
            {
                byte[] message = Read(stream, out int type);
                if (message == null) return;
                int headers = type == 0x01 || type == 0x03 ? BitConverter.ToInt32(message, 0) : 0;
                Send(stream, type switch
                {
                    0x12 => Prelogin,
                    0x10 => Login(message),
                    0x01 => Execute(db, Encoding.Unicode.GetString(message, headers, message.Length - headers), [], false),
                    0x03 => Rpc(db, message, headers),
                    _ => Done(0xFD, 0x20, 0, 0),
                });
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("connection closed: " + e.Message);
        }
    }

    /// <summary>One message: the bodies of its packets up to the one marked last; null at the end of the stream.</summary>
    static byte[] Read(Stream stream, out int type)
    {
        var message = new MemoryStream();
        byte[] header = new byte[8];
        do
        {
            try
            {
                stream.ReadExactly(header);
            }
            catch (EndOfStreamException)
            {
                type = 0;
                return null;
            }
            type = header[0];
            byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        } while ((header[1] & 1) == 0);
        return message.ToArray();
    }

    /// <summary>A tabular result, split into packets of at most the packet size.</summary>
    static void Send(Stream stream, byte[] data)
    {
        byte id = 1;
        for (int start = 0; start < data.Length; start += PacketSize - 8)
        {
            int length = Math.Min(PacketSize - 8, data.Length - start);
            byte last = (byte)(start + length == data.Length ? 1 : 0);
            stream.Write([4, last, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0]);
            stream.Write(data, start, length);
        }
    }

    /// <summary>
    /// Accepts every login. The user name and password are never read, and any database name is
    /// switched to, all backed by the one SQLite file. SQL Server checks the credentials and
    /// rejects an unknown database.
    /// </summary>
    static byte[] Login(byte[] message)
    {
        string database = Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 68), 2 * BitConverter.ToUInt16(message, 70));
        byte[] change = [1, .. BVarChar(database), .. BVarChar("master")];
        byte[] name = BVarChar("Microsoft SQL Server");
        return [0xE3, (byte)change.Length, 0, .. change,
            0xE3, 8, 0, 7, 5, .. Collation, 0,
            0xAD, (byte)(9 + name.Length), 0, 1, 0x74, 0, 0, 4, .. name, 0x0F, 0, 7, 0xD0,
            .. Done(0xFD, 0, 0, 0)];
    }

    /// <summary>An sp_executesql call: @stmt, @params, then the parameters that the statement names.</summary>
    static byte[] Rpc(SqliteConnection db, byte[] m, int p)
    {
        p += BitConverter.ToUInt16(m, p) == 0xFFFF ? 4 : 2 + 2 * BitConverter.ToUInt16(m, p);
        p += 2;
        var values = new List<(string Name, object Value)>();
        while (p < m.Length)
        {
            string name = Encoding.Unicode.GetString(m, p + 1, 2 * m[p]);
            p += 2 + 2 * m[p];
            byte type = m[p++];
            object value = DBNull.Value;
            if (type == 0xE7 && BitConverter.ToUInt16(m, p) == 0xFFFF)
            {
                p += 7;
                bool isNull = BitConverter.ToInt64(m, p) == -1;
                p += 8;
                var text = new MemoryStream();
                for (int chunk; !isNull && (chunk = BitConverter.ToInt32(m, p)) != 0; p += chunk)
                {
                    p += 4;
                    text.Write(m, p, chunk);
                }
                if (!isNull)
                {
                    p += 4;
                    value = Encoding.Unicode.GetString(text.ToArray());
                }
            }
            else if (type == 0xE7)
            {
                int length = BitConverter.ToUInt16(m, p + 7);
                p += 9;
                if (length != 0xFFFF)
                {
                    value = Encoding.Unicode.GetString(m, p, length);
                    p += length;
                }
            }
            else if (type == 0x26 || type == 0x6F)
            {
                int length = m[p + 1];
                p += 2;
                if (length == 4 && type == 0x26) value = BitConverter.ToInt32(m, p);
                else if (length == 8 && type == 0x26) value = BitConverter.ToInt64(m, p);
                else if (length == 8) value = Epoch.AddDays(BitConverter.ToInt32(m, p)).AddTicks(BitConverter.ToUInt32(m, p + 4) * TimeSpan.TicksPerSecond / 300).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                p += length;
            }
            else
            {
                // A parameter of any other type throws outside Execute's try. Serve then closes
                // the connection, where SQL Server would send an error back.
                throw new NotSupportedException($"parameter type 0x{type:X2}");
            }
            values.Add((name, value));
        }
        // The first parameter is run as the statement whatever procedure the call names. The name
        // or id skipped above is never checked.
        return Execute(db, (string)values[0].Value, values.Skip(2).ToList(), true);
    }

    /// <summary>Runs the statement; its rows go out with typed INT, DATETIME and NVARCHAR columns, a SQLite error as a SQL Server error.</summary>
    static byte[] Execute(SqliteConnection db, string sql, List<(string Name, object Value)> parameters, bool rpc)
    {
        var output = new MemoryStream();
        var w = new BinaryWriter(output);
        ushort status = 0x10, command = 0xC1;
        long count;
        try
        {
            using SqliteCommand sqlite = db.CreateCommand();
            sqlite.CommandText = Rewrite(sql);
            foreach (var (name, value) in parameters) sqlite.Parameters.AddWithValue(name, value);
            using SqliteDataReader reader = sqlite.ExecuteReader();
            if (reader.FieldCount == 0)
            {
                count = reader.RecordsAffected;
                command = 0xC5;
            }
            else
            {
                // Columns go out only as int, datetime or text, chosen by their declared SQLite
                // type. An integer beyond int range is sent as NULL, and REAL values are sent as
                // text.
                char[] kinds = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetDataTypeName(i).ToUpperInvariant())
                    .Select(name => name.Contains("INT") ? 'i' : name.Contains("DATE") ? 'd' : 's').ToArray();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                w.Write((byte)0x81);
                w.Write((ushort)kinds.Length);
                for (int i = 0; i < kinds.Length; i++)
                {
                    w.Write(0);
                    w.Write((ushort)1);
                    w.Write(kinds[i] == 'i' ? [0x26, 4] : kinds[i] == 'd' ? [0x6F, 8] : [0xE7, 0x40, 0x1F, .. Collation]);
                    w.Write(BVarChar(reader.GetName(i)));
                }
                foreach (object[] row in rows)
                {
                    w.Write((byte)0xD1);
                    for (int i = 0; i < kinds.Length; i++) WriteValue(w, kinds[i], row[i] is DBNull ? null : Convert.ToString(row[i], CultureInfo.InvariantCulture));
                }
                count = rows.Count;
            }
        }
        catch (Exception e)
        {
            byte[] text = Encoding.Unicode.GetBytes(e.Message);
            byte[] server = BVarChar("stand-in");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + 1 + 4));
            // Every failure carries error number 50000 and severity 16, so SqlException.Number
            // never shows the number SQL Server would give.
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)(text.Length / 2));
            w.Write(text);
            w.Write(server);
            w.Write((byte)0);
            w.Write(1);
            status = 0x02;
            count = 0;
        }
        w.Write(rpc ? Done(0xFF, (ushort)(status | 1), command, count) : Done(0xFD, status, command, count));
        if (rpc)
        {
            w.Write([0x79, 0, 0, 0, 0]);
            w.Write(Done(0xFE, 0, 0, 0));
        }
        return output.ToArray();
    }

    /// <summary>One column value; NULL for a null or a value that doesn't fit the column's type.</summary>
    static void WriteValue(BinaryWriter w, char kind, string value)
    {
        if (kind == 'i' && int.TryParse(value, out int number))
        {
            w.Write((byte)4);
            w.Write(number);
        }
        else if (kind == 'd' && (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time) || DateTime.TryParse(value, out time)))
        {
            w.Write((byte)8);
            w.Write((time.Date - Epoch).Days);
            w.Write((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
        }
        else if (kind == 's' && value != null)
        {
            byte[] text = Encoding.Unicode.GetBytes(value);
            w.Write((ushort)text.Length);
            w.Write(text);
        }
        else
        {
            w.Write(kind == 's' ? [0xFF, 0xFF] : [0]);
        }
    }

    static byte[] BVarChar(string text) => [(byte)text.Length, .. Encoding.Unicode.GetBytes(text)];

    static byte[] Done(byte token, ushort status, ushort command, long count) =>
        [token, (byte)status, (byte)(status >> 8), (byte)command, (byte)(command >> 8), .. BitConverter.GetBytes(count)];
}
