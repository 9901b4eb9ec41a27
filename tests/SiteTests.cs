/*
 * HTTP tests that drive the running site through a Browser helper, with Database resetting shared
 * state before and after each test. A login helper posts the sign-in form and returns the path the
 * browser ends on, so a redirect to the dashboard means success and staying on Login.aspx means
 * failure. Several tests change settings or files step by step, so within a test each assertion
 * depends on the changes made before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>The service, sign-in, database settings, maintenance and splash image pages over HTTP on the site that test.sh starts.</summary>
public class SiteTests : IDisposable
{
    private readonly Browser browser = new Browser();

    /// <summary>
    /// xUnit builds a new instance for each test, so resetting here and in Dispose makes each test
    /// start and end on the same data.
    /// </summary>
    public SiteTests()
    {
        Database.Reset();
    }

    public void Dispose()
    {
        Database.Reset();
    }

    private string login(string user, string password, string designation = null, bool crm = false)
    {
        // The page is fetched first so the later posts act on the form that page returned.
        browser.Get("Login.aspx");
        if (crm)
            browser.Post("chkLogin", new Dictionary<string, string> { { "chkLogin", "on" } }, false);
        Dictionary<string, string> fields = new Dictionary<string, string> { { "txtUserID", user }, { "txtPwd", password } };
        if (designation != null)
            fields["ddlloginby"] = designation;
        browser.Post("btnLogin", fields);
        // Only the path is returned, so callers compare the landing page and then read lblError
        // from the same page.
        return browser.Url.AbsolutePath;
    }

    [Fact]
    public void ServiceStatus()
    {
        Assert.Equal("{\"Status\":true}", browser.Get("Service.svc/GetServiceStatus"));
    }

    [Fact]
    public void LoginPageChecksConfigAndConnection()
    {
        browser.Get("Login.aspx");
        Assert.Equal("/Login.aspx", browser.Url.AbsolutePath);
        Assert.Contains("<h2>Web Report</h2>", browser.Html);
        Assert.Contains("<option value=\"2\">Sales</option>", browser.Html);

        // Each step keeps the state left by the previous one, so with Maintenance still 1, a blank
        // server still sends the user to ConfigDBSettings, and the missing-server check takes
        // precedence over the maintenance flag.
        Database.Set("WRConfig", "Maintenance", "1");
        browser.Get("Login.aspx");
        Assert.Equal("/Maintenance.aspx", browser.Url.AbsolutePath);

        Database.Set("WRConnection", "Server", "");
        browser.Get("Login.aspx");
        Assert.Equal("/ConfigDBSettings.aspx", browser.Url.AbsolutePath);

        // With the config file gone, the redirect goes to Maintenance.aspx with a connection-check
        // message, not to the settings page.
        File.Delete(Database.IniFile);
        browser.Get("Login.aspx");
        Assert.Equal("/Maintenance.aspx", browser.Url.AbsolutePath);
        Assert.Equal("Database Connection Checking", browser.Text("lblHeading"));
        Assert.Equal("Config File Missing.", browser.Text("lblContent"));
    }

    [Fact]
    public void SignInAsReportUser()
    {
        Assert.Equal("/Login.aspx", login("nobody", "x"));
        Assert.Equal("Invalid User", browser.Text("lblError"));
        // Failures are told apart by message: an unknown user, a deactivated portal and a wrong
        // password each give their own text, and a right password under the wrong designation is
        // reported as an unknown user.
        Assert.Equal("/Login.aspx", login("chitra", "pass3", "2"));
        Assert.Equal("Login portal deactivated.", browser.Text("lblError"));
        Assert.Equal("/Login.aspx", login("anand", "wrong", "1"));
        Assert.Equal("Invalid password", browser.Text("lblError"));
        Assert.Equal("/Login.aspx", login("anand", "pass1", "2"));
        Assert.Equal("Invalid User", browser.Text("lblError"));
        Assert.Equal("/Login.aspx", login("bala", "PRwl9hkLdACc5V5AJig5zw==", "2"));
        Assert.Equal("Invalid password", browser.Text("lblError"));
        Assert.Equal("/dashboard.aspx", login("bala", "pass2", "2"));
        Assert.Equal("/dashboard.aspx", login("anand", "pass1", "1"));
    }

    [Fact]
    public void LoginCheckBoxAndCancel()
    {
        browser.Get("Login.aspx");
        browser.Post("chkLogin", new Dictionary<string, string> { { "chkLogin", "on" } }, false);
        Assert.Equal("Calleria CRM ID", browser.Text("lblUser"));
        // A null value toggles the checkbox off, which puts the label back to the plain user
        // caption.
        browser.Post("chkLogin", new Dictionary<string, string> { { "chkLogin", null } }, false);
        Assert.Equal("User", browser.Text("lblUser"));
        browser.Post("chkLogin", new Dictionary<string, string> { { "chkLogin", "on" } }, false);
        // Cancel clears the typed user ID and also unticks the CRM box, so no checked attribute is
        // left in the page.
        browser.Post("btnCancel", new Dictionary<string, string> { { "txtUserID", "someone" } });
        Assert.Equal("", browser.Value("txtUserID"));
        Assert.DoesNotContain("checked", browser.Html);
    }

    [Fact]
    public void SignInWithCrmId()
    {
        Assert.Equal("/Login.aspx", login("9001", "wrong", crm: true));
        Assert.Equal("Invalid CRM login id or password.", browser.Text("lblError"));
        Assert.Equal("/dashboard.aspx", login("9001", "crm#9001", crm: true));
        // A successful CRM sign-in is expected to leave exactly two super-admin menu rows for that
        // user ID.
        Assert.Equal(2, Convert.ToInt32(QueryExecuteObject.ExecuteScalar("select count(*) from web_report_user_menu where wrum_user_id=9001 and wrum_super_admin=1")));
    }

    [Fact]
    public void DatabaseSettings()
    {
        browser.Get("ConfigDBSettings.aspx");
        // The settings fields stay hidden until a CRM sign-in succeeds on this page.
        Assert.Null(browser.Text("step3"));
        browser.Post("btnLogin", new Dictionary<string, string> { { "txtUserID", "9001" }, { "txtPwd", "bad" } });
        Assert.Equal("Enter a Valid Username and Password", browser.Text("lblError"));
        browser.Post("btnLogin", new Dictionary<string, string> { { "txtUserID", "9001" }, { "txtPwd", "crm#9001" } });
        Assert.Equal("127.0.0.1", browser.Value("txtServerIP"));
        Assert.Equal("sa", browser.Value("txtSQLUserId"));

        browser.Post("btnLoginWO", new Dictionary<string, string> { { "txtDatabaseName", "" } });
        Assert.Contains("alert('Database Name is empty.')", browser.Html);
        browser.Post("btnLoginWO", new Dictionary<string, string> { { "txtDatabaseName", "WebReport" }, { "txtSQLPassword", "wrong" } });
        Assert.Contains("alert('Login failed for user \\u0027sa\\u0027.", browser.Html);
        browser.Post("btnLoginWO", new Dictionary<string, string> { { "txtDatabaseName", "WebReport" }, { "txtSQLPassword", "Pass#1" } });
        Assert.Equal("/Login.aspx", browser.Url.AbsolutePath);
        // After a successful save, the password is stored encrypted in the INI file and must
        // decrypt back to what was typed.
        IniParser ini = new IniParser(Database.IniFile);
        Assert.Equal("Pass#1", CryptoGraphy.DecryptText(ini.GetSetting("WRConnection", "Password")));
        Assert.NotEqual("sa", ini.GetSetting("WRConnection", "UserId"));
    }

    [Fact]
    public void MaintenancePage()
    {
        browser.Get("Maintenance.aspx?MaintenanceTitle=Down&MaintenanceContent=Soon");
        // Title and content from the query string replace the stored text, and the company name is
        // then left empty.
        Assert.Equal(new[] { "Down", "Soon", "" }, new[] { browser.Text("lblHeading"), browser.Text("lblContent"), browser.Text("lblCmpyName") });
        browser.Get("Maintenance.aspx?MaintenanceTitle=" + Uri.EscapeDataString("R&D: back in < 2 hours"));
        // Query values are HTML-encoded before display, so & and < show as entities.
        Assert.Contains(">R&amp;D: back in &lt; 2 hours<", browser.Html);
        browser.Get("Maintenance.aspx");
        // With no query string, the heading, content, company and address line all come from the
        // stored settings.
        Assert.Equal(new[] { "Closed today", "Back tomorrow", "Acme Traders", "Anna Nagar , Chennai , 600040" },
            new[] { browser.Text("lblHeading"), browser.Text("lblContent"), browser.Text("lblCmpyName"), browser.Text("lblPincode") });
    }

    [Fact]
    public void SplashImageDownload()
    {
        // The image is written into the site's data folder so the page can find it by name.
        string file = Path.Combine(Database.Folder, @"F:\Program Files (x86)\VarthagamSoft\WebApp\WRSplashPage\splash.png");
        File.WriteAllText(file, "PNG data");
        try
        {
            Assert.Equal("PNG data", browser.Get("MainpageSettings.aspx?FileName=splash.png"));
            // The file must be served as a PNG attachment under its own name, not shown inline.
            Assert.Equal("image/png", browser.Headers["Content-Type"]);
            Assert.Equal("attachment;filename=splash.png", browser.Headers["content-disposition"]);
        }
        finally
        {
            // The file is deleted in finally so a failed assertion does not leave it behind for
            // other tests.
            File.Delete(file);
        }
    }
}
