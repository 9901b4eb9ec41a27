/*
 * Reads WebConfig.ini, which sits in the parent folder of the web application's physical path, to
 * build SQL Server connection strings and look up configuration values. The path property works
 * out that folder, and every other method joins it with the file name. checkWebConfigINI confirms
 * that the file exists, builds a connection string through DatabaseConnetion, and opens and closes
 * a connection to test it, reporting failures through its out parameters. value maps enum members
 * to INI section and key names and gives DataSyncMaxRows a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Data.SqlClient;
using System.Data;

public static class WebConfigINI
{
    /// <summary>
    /// Section List
    /// </summary>
    public enum SectionName
    {
        WebOrderConnection = 1,
        WebReportConnection = 2,
        GeneralConfig = 3,
        WebOrderAbout = 4,
        WebReportAbout = 5,
        WebOrderConfig = 6,
        WebReportConfig = 7
    }

    public enum SettingName
    {
        /// <summary>
        /// value maps each member to an INI key of the same spelling, except SplashPage, which maps
        /// to the lowercase key splashpage.
        /// </summary>
        CrmUrl = 0,
        DBVersion = 1,
        AppVersion = 2,
        Maintenance = 3,
        MaintenanceContent = 4,
        MaintenanceTitle = 5,
        MaintenanceFooter = 6,
        WriteLogDataCollection = 7,
        DataSyncMaxRows = 8,
        SplashPage = 9,
        splashheading = 10,
        splashbuttonname = 11
    }

    /// <summary>
    /// When not blank, path returns this value unchanged; while it stays blank, path recomputes the
    /// folder from the hosting environment on every read.
    /// </summary>
    private static string _path = string.Empty;

    /// <summary>
    /// Folder holding WebConfig.ini
    /// </summary>
    public static string path
    {
        get
        {
            string pathValue = _path;
            if (pathValue.Trim().Equals(""))
            {
                // Example: "C:\inetpub\site\WebReport\" splits into C:, inetpub, site, WebReport
                // and a trailing empty entry, and ends up as "C:\inetpub\site"; "/var/www/app/"
                // ends up as "/var/www".
                string[] splitAppPhysicalPath = HostingEnvironment.ApplicationPhysicalPath.Split(System.IO.Path.DirectorySeparatorChar);
                // Dropping empty entries stops a leading, trailing or doubled separator from
                // counting as a folder.
                splitAppPhysicalPath = splitAppPhysicalPath.Where(item => item != string.Empty).ToArray();
                // Removing the last folder gives the parent of the application folder.
                splitAppPhysicalPath = splitAppPhysicalPath.Take(splitAppPhysicalPath.Count() - 1).ToArray();
                foreach (string item in splitAppPhysicalPath)
                {
                    // With a backslash separator, one is added only between folders, so the drive
                    // letter starts the path; where the separator is '/', it is also put before
                    // the first folder, which restores the root slash.
                    if (pathValue.Trim().Length > 0 || System.IO.Path.DirectorySeparatorChar == '/')
                    {
                        pathValue += System.IO.Path.DirectorySeparatorChar;
                    }
                    pathValue += item;
                }
            }
            return pathValue;
        }
    }

    /// <summary>
    /// Check WebConfig.ini File
    /// </summary>
    public static bool checkWebConfigINI(SectionName sectionName, out string Title, out string Content, out bool ConnectionError)
    {
        // The result is true only when the file exists, a connection string can be built, and a
        // connection opens and closes without throwing.
        bool _result = true;
        Title = "";
        Content = "";
        ConnectionError = false;
        try
        {
            //Check WebConfig.ini file exists
            if (!System.IO.File.Exists(path + System.IO.Path.DirectorySeparatorChar + "WebConfig.ini"))
            {
                Title = "Database Connection Checking";
                Content = "Config File Missing.";
                _result = false;
            }
            else
            {
                string connectionString = DatabaseConnetion(sectionName);
                // An empty connection string means a required INI value is blank, so this returns
                // false with Title and Content left empty, unlike the other failures.
                if (connectionString.Trim().Equals(""))
                {
                    _result = false;
                }
                else
                {
                    // The flag is set before opening and cleared only after closing, so an
                    // exception from open or close leaves it true; errors raised while reading the
                    // file leave it false.
                    ConnectionError = true;
                    SqlConnection mySqlConn = SQLConnection.open(connectionString);
                    SQLConnection.close(mySqlConn);
                    ConnectionError = false;
                }
            }

        }
        catch (Exception ex)
        {
            // Any exception, whether from reading the INI, decrypting or connecting, is reported
            // through Title and Content instead of being thrown.
            Title = "Database Connection Error";
            Content = ex.Message;
            _result = false;
        }

        return _result;
    }
    /// <summary>
    /// Connection String inside WebConfig.ini
    /// </summary>
    public static string DatabaseConnetion(SectionName sectionName)
    {
        // Only WebReportConnection selects WRConnection; every other SectionName, including the
        // non-connection ones, reads WOConnection.
        string Section = "WOConnection";

        if (sectionName == SectionName.WebReportConnection)
        {
            Section = "WRConnection";
        }

        IniParser MyIni = new IniParser(path + System.IO.Path.DirectorySeparatorChar + "WebConfig.ini");
        string Server = MyIni.GetSetting(Section, "Server");
        // Null from GetSetting counts as blank, and a blank Server, Database, UserId or Password
        // makes the method return an empty string; Instance and Port may be blank.
        Server = (Server == null ? "" : Server);
        if (Server.Trim().Equals(""))
        {
            return "";
        }

        string Instance = MyIni.GetSetting(Section, "Instance");
        Instance = (Instance == null ? "" : Instance);

        string Port = MyIni.GetSetting(Section, "Port");
        Port = (Port == null ? "" : Port);
        // A Port of "0" means no port, so none is appended to the data source.
        Port = (Port.Equals("0")) ? "" : Port;

        string Database = MyIni.GetSetting(Section, "Database");
        Database = (Database == null ? "" : Database);
        if (Database.Trim().Equals(""))
        {
            return "";
        }

        string UserId = MyIni.GetSetting(Section, "UserId");
        UserId = CryptoGraphy.DecryptText(UserId);
        // The null check comes after DecryptText, so it applies to the decrypted text.
        UserId = (UserId == null ? "" : UserId);
        if (UserId.Trim().Equals(""))
        {
            return "";
        }

        string Password = MyIni.GetSetting(Section, "Password");
        Password = CryptoGraphy.DecryptText(Password);
        Password = (Password == null ? "" : Password);

        if (Password.Trim().Equals(""))
        {
            return "";
        }

        int ConnectionTimeOut = 0;
        string ConnectionTimeOutString = MyIni.GetSetting(Section, "ConnectionTimeOut");
        // A missing or non-numeric timeout leaves ConnectionTimeOut at 0, and only a positive
        // value replaces the builder's default.
        int.TryParse(ConnectionTimeOutString, out ConnectionTimeOut);

        SqlConnectionStringBuilder connstr_builder = new SqlConnectionStringBuilder();
        // Example: Server "db01", Instance "SQLEXPRESS" and Port "1433" give
        // "db01\SQLEXPRESS,1433"; with Instance and Port blank, the data source is just "db01".
        connstr_builder.DataSource = Server + (Instance.Trim().Equals("") ? "" : @"\" + Instance) + (Port.Trim().Equals("") ? "" : "," + Port);
        connstr_builder.InitialCatalog = Database;
        connstr_builder.UserID = UserId;
        connstr_builder.Password = Password;

        if (ConnectionTimeOut > 0)
        {
            connstr_builder.ConnectTimeout = ConnectionTimeOut;
        }

        // Both overloads set a fixed application name, enable multiple active result sets, and
        // turn off automatic enlistment in the ambient transaction.
        connstr_builder.ApplicationName = "EntityFramework";
        connstr_builder.MultipleActiveResultSets = true;
        connstr_builder.Enlist = false;

        return connstr_builder.ConnectionString;
    }
    /// <summary>
    /// Connection String from the given settings
    /// </summary>
    public static string DatabaseConnetion(string Server, string Instance, string Port, string Database, string UserId, string Password, int ConnectionTimeOut)
    {
        // Builds the same string as the INI-based overload, but from the caller's values with no
        // blank checks or decryption; Instance and Port must not be null because Trim is called on
        // them.
        SqlConnectionStringBuilder connstr_builder = new SqlConnectionStringBuilder();
        connstr_builder.DataSource = Server + (Instance.Trim().Equals("") ? "" : @"\" + Instance) + (Port.Trim().Equals("") ? "" : "," + Port);
        connstr_builder.InitialCatalog = Database;
        connstr_builder.UserID = UserId;
        connstr_builder.Password = Password;

        if (ConnectionTimeOut > 0)
        {
            connstr_builder.ConnectTimeout = ConnectionTimeOut;
        }

        connstr_builder.ApplicationName = "EntityFramework";
        connstr_builder.MultipleActiveResultSets = true;
        connstr_builder.Enlist = false;

        return connstr_builder.ConnectionString;
    }

    /// <summary>
    /// Get Information from WebConfig.ini
    /// </summary>
    public static string value(SectionName sectionName, SettingName settingName)
    {
        // WOConfig is the default: only WebReportConfig and GeneralConfig change the section, so
        // every other SectionName reads WOConfig.
        string Section = "WOConfig";
        string Setting = "";

        // Each call constructs a new IniParser for the file, so the values are read afresh.
        IniParser MyIni = new IniParser(path + System.IO.Path.DirectorySeparatorChar + "WebConfig.ini");
        if (sectionName == SectionName.WebReportConfig)
        {
            Section = "WRConfig";
        }

        if (sectionName == SectionName.GeneralConfig)
        {
            Section = "GeneralConfig";
        }

        // A SettingName value outside the enum leaves Setting empty.
        if (settingName == SettingName.CrmUrl)
        {
            Setting = "CrmUrl";
        }
        else if (settingName == SettingName.DBVersion)
        {
            Setting = "DBVersion";
        }
        else if (settingName == SettingName.AppVersion)
        {
            Setting = "AppVersion";
        }
        else if (settingName == SettingName.Maintenance)
        {
            Setting = "Maintenance";
        }
        else if (settingName == SettingName.MaintenanceContent)
        {
            Setting = "MaintenanceContent";
        }
        else if (settingName == SettingName.MaintenanceTitle)
        {
            Setting = "MaintenanceTitle";
        }
        else if (settingName == SettingName.MaintenanceFooter)
        {
            Setting = "MaintenanceFooter";
        }
        else if (settingName == SettingName.WriteLogDataCollection)
        {
            Setting = "WriteLogDataCollection";
        }
        else if (settingName == SettingName.DataSyncMaxRows)
        {
            Setting = "DataSyncMaxRows";
        }
        else if (settingName == SettingName.SplashPage)
        {
            Setting = "splashpage";
        }
        else if (settingName == SettingName.splashheading)
        {
            Setting = "splashheading";
        }
        else if (settingName == SettingName.splashbuttonname)
        {
            Setting = "splashbuttonname";
        }


        // Settings other than DataSyncMaxRows are returned exactly as GetSetting gives them, which
        // may be null.
        string result = MyIni.GetSetting(Section, Setting);

        if (settingName == SettingName.DataSyncMaxRows)
        {
            // Null, blank and "0" all become "2000": null turns into blank, blank into "0", and
            // "0" into "2000"; any other text, such as "500", is returned unchecked.
            result = (result == null ? "" : result);
            result = (result.ToString().Trim().Equals("") ? "0" : result);
            result = (result.Equals("0") ? "2000" : result);
        }

        return result;
    }
}
