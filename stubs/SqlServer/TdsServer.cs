// Stand-in for SQL Server (stubs/SqlServer): a TDS server on 127.0.0.1 over SQLite, for Back end's runs and tests.
// Start: dotnet run --project stubs/SqlServer -- <port> <user> <password> <database> [script.sql ...]
// It checks the login (user, password, database) like SQL Server (error 18456), runs the T-SQL batches and the
// parameterized sp_executesql requests through TSqlEngine, returns SQL errors as SQL errors and supports
// transaction-manager requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public static class TdsServer
{
    private static string user, password, database, file;

    public static int Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.Error.WriteLine("usage: SqlServer <port> <user> <password> <database> [script.sql ...]");
            return 2;
        }
        user = args[1];
        password = args[2];
        database = args[3];
        // The database file is deleted at every start, so nothing survives from an earlier run,
        // unlike SQL Server. Only the scripts given rebuild it.
        file = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + args[0] + ".db");
        foreach (string f in new[] { file, file + "-wal", file + "-shm" })
            File.Delete(f);
        using (TSqlEngine engine = new TSqlEngine(file))
        {
            foreach (string script in args.Skip(4))
                foreach (string batch in TSqlEngine.ScriptBatches(File.ReadAllText(script)))
                    engine.Execute(batch, r => { });
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Session(client)) { IsBackground = true }.Start();
        }
    }

    private static void Session(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        using (TSqlEngine engine = new TSqlEngine(file))
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = Read(stream, out type)) != null)
                {
                    Tokens response = new Tokens();
                    if (type == 0x12)
                        response.PreLogin();
                    else if (type == 0x10 && !Login(message, response))
                    {
                        Send(stream, response);
                        return;
                    }
                    else if (type == 0x01 || type == 0x03 || type == 0x0E)
                        Request(engine, type, message, response);
                    else if (type == 0x06)
                        response.Done(0x20, 0);
                    Send(stream, response);
                }
            }
            catch (IOException)
            {
            }
        }
    }

    private static bool Login(byte[] m, Tokens response)
    {
        Func<int, string> field = at => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
        byte[] pwd = m.Skip(BitConverter.ToUInt16(m, 44)).Take(BitConverter.ToUInt16(m, 46) * 2).Select(b => (byte)(((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4) & 0xFF)).ToArray();
        string loginUser = field(40), loginDatabase = field(68);
        // The user name is compared case-sensitively. SQL Server matches login names without case
        // under its default collation.
        if (loginUser != user || Encoding.Unicode.GetString(pwd) != password || !loginDatabase.Equals(database, StringComparison.OrdinalIgnoreCase))
        {
            response.Error(18456, 14, "Login failed for user '" + loginUser + "'.");
            response.Done(0x02, 0);
            return false;
        }
        response.EnvChange(1, database, "master");
        response.EnvChange(4, "4096", "4096");
        response.EnvChange(7, Tokens.collation, new byte[0]);
        response.LoginAck(m.Skip(4).Take(4).Reverse().ToArray());
        response.Done(0, 0);
        return true;
    }

    private static void Request(TSqlEngine engine, byte type, byte[] m, Tokens response)
    {
        int headers = BitConverter.ToInt32(m, 0);
        try
        {
            if (type == 0x0E)
            {
                int request = BitConverter.ToUInt16(m, headers);
                // Every transaction-manager request other than 5 and 7 is run as a rollback, and
                // the descriptor is always 1. SQL Server handles other request types, such as
                // save, as distinct operations.
                engine.Execute(request == 5 ? "begin tran" : request == 7 ? "commit" : "rollback", r => { });
                byte[] descriptor = BitConverter.GetBytes(1L);
                if (request == 5)
                    response.EnvChange(8, descriptor, new byte[0]);
                else
                    response.EnvChange(request == 7 ? (byte)9 : (byte)10, new byte[0], descriptor);
                response.Done(0, 0);
                return;
            }
            List<ResultSet> results = new List<ResultSet>();
            engine.Execute(type == 0x03 ? Rpc(m, headers) : Encoding.Unicode.GetString(m, headers, m.Length - headers), results.Add);
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].Names.Count > 0)
                    response.Result(results[i]);
                response.Done((ushort)(0x10 | (i < results.Count - 1 ? 0x01 : 0)), results[i].RecordsAffected);
            }
            if (results.Count == 0)
                response.Done(0, 0);
        }
        catch (Exception ex) when (!(ex is IOException))
        {
            // Errors other than SQLite errors coded above 1000 all get number 50000 and state 1.
            // Clients therefore never see SQL Server's own error numbers, such as those for syntax
            // errors.
            response.Error(ex is Microsoft.Data.Sqlite.SqliteException s && s.SqliteErrorCode > 1000 ? s.SqliteErrorCode : 50000, 16, ex.Message);
            response.Done(0x02, 0);
        }
    }

    /// <summary>An sp_executesql request as one batch: its statement with each parameter's value in its place.</summary>
    private static string Rpc(byte[] m, int at)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(m, at, m.Length - at));
        if (r.ReadUInt16() != 0xFFFF || r.ReadUInt16() != 10)
            throw new NotSupportedException("Only sp_executesql requests are supported.");
        r.ReadUInt16();
        string statement = null;
        Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2)).TrimStart('@');
            r.ReadByte();
            object value = Value(r);
            if (statement == null)
                statement = (string)value;
            else
                parameters[name] = value == null ? "null" : value is string ? "'" + ((string)value).Replace("'", "''") + "'" : value.ToString();
        }
        return TSqlEngine.Code(statement, c => Regex.Replace(c, @"@(\w+)", p => parameters.ContainsKey(p.Groups[1].Value) ? parameters[p.Groups[1].Value] : p.Value));
    }

    /// <summary>Reads a parameter's type and value: the site sends text (nvarchar) and whole numbers (int, bigint).</summary>
    private static object Value(BinaryReader r)
    {
        byte type = r.ReadByte();
        if (type == 0xE7)
        {
            r.ReadBytes(2 + 5);
            int length = r.ReadUInt16();
            return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
        }
        // Only nvarchar and nullable integer parameters are read. Any other type fails the
        // request, whereas SQL Server accepts them.
        if (type != 0x26)
            throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
        r.ReadByte();
        byte[] v = r.ReadBytes(r.ReadByte());
        return v.Length == 0 ? null : v.Length == 4 ? BitConverter.ToInt32(v, 0) : v.Length == 8 ? (object)BitConverter.ToInt64(v, 0) : v.Length == 2 ? BitConverter.ToInt16(v, 0) : v[0];
    }

    /// <summary>Reads one message (all its packets); null at the end of the stream.</summary>
    private static byte[] Read(NetworkStream stream, out byte type)
    {
        MemoryStream message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (!Fill(stream, header))
                return null;
            type = header[0];
            byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
            if (!Fill(stream, data))
                return null;
            message.Write(data, 0, data.Length);
        }
        while ((header[1] & 0x01) == 0);
        return message.ToArray();
    }

    private static bool Fill(NetworkStream stream, byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                return false;
        return true;
    }

    private static void Send(NetworkStream stream, Tokens response)
    {
        byte[] data = response.ToArray();
        byte id = 1;
        for (int offset = 0; offset < data.Length || offset == 0; offset += 4088)
        {
            int length = Math.Min(4088, data.Length - offset);
            bool last = offset + length >= data.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 }, 0, 8);
            stream.Write(data, offset, length);
            if (last)
                break;
        }
    }
}

