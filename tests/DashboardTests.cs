/*
 * Tests the menu bar, dashboard and menu settings end to end, with one Browser per test instance.
 * Each test signs in, posts forms and asserts on the returned markup; some also read or write the
 * web_report_user_menu table directly through QueryExecuteObject. The constructor and Dispose
 * rewrite WebConfig.ini, so splash or maintenance settings changed by one test do not reach the
 * next. Database rows are not restored this way; tests that need a particular menu state write it
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The menu bar, dashboard and menu settings over HTTP on the site that test.sh starts.</summary>
public class DashboardTests : IDisposable
{
    /// <summary>
    /// ASP.NET gives controls inside the content placeholder this name prefix in posted field
    /// names.
    /// </summary>
    private const string Content = "ctl00$ContentPlaceHolder1$";
    private readonly Browser browser = new Browser();

    public DashboardTests()
    {
        Database.Reset();
    }

    public void Dispose()
    {
        Database.Reset();
    }

    /// <summary>
    /// With designation null, the chkLogin box is first posted as an auto-postback event target,
    /// then only the user id and password are sent with btnLogin. Otherwise the designation goes
    /// into ddlloginby. The path assertion stops the test right here if sign-in fails.
    /// </summary>
    private void login(string user, string password, string designation)
    {
        browser.Get("Login.aspx");
        Dictionary<string, string> fields = new Dictionary<string, string> { { "txtUserID", user }, { "txtPwd", password } };
        if (designation == null)
            browser.Post("chkLogin", new Dictionary<string, string> { { "chkLogin", "on" } }, false);
        else
            fields["ddlloginby"] = designation;
        browser.Post("btnLogin", fields);
        Assert.Equal("/dashboard.aspx", browser.Url.AbsolutePath);
    }

    private string[] menuIds(long user)
    {
        // The user id is concatenated into the SQL. Menu ids come back ascending, as strings, so
        // they can be compared with string arrays.
        return QueryExecuteObject.dataTable("select wrum_menu_id from web_report_user_menu where wrum_user_id=" + user + " order by wrum_menu_id")
            .Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).ToArray();
    }

    private int checkedBoxes(string name)
    {
        // The name is a substring test, so "chkRowMenu" also counts the "chkRowMenu1" boxes.
        return Regex.Matches(browser.Html, "<input [^>]*>").Cast<Match>().Count(m => m.Value.Contains(name) && m.Value.Contains("checked=\"checked\""));
    }

    private string cell(string text)
    {
        // Matches a td whose only text is the given text, wrapped in any number of opening and
        // closing tags. It returns the whole td markup so callers can check its style and title
        // attributes, or null when there is none.
        Match td = Regex.Match(browser.Html, @"<td[^>]*>(?:<[^>]*>)*" + Regex.Escape(text) + "(?:</[^>]*>)*</td>");
        return td.Success ? td.Value : null;
    }

    [Fact]
    public void MenuBarOfTheSignedInUser()
    {
        // Without a session, the dashboard sends the browser to the login page.
        browser.Get("dashboard.aspx");
        Assert.Equal("/Login.aspx", browser.Url.AbsolutePath);
        login("anand", "pass1", "1");
        Assert.Contains("Style=\"color:white\">Reports<b", browser.Html);
        Assert.Contains("<a href=\"SalesReport.aspx?userid=101&designation=Manager\" target=\"_blank\">Sales by region</a>", browser.Html);
        Assert.Contains("<li class=\"divider\"></li>", browser.Html);
        Assert.Contains("<a href=\"dashboard.aspx\" target=\"_blank\">My sales</a>", browser.Html);
        Assert.Contains("User id : 101 <br/> User Name : Anand Kumar <br/> Designation Name : Manager", browser.Html);
        Assert.Contains("<a href=\"Login.aspx\">", browser.Html);
        Assert.DoesNotContain("Menu Settings", browser.Html);

        // Signs in again in the same browser as user 9001 through the no-designation path. This
        // account sees the Menu Settings link.
        login("9001", "crm#9001", null);
        Assert.Contains("<a href=MenuSettings.aspx>Menu Settings</a>", browser.Html);
        Assert.Contains("User Name : Super Admin", browser.Html);
    }

    [Fact]
    public void DashboardShowsTheFirstReportThenTheClickedOne()
    {
        login("anand", "pass1", "1");
        Assert.Contains(">Sales</a>", browser.Html);
        Assert.Contains(">Mine</a>", browser.Html);
        // column-group header row and column header properties
        Assert.Matches(@"<th colspan=""3"" style=""[^""]*background-color:#CCCCFF;[^""]*"">Sale</th>", browser.Html);
        Assert.Contains("background-color:#003366;color:White;font-weight:bold;", browser.Html);
        Assert.DoesNotContain(">Date</th>", browser.Html);
        Assert.DoesNotContain(">Discount</th>", browser.Html);
        // group rows, statement styles, grid properties, number formats, group and report totals
        Assert.Contains("colspan=\"11\" style=\"color:Navy;", cell("North"));
        Assert.Contains("color:Red;", cell("<blink>Big</blink>"));
        Assert.Contains("title=\"more than 5 [Status]\"", cell("<blink>Big</blink>"));
        Assert.Contains("color:Green;", cell("Small"));
        Assert.Contains("color:Blue;", cell("8"));
        Assert.NotNull(cell("10.00"));
        Assert.NotNull(cell("2.50"));
        Assert.Contains("background-color:#EEEEEE;", cell("₹ 60"));
        Assert.Contains("background-color:#FFFFCC;", cell("₹ 70"));
        Assert.Contains("font-weight:bold;", cell("Total"));
        // After Reset, splashpage is 0, so the splash panel is rendered hidden.
        Assert.Contains("display:none;", Regex.Match(browser.Html, "<div id=\"ctl00_ContentPlaceHolder1_Panel1\"[^>]*>").Value);

        // Posting the link button lnkb_3 switches the dashboard to that report, which lists Babu
        // and Chandru but not Anbu.
        browser.Post(Content + "lnkb_3", null, false);
        Assert.Contains(">Qty</th>", browser.Html);
        Assert.NotNull(cell("Babu"));
        Assert.NotNull(cell("Chandru"));
        Assert.Null(cell("Anbu"));
    }

    [Fact]
    public void LinkedCellWritesTheLinkedReportScript()
    {
        login("anand", "pass1", "1");
        // A grid postback with an event argument makes the response start with the window.open
        // script rather than page markup.
        browser.Post(Content + "gvReportDetail", new Dictionary<string, string> { { "__EVENTARGUMENT", "customer$2" } }, false);
        Assert.StartsWith("<script>window.open('SalesDetail.aspx?customer=Babu&from=", browser.Html);
        Assert.Contains("&company=1');</script>", browser.Html);
    }

    [Fact]
    public void DashboardSplashAndMaintenance()
    {
        // The splash flag has to be set before signing in so the first dashboard shows the panel.
        // The query string then overrides the heading and button caption, and turning on
        // Maintenance redirects the very next request.
        Database.Set("WRConfig", "splashpage", "1");
        login("anand", "pass1", "1");
        Assert.Contains("display:block;", Regex.Match(browser.Html, "<div id=\"ctl00_ContentPlaceHolder1_Panel1\"[^>]*>").Value);
        Assert.Contains(">Welcome</span>", browser.Html);
        Assert.Contains("value=\"Close\"", browser.Html);
        browser.Get("dashboard.aspx?splashheading=News&splashbuttonname=OK");
        Assert.Contains(">News</span>", browser.Html);
        Assert.Contains("value=\"OK\"", browser.Html);
        Database.Set("WRConfig", "Maintenance", "1");
        browser.Get("dashboard.aspx");
        Assert.Equal("/Maintenance.aspx", browser.Url.AbsolutePath);
    }

    [Fact]
    public void MenuSettingsGrantsCheckedMenusToCheckedUsers()
    {
        login("9001", "crm#9001", null);
        browser.Get("MenuSettings.aspx");
        // Posting ddlUserType with value 2 reloads the user grid for that type: Bala Murugan is
        // listed and Anand Kumar is not.
        browser.Post(Content + "ddlUserType", new Dictionary<string, string> { { Content + "ddlUserType", "2" } }, false);
        Assert.Contains(">Bala Murugan</a>", browser.Html);
        Assert.DoesNotContain(">Anand Kumar</a>", browser.Html);

        // select-all boxes
        browser.Post(Content + "chkSelectAllUser", new Dictionary<string, string> { { Content + "chkSelectAllUser", "on" } }, false);
        Assert.Equal(2, checkedBoxes("chkRowUser"));
        browser.Post(Content + "chkSelectAllUser", new Dictionary<string, string> { { Content + "chkSelectAllUser", null } }, false);
        Assert.Equal(0, checkedBoxes("chkRowUser"));

        // a parent checks its children; a child checks its parent
        string menu = Content + "gvMenuList$ctl0{0}$chkRowMenu";
        // Checking menu row 1 leaves 3 boxes checked, the row and its children. Checking row 5
        // brings the count to 5, and unchecking it drops back to 3.
        browser.Post(string.Format(menu, 1), new Dictionary<string, string> { { string.Format(menu, 1), "on" } }, false);
        Assert.Equal(3, checkedBoxes("chkRowMenu"));
        browser.Post(string.Format(menu, 5), new Dictionary<string, string> { { string.Format(menu, 5), "on" } }, false);
        Assert.Equal(5, checkedBoxes("chkRowMenu"));
        browser.Post(string.Format(menu, 5), new Dictionary<string, string> { { string.Format(menu, 5), null } }, false);
        Assert.Equal(3, checkedBoxes("chkRowMenu"));

        // when one user's grant fails, no user's menus change and the error is shown
        string bala = Content + "gvUserInfo$ctl02$chkRowUser", chitra = Content + "gvUserInfo$ctl03$chkRowUser";
        // A row for user 104 is inserted before the save and deleted right after it, before any
        // assertion runs. Saving with both users checked must then show an error and leave user
        // 102 with no menus at all.
        QueryExecuteObject.BeginCommit(new List<string> { "insert into web_report_user_menu (wrum_user_id, wrum_menu_id) values (104, 1)" }, Database.ConnectionString);
        browser.Post(Content + "btnSave", new Dictionary<string, string> { { bala, "on" }, { chitra, "on" } });
        QueryExecuteObject.BeginCommit(new List<string> { "delete from web_report_user_menu where wrum_user_id=104" }, Database.ConnectionString);
        Assert.Contains("alert('Error : ", browser.Html);
        Assert.Empty(menuIds(102));

        // With Chitra's box removed, only Bala (user 102) gets the menus still checked from above,
        // 1, 2 and 4. User 103 gets none.
        browser.Post(Content + "btnSave", new Dictionary<string, string> { { bala, "on" }, { chitra, null } });
        Assert.Contains("alert('Menu Settings Changed Successfully')", browser.Html);
        Assert.Equal(new[] { "1", "2", "4" }, menuIds(102));
        Assert.Empty(menuIds(103));

        browser.Post(Content + "btnCancel");
        Assert.Equal("/dashboard.aspx", browser.Url.AbsolutePath);
    }

    [Fact]
    public void MenuSettingsUserPopupSaveShowAndDelete()
    {
        // User 103 starts with menus 1 and 2, written in a single BeginCommit.
        QueryExecuteObject.BeginCommit(new List<string> { "delete from web_report_user_menu where wrum_user_id=103",
            "insert into web_report_user_menu (wrum_user_id, wrum_menu_id) values (103, 1)",
            "insert into web_report_user_menu (wrum_user_id, wrum_menu_id) values (103, 2)" }, Database.ConnectionString);
        login("9001", "crm#9001", null);
        browser.Get("MenuSettings.aspx");
        browser.Post(Content + "ddlUserType", new Dictionary<string, string> { { Content + "ddlUserType", "2" } }, false);
        // The lnkMenu link on row ctl03 opens the popup for user 103, which has its 2 menus
        // checked and replaces the main menu grid.
        browser.Post(Content + "gvUserInfo$ctl03$lnkMenu", null, false);
        Assert.Equal(2, checkedBoxes("chkRowMenu1"));
        Assert.DoesNotContain("gvMenuList", browser.Html);

        string popup = Content + "gvMenuPopup$ctl0{0}$chkRowMenu1";
        // Checking popup row 4 and saving adds menu 4 to that user's existing menus.
        browser.Post(string.Format(popup, 4), new Dictionary<string, string> { { string.Format(popup, 4), "on" } }, false);
        browser.Post(Content + "btnSave");
        Assert.Equal(new[] { "1", "2", "4" }, menuIds(103));

        browser.Get("MenuSettings.aspx");
        browser.Post(Content + "ddlUserType", new Dictionary<string, string> { { Content + "ddlUserType", "2" } }, false);
        browser.Post(Content + "gvUserInfo$ctl03$lnkMenu", null, false);
        // btnShow closes the popup and brings back the main menu grid.
        browser.Post(Content + "btnShow");
        Assert.Contains("gvMenuList", browser.Html);
        Assert.DoesNotContain("gvMenuPopup", browser.Html);

        // lnkDelete removes every menu row of user 103.
        browser.Post(Content + "gvUserInfo$ctl03$lnkDelete", null, false);
        Assert.Empty(menuIds(103));
    }
}
