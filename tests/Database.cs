using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The site's folder parent for the tests (SITE_ROOT, where test.sh puts a copy of the site): its WebConfig.ini
/// names the stand-ins that test.sh starts (SQL Server on SQLSERVER_PORT, login sa / Pass#1, database
/// WebReport with the schema and data/TestData.sql; CRM sign-in on CRM_PORT). WebConfigINI reads it too.
/// </summary>
public static class Database
{
    /// <summary>
    /// Without SITE_ROOT, a folder under the temp path is used.
    /// </summary>
    public static readonly string Folder = Environment.GetEnvironmentVariable("SITE_ROOT") ?? Path.Combine(Path.GetTempPath(), "webreport-tests");
    public static readonly string IniFile = Path.Combine(Folder, "WebConfig.ini");

    /// <summary>
    /// This runs before the first use of Database. It writes the ini, then points WebConfigINI's
    /// private static _path at Folder through reflection. If that field is renamed, GetField
    /// returns null and the type fails to initialise.
    /// </summary>
    static Database()
    {
        Reset();
        typeof(WebConfigINI).GetField("_path", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Folder);
    }

    /// <summary>Writes the tests' WebConfig.ini.</summary>
    public static void Reset()
    {
        Directory.CreateDirectory(Folder);
        // The file is deleted first, so values written by Set never outlive a Reset.
        File.Delete(IniFile);
        IniParser ini = new IniParser(IniFile);
        ini.AddSetting("WRConnection", "Server", "127.0.0.1");
        ini.AddSetting("WRConnection", "Port", Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "14331");
        ini.AddSetting("WRConnection", "Database", "WebReport");
        // Credentials are stored encrypted with CryptoGraphy, in the form the site reads them.
        ini.AddSetting("WRConnection", "UserId", CryptoGraphy.EncryptText("sa"));
        ini.AddSetting("WRConnection", "Password", CryptoGraphy.EncryptText("Pass#1"));
        ini.AddSetting("WRConfig", "Maintenance", "0");
        ini.AddSetting("WRConfig", "MaintenanceTitle", "Closed today");
        ini.AddSetting("WRConfig", "MaintenanceContent", "Back tomorrow");
        ini.AddSetting("WRConfig", "splashpage", "0");
        ini.AddSetting("WRConfig", "splashheading", "Welcome");
        ini.AddSetting("WRConfig", "splashbuttonname", "Close");
        ini.AddSetting("GeneralConfig", "CrmUrl", "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CRM_PORT") ?? "14341") + "/crm");
        ini.SaveSettings();
    }

    /// <summary>
    /// This rereads the file and overwrites just this one key, leaving the other keys as they are.
    /// </summary>
    public static void Set(string section, string key, string value)
    {
        IniParser ini = new IniParser(IniFile);
        ini.AddSetting(section, key, value);
        ini.SaveSettings();
    }

    public static string ConnectionString
    {
        get { return WebConfigINI.DatabaseConnetion(WebConfigINI.SectionName.WebReportConnection); }
    }
}