/// <summary>A server response as TDS tokens.</summary>
public class Tokens
{
    public static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private readonly MemoryStream ms = new MemoryStream();
    private readonly BinaryWriter w;

    public Tokens()
    {
        w = new BinaryWriter(ms);
    }

    public byte[] ToArray()
    {
        w.Flush();
        return ms.ToArray();
    }

    private void BVarChar(string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    public void PreLogin()
    {
        // VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS (0), terminator
        byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (byte[] o in options)
            w.Write(o);
    }

    public void LoginAck(byte[] tdsVersion)
    {
        string name = "SQL Server stand-in";
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
        w.Write((byte)1);
        w.Write(tdsVersion);
        BVarChar(name);
        w.Write(new byte[] { 16, 0, 0, 0 });
    }

    public void EnvChange(byte type, string value, string old)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(3 + (value.Length + old.Length) * 2));
        w.Write(type);
        BVarChar(value);
        BVarChar(old);
    }

    public void EnvChange(byte type, byte[] value, byte[] old)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(3 + value.Length + old.Length));
        w.Write(type);
        w.Write((byte)value.Length);
        w.Write(value);
        w.Write((byte)old.Length);
        w.Write(old);
    }

    public void Error(int number, byte severity, string message)
    {
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + 1 + 4));
        w.Write(number);
        w.Write((byte)1);
        w.Write(severity);
        w.Write((ushort)message.Length);
        w.Write(Encoding.Unicode.GetBytes(message));
        w.Write((byte)0);
        w.Write((byte)0);
        w.Write(1);
    }

    public void Done(ushort status, long count)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write((ushort)0xC1);
        w.Write(count);
    }

    public void Result(ResultSet r)
    {
        w.Write((byte)0x81);
        w.Write((ushort)r.Names.Count);
        for (int i = 0; i < r.Names.Count; i++)
        {
            w.Write(0);
            w.Write((ushort)0x0001);
            switch (r.Types[i])
            {
                case SqlType.Int: w.Write(new byte[] { 0x26, 4 }); break;
                case SqlType.BigInt: w.Write(new byte[] { 0x26, 8 }); break;
                case SqlType.Bit: w.Write(new byte[] { 0x68, 1 }); break;
                case SqlType.Float: w.Write(new byte[] { 0x6D, 8 }); break;
                case SqlType.DateTime: w.Write(new byte[] { 0x6F, 8 }); break;
                // Every text column goes out as nvarchar(max), whatever its declared length. SQL
                // Server reports the declared length.
                default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(collation); break;
            }
            BVarChar(r.Names[i]);
        }
        foreach (object[] row in r.Rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
                Value(r.Types[i], row[i]);
        }
    }

    private void Value(SqlType type, object v)
    {
        if (type == SqlType.NVarChar)
        {
            if (v == DBNull.Value)
            {
                w.Write(ulong.MaxValue);
                return;
            }
            byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            w.Write((ulong)text.Length);
            if (text.Length > 0)
            {
                w.Write(text.Length);
                w.Write(text);
            }
            w.Write(0);
            return;
        }
        DateTime date = DateTime.MinValue;
        // A value in a DateTime column that does not parse is sent as NULL. SQL Server cannot hold
        // such a value in a datetime column at all.
        if (v == DBNull.Value || (type == SqlType.DateTime && !DateTime.TryParse(Convert.ToString(v), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date)))
        {
            w.Write((byte)0);
            return;
        }
        switch (type)
        {
            case SqlType.Int: w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
            case SqlType.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(v)); break;
            case SqlType.Bit: w.Write((byte)1); w.Write((byte)(Convert.ToInt64(v) != 0 ? 1 : 0)); break;
            case SqlType.Float: w.Write((byte)8); w.Write(Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture)); break;
            case SqlType.DateTime:
                w.Write((byte)8);
                w.Write((date.Date - new DateTime(1900, 1, 1)).Days);
                w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                break;
        }
    }
}
