// Stand-in for SQL Server (part of stubs/SqlServer): runs the T-SQL that Back end and Database/WebReport.sql
// use on SQLite: isnull, getdate, date parts, sys.objects, the dbo. prefix, inline table-valued functions,
// procedures (exec / execute / a batch that is only the name), GO in scripts, transactions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

public enum SqlType { Int, BigInt, Bit, Float, NVarChar, DateTime }

public class ResultSet
{
    public List<string> Names = new List<string>();
    public List<SqlType> Types = new List<SqlType>();
    public List<object[]> Rows = new List<object[]>();
    public long RecordsAffected;
}

public class Routine
{
    public bool IsFunction;
    public List<string> Parameters = new List<string>();
    public string Body;
}

public class TSqlEngine : IDisposable
{
    /// <summary>
    /// Procedures and functions live in this process-wide dictionary, not in the database file.
    /// They are shared by all connections and lost when the process ends. SQL Server, by contrast,
    /// stores them in the database.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Routine> routines = new ConcurrentDictionary<string, Routine>(StringComparer.OrdinalIgnoreCase);
    private static readonly RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    private readonly SqliteConnection connection;

    public TSqlEngine(string file)
    {
        connection = new SqliteConnection("Data Source=" + file);
        connection.Open();
        connection.CreateFunction("datefromparts", (long y, long m, long d) => new DateTime((int)y, (int)m, (int)d).ToString("yyyy-MM-dd"));
        connection.CreateFunction("year", (string d) => (long)Date(d).Year);
        connection.CreateFunction("month", (string d) => (long)Date(d).Month);
        connection.CreateFunction("day", (string d) => (long)Date(d).Day);
        connection.CreateFunction("eomonth", (string d) => new DateTime(Date(d).Year, Date(d).Month, 1).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd"));
        Run("PRAGMA journal_mode=WAL; create table if not exists sys_objects (name nvarchar(128), type char(2));");
    }

    private static DateTime Date(string value)
    {
        return DateTime.Parse(value, CultureInfo.InvariantCulture);
    }

    public void Dispose()
    {
        connection.Dispose();
    }

    private void Run(string sql)
    {
        using (SqliteCommand cmd = new SqliteCommand(sql, connection))
            cmd.ExecuteNonQuery();
    }

    /// <summary>Applies f to the text outside string literals; strips comments and the N of N'...'.</summary>
    public static string Code(string sql, Func<string, string> f)
    {
        StringBuilder result = new StringBuilder(), code = new StringBuilder();
        for (int i = 0; i < sql.Length; i++)
        {
            if (sql[i] == '\'')
            {
                int end = i + 1;
                while (end < sql.Length && !(sql[end] == '\'' && (end + 1 >= sql.Length || sql[end + 1] != '\'')))
                    end += sql[end] == '\'' ? 2 : 1;
                if (Regex.IsMatch(code.ToString(), @"(^|\W)N$", RegexOptions.IgnoreCase))
                    code.Length--;
                result.Append(f(code.ToString())).Append(sql, i, Math.Min(end + 1, sql.Length) - i);
                code.Clear();
                i = end;
            }
            else if (sql[i] == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
            {
                while (i < sql.Length && sql[i] != '\n')
                    i++;
                code.Append('\n');
            }
            else
                code.Append(sql[i]);
        }
        return result.Append(f(code.ToString())).ToString();
    }

    /// <summary>Splits on a character outside string literals and brackets.</summary>
    private static List<string> Split(string sql, char separator)
    {
        List<string> parts = new List<string>();
        int depth = 0, start = 0;
        bool quoted = false;
        for (int i = 0; i < sql.Length; i++)
        {
            char c = sql[i];
            if (c == '\'')
                quoted = !quoted;
            else if (!quoted && c == '(')
                depth++;
            else if (!quoted && c == ')')
                depth--;
            else if (!quoted && depth == 0 && c == separator)
            {
                parts.Add(sql.Substring(start, i - start));
                start = i + 1;
            }
        }
        parts.Add(sql.Substring(start));
        return parts.Where(p => p.Trim().Length > 0).ToList();
    }

    public static IEnumerable<string> ScriptBatches(string script)
    {
        return Regex.Split(script, @"^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline).Where(b => b.Trim().Length > 0);
    }

    /// <summary>Runs a batch; each statement's result goes to onResult.</summary>
    public void Execute(string batch, Action<ResultSet> onResult)
    {
        batch = Code(batch, c => c).Trim();
        Match create = Regex.Match(batch, @"^create\s+(proc|procedure|function)\s+(?:dbo\.)?\[?(\w+)\]?(.*?)\bas\b(.*)$", I);
        if (create.Success)
        {
            Routine routine = new Routine { IsFunction = create.Groups[1].Value.ToLower() == "function" };
            foreach (Match p in Regex.Matches(create.Groups[3].Value, @"@(\w+)"))
                routine.Parameters.Add(p.Groups[1].Value);
            string body = create.Groups[4].Value.Trim().TrimEnd(';');
            Match block = routine.IsFunction ? Regex.Match(body, @"^return\s*(.*)$", I) : Regex.Match(body, @"^begin\b(.*)\bend$", I);
            routine.Body = block.Success ? block.Groups[1].Value.Trim() : body;
            if (routine.IsFunction && routine.Body.StartsWith("(") && routine.Body.EndsWith(")"))
                routine.Body = routine.Body.Substring(1, routine.Body.Length - 2);
            // Creating a name again silently replaces the earlier routine. SQL Server refuses that
            // with an error that the object already exists.
            routines[create.Groups[2].Value] = routine;
            Run("insert into sys_objects (name, type) values ('" + create.Groups[2].Value + "', '" + (routine.IsFunction ? "IF" : "P ") + "')");
            onResult(new ResultSet());
            return;
        }
        foreach (string statement in Split(batch, ';'))
            Statement(statement.Trim(), onResult);
    }

    private void Statement(string statement, Action<ResultSet> onResult)
    {
        Match exec = Regex.Match(statement, @"^(?:exec|execute)\s+(?:dbo\.)?\[?(\w+)\]?(.*)$", I);
        if (!exec.Success)
            exec = Regex.Match(statement, @"^(?:dbo\.)?\[?(\w+)\]?()$", I);
        Routine routine;
        if (exec.Success && routines.TryGetValue(exec.Groups[1].Value, out routine) && !routine.IsFunction)
        {
            string body = Bind(routine, Split(exec.Groups[2].Value, ','));
            foreach (string s in Split(body, ';'))
                Statement(s.Trim(), onResult);
            return;
        }
        if (exec.Success && Regex.IsMatch(statement, @"^exec", I))
            throw new SqliteException("Could not find stored procedure '" + exec.Groups[1].Value + "'.", 2812);
        // SET statements are dropped without effect, unlike SQL Server, which applies the option
        // or assigns the variable.
        if (Regex.IsMatch(statement, @"^set\s", I))
            return;
        Match tran = Regex.Match(statement, @"^(begin\s+tran|commit|rollback)", I);
        if (tran.Success)
        {
            Run(tran.Value.ToLower().StartsWith("begin") ? "begin" : tran.Value);
            onResult(new ResultSet());
            return;
        }
        Match table = Regex.Match(statement, @"^create\s+(table|view)\s+(?:dbo\.)?\[?(\w+)", I);
        if (table.Success && table.Groups[1].Value.ToLower() == "table")
            statement = Code(statement, c => Regex.Replace(c, @"\b(n?(var)?char\s*\(\s*(\d+|max)\s*\))", "$1 collate nocase", I)); // SQL Server's default collation is case-insensitive
        if (table.Success)
            Run("insert into sys_objects (name, type) values ('" + table.Groups[2].Value + "', '" + (table.Groups[1].Value.ToLower() == "table" ? "U " : "V ") + "')");
        onResult(Query(Translate(statement)));
    }

    /// <summary>Puts the call's arguments (positional or @name=value) in place of the routine's parameters.</summary>
    private static string Bind(Routine routine, List<string> arguments)
    {
        Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < arguments.Count; i++)
        {
            Match named = Regex.Match(arguments[i], @"^\s*@(\w+)\s*=(.*)$", I);
            if (named.Success)
                values[named.Groups[1].Value] = named.Groups[2].Value.Trim();
            else if (i < routine.Parameters.Count)
                values[routine.Parameters[i]] = arguments[i].Trim();
        }
        // A parameter the call does not supply becomes null here. SQL Server raises an error for a
        // missing parameter that has no default.
        return Code(routine.Body, c => Regex.Replace(c, @"@(\w+)", m => values.ContainsKey(m.Groups[1].Value) ? values[m.Groups[1].Value] :
            routine.Parameters.Contains(m.Groups[1].Value, StringComparer.OrdinalIgnoreCase) ? "null" : m.Value));
    }

    private static string Translate(string sql)
    {
        sql = Code(sql, c =>
        {
            c = Regex.Replace(c, @"\bdbo\.", "", I);
            c = Regex.Replace(c, @"\bsys\.objects\b", "sys_objects", I);
            c = Regex.Replace(c, @"\bisnull\s*\(", "ifnull(", I);
            c = Regex.Replace(c, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", I);
            c = Regex.Replace(c, @"\b(big)?int\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)\s*(not\s+null\s+)?primary\s+key", "integer primary key", I);
            return c;
        });
        // inline table-valued functions: name(arguments) -> (body)
        foreach (KeyValuePair<string, Routine> function in routines.Where(r => r.Value.IsFunction))
        {
            Match call;
            while ((call = Regex.Match(sql, @"\b" + function.Key + @"\s*\(", I)).Success)
            {
                int depth = 1, end = call.Index + call.Length;
                for (bool quoted = false; depth > 0 && end < sql.Length; end++)
                {
                    if (sql[end] == '\'')
                        quoted = !quoted;
                    else if (!quoted)
                        depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
                }
                string arguments = sql.Substring(call.Index + call.Length, end - 1 - call.Index - call.Length);
                sql = sql.Substring(0, call.Index) + "(" + Translate(Bind(function.Value, Split(arguments, ','))) + ")" + sql.Substring(end);
            }
        }
        return sql;
    }

    private ResultSet Query(string sql)
    {
        ResultSet result = new ResultSet();
        using (SqliteCommand cmd = new SqliteCommand(sql, connection))
        using (SqliteDataReader reader = cmd.ExecuteReader())
        {
            string[] declared = new string[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                result.Names.Add(reader.GetName(i));
                declared[i] = reader.GetDataTypeName(i);
            }
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                result.Rows.Add(row);
            }
            for (int i = 0; i < reader.FieldCount; i++)
                result.Types.Add(TypeOf(declared[i], result.Rows.Select(r => r[i]).Where(v => v != DBNull.Value).ToList()));
            result.RecordsAffected = reader.FieldCount > 0 ? result.Rows.Count : reader.RecordsAffected;
        }
        return result;
    }

    /// <summary>The column's type as SQL Server gives it: from its declared type, else from its values.</summary>
    private static SqlType TypeOf(string declared, List<object> values)
    {
        // without a declared type Microsoft.Data.Sqlite names the storage class in capitals
        string name = new[] { "INTEGER", "REAL", "TEXT", "BLOB" }.Contains(declared) ? "" : Regex.Replace(declared, @"\(.*$", "").Trim().ToLower();
        switch (name)
        {
            case "int": case "integer": case "smallint": case "tinyint": return SqlType.Int;
            case "bigint": return SqlType.BigInt;
            case "bit": return SqlType.Bit;
            case "date": case "datetime": case "datetime2": case "smalldatetime": return SqlType.DateTime;
            // Decimal, numeric and money columns go to the client as float. SQL Server returns
            // them with their own exact types.
            case "decimal": case "numeric": case "money": case "float": case "real": return SqlType.Float;
            case "char": case "nchar": case "varchar": case "nvarchar": case "text": case "ntext": return SqlType.NVarChar;
        }
        // A column without a declared type, such as an expression, gets a type guessed from its
        // values. The same query can therefore report int in one result and bigint or nvarchar in
        // another. SQL Server fixes an expression's type from the expression itself.
        if (values.Count > 0 && values.All(v => v is long))
            return values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? SqlType.Int : SqlType.BigInt;
        if (values.Count > 0 && values.All(v => v is long || v is double))
            return SqlType.Float;
        if (values.Count > 0 && values.All(v => v is string && Regex.IsMatch((string)v, @"^\d{4}-\d{2}-\d{2}( \d{2}:\d{2}(:\d{2}(\.\d+)?)?)?$")))
            return SqlType.DateTime;
        return SqlType.NVarChar;
    }
}
