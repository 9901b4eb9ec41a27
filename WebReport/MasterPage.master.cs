/*
 * Requires a signed-in session and builds the navigation bar as raw HTML on first load. Menu rows
 * for the session's userid are fetched once, then rendered recursively from parent id 0 in
 * wrm_order. Leaf items link to a redirect file, a report URL or "#". A user panel with code,
 * name, designation and a logout link is then added, from either a built super-admin row or the
 * report user list. All lines go into one list passed by reference and are joined with newlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;


public partial class MasterPage : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a user ID in session, the browser goes to Login.aspx and the rest of the request
        // is ended.
        if (Session["UserID"] == null)
        {
            Response.Redirect("Login.aspx", true);
        }
        else
        {
            if (!IsPostBack)
            {

                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.Cache.SetExpires(DateTime.UtcNow.AddHours(-1));
                Response.Cache.SetNoStore();
                webmenu.InnerHtml = GetMenuData();
            }
        }
    }
    /// <summary>
    /// Wraps the value in double quotes without escaping, so the value must not contain a double
    /// quote.
    /// </summary>
    private string quote(string value)
    {
        return "\"" + value + "\"";
    }

    private string GetMenuData()
    {
        string userId = Session["userid"].ToString();
        List<string> html = new List<string>();
        html.Add("<ul class=" + quote("nav navbar-nav") + "style=\"margin-top:-13px;\">");
        // The session userid is put into the shared menu query text, and the whole menu set comes
        // back in one table.
        DataTable menu = QueryExecuteObject.dataTable(webcommon.reportMenuSelectQuery.Replace("@userid", userId));
        DataRow[] pMenu = menu.Select("wrm_parent_id=0", "wrm_order");

        foreach (DataRow dr in pMenu)
        {
            html.Add("<li>");
            AddChildItems(menu, dr, ref html);

            int lastIndex = html.Count - 1;
            if (html[lastIndex].Equals("<li>")) { html.RemoveAt(lastIndex); }
            else html.Add("</li>");
        }
        // The user panel is added after the menu list, as a second ul.
        addLoginDetail(ref html);

        return string.Join(Environment.NewLine, html.ToArray());
    }
    private void addLoginDetail(ref List<string> html)
    {
        string userId = Session["userid"].ToString();
        string superadmin = Session["superadmin"].ToString();
        DataTable dtUserName = null;
        DataRow[] drUserName = null;
        if (superadmin.Equals("1"))
        {
            // Super admins have no user record, so a one-row table is built with the session ID as
            // the code. That ID is the parsed numeric CRM ID.
            dtUserName = QueryExecuteObject.dataTable("select " + userId + " as code, 'Super Admin' as designation, 'Super Admin' as name ");
            drUserName = dtUserName.Select("code=" + userId);
        }
        else
        {
            dtUserName = QueryExecuteObject.dataTable("select * from dbo.ufn_web_report_user()");
            // This looks the normal user up by the code stored at login. At least one match is
            // required, because row 0 is read without a check.
            drUserName = dtUserName.Select("code=" + userId);
        }

        html.Add("<ul class=\"nav navbar-nav\">");
        html.Add("<li class=\"dropdown\">");
        html.Add("<a class=\"dropdown-toggle\" data-toggle=\"dropdown\" style=\"color:white\"" +
            "aria-expanded=\"false\"><span class=\"glyphicon glyphicon-user\"" +
            "style=\"color:yellow\"></span> <b class=\"caret\"></b></a>");
        html.Add("<ul class=\"dropdown-menu\">");

        html.Add("<li>");
        html.Add("<a target=\"_blank\">User id : " + drUserName[0]["code"].ToString()
            + " <br/> User Name : " + drUserName[0]["name"].ToString()
            + " <br/> Designation Name : " + drUserName[0]["designation"].ToString()
            + "</a>");
        html.Add("</li>");
        html.Add("<li>");
        html.Add("<a href=\"Login.aspx\"><span class=\"glyphicon glyphicon-logout\"></span>Logout</a>");
        html.Add("</li>");

        html.Add("</ul>");
        html.Add("</li>");
        html.Add("</ul>");
    }

    private void AddChildItems(DataTable cDataTable, DataRow drParent, ref List<string> html)
    {
        // Child rows are those whose wrm_parent_id equals this row's wrm_id, in wrm_order. A row
        // with children becomes a dropdown toggle with its own nested list, built by recursion.
        DataRow[] drChild = cDataTable.Select("wrm_parent_id=" + drParent["wrm_id"], "wrm_order");
        if (drChild.Length > 0)
        {
            html.Add("<a href=" + quote("#") + " class=" + quote("dropdown-toggle") + " data-toggle=" + quote("dropdown") + " Style=" + quote("color:white") + ">" + drParent["wrm_name"] + "<b class=" + quote("caret") + "></b></a>");
            // More than 11 children, for example 12, adds the mnscroll class to that submenu.
            if (drChild.Length > 11)
            {
                html.Add("<ul class=" + quote("dropdown-menu mnscroll") + ">");
            }
            else
            {
                html.Add("<ul class=" + quote("dropdown-menu") + ">");
            }
            foreach (DataRow dr in drChild)
            {
                html.Add("<li>");
                AddChildItems(cDataTable, dr, ref html);

                int lastIndex = html.Count - 1;
                if (html[lastIndex].Equals("<li>")) { html.RemoveAt(lastIndex); }
                else html.Add("</li>");
            }
            html.Add("</ul>");
        }
        else
        {
            // For a leaf row, a divider flag comes first. Next is a redirect file when
            // wrm_screen_id is 0 or not numeric, then a report link for a positive screen ID, and
            // otherwise a "#" link.
            bool isDivider = Convert.ToBoolean(drParent["wrm_isdivider"].ToString());
            int screenid = 0; int.TryParse(drParent["wrm_screen_id"].ToString(), out screenid);
            string redirectFileName = drParent["wrm_redirect_file_name"].ToString();
            if (isDivider) { html.Add("<li class=" + quote("divider") + "></li>"); return; }
            else if (screenid.Equals(0) && !redirectFileName.Trim().Equals(""))
            {
                html.Add("<a href=" + redirectFileName + ">" + drParent["wrm_name"] + "</a>");
            }
            else
            {
                if (screenid > 0)
                {
                    // The report URL is built from the screen ID and the session's user, access
                    // company and designation.
                    List<Tuple<string, object>> pList = new List<Tuple<string, object>>();
                    pList.Add(Tuple.Create("ReportId", (object)screenid));
                    pList.Add(Tuple.Create("UserId", Session["userid"]));
                    pList.Add(Tuple.Create("Accesscompany", Session["accesscompany"]));
                    pList.Add(Tuple.Create("Designationid", Session["designationid"]));
                    string menuURL = webcommon.getOpenFromMenuReportURL(screenid, pList, false);
                    if (menuURL.Trim().Equals(""))
                    {
                        menuURL = "#";
                    }
                    else
                    {
                        // A non-empty URL is quoted and opens in a new tab. An empty one falls
                        // back to an unquoted "#".
                        menuURL = quote(menuURL) + " target=" + quote("_blank");
                    }
                    html.Add("<a href=" + menuURL + ">" + drParent["wrm_name"] + "</a>");
                }
                else
                {
                    html.Add("<a href=" + quote("#") + ">" + drParent["wrm_name"] + "</a>");
                }
            }
        }
    }
}
