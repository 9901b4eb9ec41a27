using System;
using System.IO;
using System.Reflection;

/// <summary>
/// Points WebConfigINI at a test folder whose WebConfig.ini names the SQL Server stand-in that test.sh starts
/// (port SQLSERVER_PORT, login sa / Test#Pass1, database WebReport, loaded with the schema and data/TestData.sql)
/// </summary>
public static class Database
{
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "webreport-tests");

    static Database()
    {
        Directory.CreateDirectory(Folder);
        IniParser ini = new IniParser(Path.Combine(Folder, "WebConfig.ini"));
        ini.AddSetting("WRConnection", "Server", "127.0.0.1");
        ini.AddSetting("WRConnection", "Port", Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "14331");
        ini.AddSetting("WRConnection", "Database", "WebReport");
        ini.AddSetting("WRConnection", "UserId", CryptoGraphy.EncryptText("sa"));
        ini.AddSetting("WRConnection", "Password", CryptoGraphy.EncryptText("Test#Pass1"));
        ini.SaveSettings();
        typeof(WebConfigINI).GetField("_path", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Folder);
    }

    public static string ConnectionString
    {
        get { return WebConfigINI.DatabaseConnetion(WebConfigINI.SectionName.WebReportConnection); }
    }
}
