/*
 * Shows a dashboard of reports to a logged-in user. Each page request rebuilds one link button per
 * dashboard menu entry assigned to the user. Clicking a button, or opening the page for the first
 * time, stores the report id, user id and designation id in UniquePageIdControl.ScreenVariable.
 * BindGrid then loads that report's metadata and result rows and builds the same columns in three
 * grids: the visible gvReportDetail, plus PageGridView and OrginalPageGridView kept on
 * UniquePageIdControl. OrginalPageGridView also carries hidden flag columns (rowid, GroupColumn,
 * IsGroupRow, IsGroupTotalRow, IsTotalRow). Row styling and link-cell clicks read these flags by
 * row index, which works because all three grids are bound to the same result table.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Collections.Generic;

using System.Drawing;
using System.Web.Services;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Linq;

using System.IO;
using AjaxControlToolkit;

public partial class dashboard : System.Web.UI.Page
{
    /// <summary>
    /// Holds the state shared by every method here: the list of dashboard buttons, the screen
    /// variables, the report metadata and result tables, and the two extra grids.
    /// </summary>
    protected UserControl_UniquePageIdControl UniquePageIdControl;
    protected ScriptManager ScriptManager1;
    protected HtmlGenericControl divDashboardMenuButtons;
    protected GridView gvReportDetail;
    protected HtmlGenericControl gridpanel;
    protected Label lblError;
    protected Button btnShow;
    /// <summary>
    /// Splash popup, shown only on first load when the SplashPage setting is "1"; its heading and
    /// button text come from lblHeading and btnClose.
    /// </summary>
    protected ModalPopupExtender mp1;
    protected Label lblHeading;
    protected Button btnClose;
    protected HtmlGenericControl ifMainPage;
    protected Panel Panel1;

    public void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // With no user in session the request goes to the login page; Redirect with true ends
            // the response, so nothing below runs.
            if (Session["UserID"] == null)
            {
                Response.Redirect("Login.aspx", true);
                return;
            }
            if (!IsPostBack)
            {
                string heading = "";
                if (Request.QueryString["splashheading"] != null)
                {
                    // The heading is HTML-encoded because it is placed into a Label's Text.
                    heading = HttpUtility.HtmlEncode(Request.QueryString["splashheading"]);
                }
                string closebuttonname = "";
                if (Request.QueryString["splashbuttonname"] != null)
                {
                    closebuttonname = Request.QueryString["splashbuttonname"];
                }
                // The config values are used only when both query values are blank. If just one is
                // given, the other keeps its given or empty value; for example, only
                // splashheading=Welcome leaves the button text empty.
                if (heading.Trim().Equals("") && closebuttonname.Trim().Equals(""))
                {
                    heading = WebConfigINI.value(WebConfigINI.SectionName.WebReportConfig, WebConfigINI.SettingName.splashheading);
                    closebuttonname = WebConfigINI.value(WebConfigINI.SectionName.WebReportConfig, WebConfigINI.SettingName.splashbuttonname);
                }
                lblHeading.Text = heading;
                btnClose.Text = closebuttonname;
                // The one-argument Redirect also ends the response, so in maintenance mode no
                // buttons are built and no splash is shown.
                if (WebConfigINI.value(WebConfigINI.SectionName.WebReportConfig, WebConfigINI.SettingName.Maintenance).Equals("1"))
                {
                    Response.Redirect("Maintenance.aspx");
                }

                // Buttons are created on every request, on first load and on postback alike.
                // Dynamic controls must exist again before their Click events can be raised.
                loadDashboardMenuButtonsControls();
                if (WebConfigINI.value(WebConfigINI.SectionName.WebReportConfig, WebConfigINI.SettingName.SplashPage).Equals("1"))
                {
                    mp1.Show();
                }
            }
            else
            {
                loadDashboardMenuButtonsControls();
            }
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// Builds the dashboard link buttons from the user's menu rows, registers them in
    /// ScreenControls, and on first load opens the first report.
    /// </summary>
    protected void loadDashboardMenuButtonsControls()
    {
        try
        {
            // Convert.ToInt32 turns a missing session value into 0 instead of throwing.
            int userid = Convert.ToInt32(Session["userid"]);
            // Selects the user's visible dashboard child menus (parent id above 0) with their
            // report header id and caption, in dashboard order.
            DataTable dt = QueryExecuteObject.dataTable("select wrh_id, wrm_isdashboard_caption " +
                " from web_report_menus as wrm " +
                " inner join web_report_user_menu as wrum on wrum.wrum_menu_id=wrm.wrm_id and wrum.wrum_user_id=" + userid + 
                " inner join web_report_header as wrh on wrh.wrh_id=wrm.wrm_screen_id "+
                " where wrm.wrm_parent_id>0 and wrm.wrm_isdashboard=1 and wrm.wrm_visible=1 " +
                " order by wrm_dashboard_order");
            // Ends up holding the button with the lowest wrm_dashboard_order, which is opened
            // automatically on first load.
            LinkButton firstbutton = null; 

            // All buttons go into one cell, so they render together in a single table row.
            TableCell cell = new TableCell();
            // Cleared because the list is rebuilt on every request; without this, lnkbutton_Click
            // would restyle duplicate entries.
            UniquePageIdControl.ScreenControls.Clear(); 
            foreach (DataRow dr in dt.Rows)
            {
                // A row that fails, for example an id that does not convert, is skipped silently,
                // and the remaining rows still get buttons.
                try
                {
                    int reportid = Convert.ToInt32(dr["wrh_id"].ToString());
                    string caption = dr["wrm_isdashboard_caption"].ToString();
                    LinkButton lnkb = new LinkButton();
                    // The ID must be the same on each request so the postback maps to the same
                    // button. lnkbutton_Click strips the prefix to recover the report id; for
                    // example, report 42 becomes "lnkb_42" and then 42 again.
                    lnkb.ID = "lnkb_" + reportid.ToString();
                    lnkb.Text = caption;
                    lnkb.Click += new EventHandler(lnkbutton_Click);

                    lnkb.CssClass = "btn btn-success buttonMargin";
                    UniquePageIdControl.ScreenControls.Add(Tuple.Create(lnkb.ID, (object)lnkb)); 
                    if (firstbutton == null)
                    {
                        firstbutton = lnkb; 
                    }
                    cell.Controls.Add(lnkb);
                }
                catch
                {
                }
            }
            // When the user has no dashboard rows, nothing is added to the menu div.
            if (cell.Controls.Count > 0)
            {
                TableRow tr = new TableRow();
                tr.Controls.Add(cell);
                divDashboardMenuButtons.Controls.Add(tr);
            }
            // Only on first load is a report opened here. On postback the clicked button's own
            // Click event selects the report, so the first one is not bound over it.
            if (firstbutton != null && !IsPostBack)
            {
                lnkbutton_Click(firstbutton, new EventArgs()); 
            } 

        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// Handles clicks on link cells (ButtonField columns). It finds the clicked data row, replaces
    /// the date screen variables and writes the linked report URL that webcommon.getLinkReportURL
    /// builds.
    /// </summary>
    protected void gvReportDetail_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        try
        {
            // For a ButtonField, CommandArgument is the row index. It is used against
            // OrginalPageGridView because only that grid has the rowid column, and it is bound to
            // the same table as gvReportDetail, so the indices match.
            int index = Convert.ToInt32(e.CommandArgument);
            int rowid = Convert.ToInt32(UniquePageIdControl.OrginalPageGridView.Rows[index].Cells[webcommon.GetGridViewColumnIndex(UniquePageIdControl.OrginalPageGridView, "rowid")].Text);

            // No matching rowid means the click is ignored.
            DataRow[] foundrows = UniquePageIdControl.ReportResultDataTable.Select("rowid=" + rowid);
            if(foundrows.Length.Equals(0))
            {
                return;
            }
            DataRow drGridSelectedRow = foundrows[0]; 

            // Group total rows and grand total rows are not linked; only ordinary data rows
            // produce a URL. The flags are stored as text such as "True", which Convert.ToBoolean
            // parses.
            if (!(Convert.ToBoolean(drGridSelectedRow["IsGroupTotalRow"].ToString()) || Convert.ToBoolean(drGridSelectedRow["IsTotalRow"].ToString())))
            {
                string fromdate = "", todate = "";
                webcommon.getDateType("TM", out fromdate, out todate);
                // Removes every fromdate and todate entry, matched case-insensitively. After each
                // removal, i is set to -1 so the scan restarts from the first item, because
                // removal shifts the later items. Example: [ReportId, fromdate, todate] loses
                // fromdate at 1; the restart finds todate now at 1 and removes it; a third pass
                // finds nothing.
                for(int i=0;i< UniquePageIdControl.ScreenVariable.Count;i++)
                {
                    Tuple<string, object> tpl = UniquePageIdControl.ScreenVariable[i];
                    if (tpl.Item1.ToLower().Equals("fromdate"))
                    {
                        UniquePageIdControl.ScreenVariable.Remove(tpl);
                        i = -1;
                    }
                    else if (tpl.Item1.ToLower().Equals("todate"))
                    {
                        UniquePageIdControl.ScreenVariable.Remove(tpl);
                        i = -1; 
                    }
                }
                UniquePageIdControl.ScreenVariable.Add(Tuple.Create("fromdate", (object)fromdate));
                UniquePageIdControl.ScreenVariable.Add(Tuple.Create("todate", (object)todate));
                // The (int) cast needs the stored report id to be a boxed int, which is how
                // lnkbutton_Click stores it. e.CommandName is the field name set on the
                // ButtonField.
                string redirectURL = webcommon.getLinkReportURL((int)UniquePageIdControl.getScreenVariableValue("reportid"), e.CommandName, drGridSelectedRow, UniquePageIdControl.ScreenVariable); 
                // The URL is written into the response body rather than used for a server
                // redirect.
                Response.Write(redirectURL);      
            }
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }

    }
    /// <summary>
    /// Marks the clicked button as selected, resets the screen variables to the chosen report and
    /// the session user, then rebinds the grid. It is called both by real clicks and directly on
    /// first load.
    /// </summary>
    protected void lnkbutton_Click(Object sender, EventArgs e)
    {
        try
        {

            LinkButton currentlnkb = (LinkButton)sender;
            // The clicked button gets white text and every other registered button black; no
            // button ends up bold.
            foreach (Tuple<string, object> tpl in UniquePageIdControl.ScreenControls)
            {
                if (tpl.Item1.Equals(currentlnkb.ID))
                {
                    currentlnkb.ForeColor = System.Drawing.Color.White;
                    currentlnkb.Font.Bold = false;
                }
                else if (tpl.Item2 is LinkButton)
                {
                    LinkButton lnkb = (LinkButton)tpl.Item2;
                    lnkb.Font.Bold = false;
                    lnkb.ForeColor = System.Drawing.Color.Black;
                }
            }

            // Recovers the report id from the button ID set when the button was built.
            int reportid = Convert.ToInt32(currentlnkb.ID.Replace("lnkb_", ""));
            long userid = long.Parse(Session["userid"].ToString());
            // A missing designationid in session makes long.Parse throw; the catch logs it and the
            // grid is not rebound.
            long designationid = long.Parse(Session["designationid"].ToString());
            // Only these three variables remain; RowCommand later appends fromdate and todate.
            UniquePageIdControl.ScreenVariable.Clear();
            UniquePageIdControl.ScreenVariable.Add(Tuple.Create("ReportId", (object)reportid));
            UniquePageIdControl.ScreenVariable.Add(Tuple.Create("UserId", (object)userid));
            UniquePageIdControl.ScreenVariable.Add(Tuple.Create("DesignationId", (object)designationid));
            BindGrid();
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// Loads all metadata for the selected report, runs the report query, stores every table on
    /// UniquePageIdControl, builds the columns, binds the three grids, applies styles and hides
    /// columns. The order matters: columns before binding, binding before styling.
    /// </summary>
    private void BindGrid()
    {
        try
        {
            // Clearing first means a failure later in the method leaves an empty grid instead of
            // the previous report.
            gvReportDetail.DataSource = null;
            gvReportDetail.Columns.Clear();
            gvReportDetail.DataBind();

            long reportid = long.Parse(UniquePageIdControl.getScreenVariableValue("ReportId").ToString());
            long userid = long.Parse(UniquePageIdControl.getScreenVariableValue("UserId").ToString());

            // New grids are created each time so no columns from the previous report remain.
            UniquePageIdControl.OrginalPageGridView = new GridView();
            UniquePageIdControl.PageGridView = new GridView(); 

                 // The header query gets " and wrh_id=", while the other queries get " where ...".
                 // So reportHeaderSelectQuery must already end inside a WHERE clause.
                 UniquePageIdControl.ReportHeaderDataTable = QueryExecuteObject.dataTable(webcommon.reportHeaderSelectQuery + " and wrh_id=" + reportid);
                
                UniquePageIdControl.ReportDetailDataTable = QueryExecuteObject.dataTable(webcommon.reportDetailSelectQuery + " where wrd_wrh_id=" + reportid + " order by wrd_display_order");
                // A copy is passed by ref to executeReportQuery. Whatever comes back replaces
                // ReportDetailDataTable below.
                DataTable orgReportDetailDataTable = UniquePageIdControl.ReportDetailDataTable.Copy(); 
                 
                UniquePageIdControl.ReportLinkPageDataTable = QueryExecuteObject.dataTable(webcommon.linkReportSelectQuery + " where wlr_wrh_id=" + reportid + " order by wlr_id");
                DataTable ReportGridColumnGroupHeaderDataTable = QueryExecuteObject.dataTable(webcommon.reportColumnGroupHeaderSelectQuery + " where wcgh_wrh_id=" + reportid + " order by wcgh_order");
                // The report id is substituted textually for the @reportid placeholder.
                UniquePageIdControl.ReportGridPropertiesDataTable = QueryExecuteObject.dataTable(webcommon.reportGridPropertiesSettingSelectQuery.Replace("@reportid", UniquePageIdControl.getScreenVariableValue("ReportId").ToString()));
                DataTable ReportColumnStatementStyleColors = webcommon.ReportDataTableStatementStyleColors();
                DataTable ReportResultOrginalDataTable = new DataTable();
                // Returns the result table used for display and hands back, through ref, the
                // original results, the field details, the per-cell style rows and the column
                // group headers. All of these are stored on UniquePageIdControl next.
                UniquePageIdControl.ReportResultDataTable = webcommon.executeReportQuery(reportid, UniquePageIdControl.ScreenVariable, ref ReportResultOrginalDataTable, ref orgReportDetailDataTable, ref ReportColumnStatementStyleColors, ref ReportGridColumnGroupHeaderDataTable);
                UniquePageIdControl.ReportGridColumnGroupHeaderDataTable = ReportGridColumnGroupHeaderDataTable;
                UniquePageIdControl.ReportColumnStatementStyleColors = ReportColumnStatementStyleColors;
                UniquePageIdControl.ReportDetailDataTable = orgReportDetailDataTable;
                // Clone copies the schema and Merge copies the rows, giving a separate table.
                UniquePageIdControl.OrgionalReportResultDataTable = ReportResultOrginalDataTable.Clone();
                UniquePageIdControl.OrgionalReportResultDataTable.Merge(ReportResultOrginalDataTable);
                DataRow[] rows = UniquePageIdControl.ReportResultDataTable.Select("IsGroupRow=1");
                // Starts as an empty table with the link schema. When link rows exist, it keeps
                // only the first link (lowest wlr_id) for each distinct field, so each linked
                // field appears once. CopyToDataTable throws on an empty sequence, which is why
                // the row-count guard is there.
                UniquePageIdControl.ReportLinkPageGroupDataTable = UniquePageIdControl.ReportLinkPageDataTable.Clone();
                if (UniquePageIdControl.ReportLinkPageDataTable.Rows.Count > 0)
                {
                    UniquePageIdControl.ReportLinkPageGroupDataTable =
                        (from r in UniquePageIdControl.ReportLinkPageDataTable.AsEnumerable()
                         group r by new { GroupKey = r["wlr_wrd_id"], caption = r["wrd_caption"], fieldname = r["wrd_field_name"] } into g
                         select g.OrderBy(r => r["wlr_id"]).First())
                        .CopyToDataTable();
                }
                // Builds identical columns in all three grids and returns the indices that must be
                // hidden once binding is done.
                List<int> gridcolumnhide = GridViewColumnAdded();
                // OrginalPageGridView is bound to the same table, so its row i matches row i of
                // gvReportDetail.
                UniquePageIdControl.OrginalPageGridView.DataSource = UniquePageIdControl.ReportResultDataTable;
                UniquePageIdControl.OrginalPageGridView.DataBind();
                gvReportDetail.DataSource = UniquePageIdControl.ReportResultDataTable;
                gvReportDetail.DataBind();

                // Without column group headers, the header row is placed in the table head here.
                // With group headers, gvReportDetail_RowCreated handles it.
                if (ReportGridColumnGroupHeaderDataTable.Rows.Count == 0)
                {
                    try
                    {

                        gvReportDetail.UseAccessibleHeader = true;
                        if (gvReportDetail.HeaderRow != null)
                        {
                            gvReportDetail.HeaderRow.TableSection = TableRowSection.TableHeader;
                        }
                    }
                    catch (Exception)
                    {
                    }
                } 
                UniquePageIdControl.PageGridView.DataSource = UniquePageIdControl.ReportResultDataTable;
                UniquePageIdControl.PageGridView.DataBind();
                // Styling reads bound cells, so it must run after DataBind.
                setGridViewRowColor();
                // The indices line up in gvReportDetail and PageGridView because the same fields
                // are added to all three grids in the same order. Only OrginalPageGridView gets
                // three extra columns, and those come at the end.
                foreach (var i in gridcolumnhide)
                {
                    gvReportDetail.Columns[i].Visible = false;
                    UniquePageIdControl.PageGridView.Columns[i].Visible = false;
                }
            
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// Adds one column per report field, plus the GroupColumn and IsGroupRow helper columns, to all
    /// three grids. It sets the grid width style and adds three extra flag columns to
    /// OrginalPageGridView alone. Returns the indices of columns that are added but should be
    /// hidden.
    /// </summary>
    List<int> GridViewColumnAdded()
    {
        gvReportDetail.Columns.Clear();
        UniquePageIdControl.PageGridView.Columns.Clear();
        UniquePageIdControl.OrginalPageGridView.Columns.Clear(); 
        DataRow[] SummaryRows = UniquePageIdControl.ReportResultDataTable.Select("IsGroupRow=1");
        bool IsSummaryRowsAvailable = SummaryRows.Length > 0;
        int gridwidth = 0; 
        List<int> gridcolumnhide = new List<int>();
        // Sorting by wrd_visible descending puts visible fields first, so the first column added
        // is normally a visible one.
        DataRow[] drs = UniquePageIdControl.ReportDetailDataTable.Select("", "wrd_visible desc");
        foreach (DataRow dr in drs)
        {
            bool isLinkField = false;
            string fieldtype = dr["wrd_field_datatype"].ToString();
            string fieldname = dr["wrd_field_name"].ToString();
            string caption = dr["wrd_caption"].ToString();
            int width = Convert.ToInt32(dr["wrd_column_width"].ToString());
            bool isvisilble = Convert.ToBoolean(dr["wrd_visible"].ToString());
            bool ishideifempty = Convert.ToBoolean(dr["wrd_hide_empty_zero"].ToString());
            if (isvisilble)
            {
                // Only visible widths count toward the grid's minimum width.
                gridwidth = gridwidth + width;
            }
            if (UniquePageIdControl.ReportLinkPageGroupDataTable != null)
            {
                // A field is a link column when the deduplicated link table has a row for its
                // field name.
                DataRow[] linkrows = UniquePageIdControl.ReportLinkPageGroupDataTable.Select("wrd_field_name='" + fieldname + "'");
                if (linkrows.Length > 0)
                {
                    isLinkField = true;
                }
            }
            bool isshowcolumn = true;
            // With hide-if-empty set, string columns are kept only if some value is non-blank, and
            // other columns only if some value is above 0. A numeric column holding only zeros and
            // negatives is therefore not added at all.
            if (ishideifempty)
            {
                DataRow[] filterrows = null;
                if (fieldtype.ToLower().Equals("string"))
                {
                    filterrows = UniquePageIdControl.ReportResultDataTable.Select("ltrim(rtrim(" + fieldname + "))<>''", "");
                }
                else
                {
                    filterrows = UniquePageIdControl.ReportResultDataTable.Select(fieldname + ">0", "");
                }
                isshowcolumn = filterrows.Length > 0 ? true : false;
            }
            if (isshowcolumn)
            {
                // Link fields become ButtonFields whose CommandName is the field name; RowCommand
                // receives that name on click.
                if (isLinkField)
                {
                    ButtonField bfield = new ButtonField();
                    bfield.ButtonType = ButtonType.Link;
                    bfield.DataTextField = fieldname;
                    if (fieldtype.ToLower().Equals("double"))
                    {
                        bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                    }
                    bfield.HeaderText = caption;
                    bfield.ItemStyle.Width = width;
                    bfield.HeaderStyle.CssClass = "gridcaption-align";
                    bfield.CommandName = fieldname;
                    gvReportDetail.Columns.Add(bfield);
                    // The same field object is added to all three grids so their column indices
                    // stay aligned.
                    UniquePageIdControl.PageGridView.Columns.Add(bfield);
                    UniquePageIdControl.OrginalPageGridView.Columns.Add(bfield);
                }
                else
                {
                    BoundField bfield = new BoundField();
                    bfield.DataField = fieldname;
                    if (fieldtype.ToLower().Equals("double"))
                    {
                        bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                    }
                    bfield.HeaderText = caption;
                    bfield.ItemStyle.Width = width;
                    bfield.HeaderStyle.CssClass = "gridcaption-align";
                    gvReportDetail.Columns.Add(bfield);
                    UniquePageIdControl.PageGridView.Columns.Add(bfield);
                    UniquePageIdControl.OrginalPageGridView.Columns.Add(bfield);
                }
            }
            // This is the index of the last column in OrginalPageGridView. When the current field
            // was skipped, it points at the previous column, so the hide check also requires
            // isshowcolumn.
            int columncount = UniquePageIdControl.OrginalPageGridView.Columns.Count - 1;
            if (!isvisilble && isshowcolumn)
            {
                gridcolumnhide.Add(columncount);
            }

            // Triggers once, right after the first column is added, so GroupColumn lands at index
            // 1 and IsGroupRow at index 2. Example: fields A, B give A=0, GroupColumn=1,
            // IsGroupRow=2, B=3. setGridViewRowColor relies on GroupColumn being cell 1.
            if (columncount.Equals(0))
            {
                BoundField bfield = new BoundField();
                bfield.DataField = "GroupColumn";
                bfield.HeaderText = "GroupColumn";
                gvReportDetail.Columns.Add(bfield);
                UniquePageIdControl.PageGridView.Columns.Add(bfield);
                UniquePageIdControl.OrginalPageGridView.Columns.Add(bfield);
                columncount = UniquePageIdControl.OrginalPageGridView.Columns.Count - 1;
                // GroupColumn is hidden only when the results have no group rows; IsGroupRow is
                // always hidden.
                if (!IsSummaryRowsAvailable)
                {
                    gridcolumnhide.Add(columncount);
                }
                bfield = new BoundField();
                bfield.DataField = "IsGroupRow";
                bfield.HeaderText = "IsGroupRow";
                gvReportDetail.Columns.Add(bfield);
                UniquePageIdControl.PageGridView.Columns.Add(bfield);
                UniquePageIdControl.OrginalPageGridView.Columns.Add(bfield);
                columncount = UniquePageIdControl.OrginalPageGridView.Columns.Count - 1;
                gridcolumnhide.Add(columncount);
            }
        }
        // Minimum width as a percentage. Example: visible widths totalling 1200 and
        // ScreenPixelsWidth 640 give 120000 / 1280 = 93 in integer division, plus 3.5 makes
        // "96.5%".
        int resolutioncount = Request.Browser.ScreenPixelsWidth*2;
        double pagewidthpix = gridwidth * 100 / resolutioncount;
        pagewidthpix = pagewidthpix + 3.50;
        gvReportDetail.CssClass = "table table-striped table-bordered vertical tableheaderfreeze dashboardgridviewwidth";
        gvReportDetail.Style.Add("min-width", pagewidthpix + "%");
        {
            // These flag columns go only into OrginalPageGridView and come last, so the shared
            // column indices are not shifted. Other methods find them by header text through
            // webcommon.GetGridViewColumnIndex.
            BoundField bfield = new BoundField();
            bfield.HeaderText = "rowid";
            bfield.DataField = "rowid";
            UniquePageIdControl.OrginalPageGridView.Columns.Add(bfield);
            bfield = new BoundField();
            bfield.HeaderText = "IsGroupTotalRow";
            bfield.DataField = "IsGroupTotalRow";
            UniquePageIdControl.OrginalPageGridView.Columns.Add(bfield);
            bfield = new BoundField();
            bfield.HeaderText = "IsTotalRow";
            bfield.DataField = "IsTotalRow";
            UniquePageIdControl.OrginalPageGridView.Columns.Add(bfield);
        }
        return gridcolumnhide;
    }
    /// <summary>
    /// Applies styles to gvReportDetail. It sets column header colors, turns group rows into
    /// spanning rows, and chooses cell styles by row kind and per-cell statement rows. It also
    /// formats values of columns that are not link columns. Row flags are read from
    /// OrginalPageGridView at the same row index.
    /// </summary>
    void setGridViewRowColor()
    {
        try
        {
            for (int i = 0; i < gvReportDetail.Columns.Count; i++)
            {
                string columncaption = gvReportDetail.Columns[i].HeaderText;
                // Columns are matched to field details by caption, with single quotes doubled for
                // the Select filter syntax. Helper columns such as GroupColumn have no match and
                // stay unstyled.
                DataRow[] filterrows = UniquePageIdControl.ReportDetailDataTable.Select("wrd_caption='" + columncaption.Replace("'", "''") + "'");
                if (filterrows.Length > 0)
                {
                    GridProperties GridPropertiesObject = new GridProperties("CH", Convert.ToInt32(filterrows[0]["wrd_id"].ToString()), UniquePageIdControl.ReportGridPropertiesDataTable, null);
                    //Header Columns Style
                    UniquePageIdControl.OrginalPageGridView.Columns[i].HeaderStyle.ForeColor = ColorTranslator.FromHtml(GridPropertiesObject.ForeColor);
                    UniquePageIdControl.PageGridView.Columns[i].HeaderStyle.ForeColor = ColorTranslator.FromHtml(GridPropertiesObject.ForeColor);
                    gvReportDetail.Columns[i].HeaderStyle.ForeColor = ColorTranslator.FromHtml(GridPropertiesObject.ForeColor);
                    UniquePageIdControl.OrginalPageGridView.Columns[i].HeaderStyle.BackColor = ColorTranslator.FromHtml(GridPropertiesObject.BackColor);
                    UniquePageIdControl.PageGridView.Columns[i].HeaderStyle.BackColor = ColorTranslator.FromHtml(GridPropertiesObject.BackColor);
                    gvReportDetail.Columns[i].HeaderStyle.BackColor = ColorTranslator.FromHtml(GridPropertiesObject.BackColor);
                    gvReportDetail.Columns[i].HeaderStyle.Font.Bold = GridPropertiesObject.FontBold;
                    gvReportDetail.Columns[i].HeaderStyle.Font.Italic = GridPropertiesObject.FontItalic;

                }

            }
            // Each flag is read as text; the "&nbsp;" that an empty bound cell shows is treated as
            // empty, and empty becomes "false" before Convert.ToBoolean.
            foreach (GridViewRow gr in gvReportDetail.Rows)
            {
                string groupcolumn = "";
                string groupcolumnvalue = "";
                bool IsGroupRow = false, IsGroupTotalRow = false, IsTotalRow = false;
                int index = webcommon.GetGridViewColumnIndex(UniquePageIdControl.OrginalPageGridView, "GroupColumn");
                groupcolumn = UniquePageIdControl.OrginalPageGridView.Rows[gr.RowIndex].Cells[index].Text;
                groupcolumn = groupcolumn.Equals("&nbsp;") ? "" : groupcolumn;
                groupcolumnvalue = groupcolumn.Trim().Length > 0 ? groupcolumn : "";
                index = webcommon.GetGridViewColumnIndex(UniquePageIdControl.OrginalPageGridView, "IsGroupRow");
                groupcolumn = UniquePageIdControl.OrginalPageGridView.Rows[gr.RowIndex].Cells[index].Text;
                groupcolumn = groupcolumn.Equals("&nbsp;") ? "" : groupcolumn;
                groupcolumn = groupcolumn.Trim().Length.Equals(0) ? "false" : groupcolumn;
                IsGroupRow = Convert.ToBoolean(groupcolumn);
                index = webcommon.GetGridViewColumnIndex(UniquePageIdControl.OrginalPageGridView, "IsGroupTotalRow");
                groupcolumn = UniquePageIdControl.OrginalPageGridView.Rows[gr.RowIndex].Cells[index].Text;
                groupcolumn = groupcolumn.Equals("&nbsp;") ? "" : groupcolumn;
                groupcolumn = groupcolumn.Trim().Length.Equals(0) ? "false" : groupcolumn;
                IsGroupTotalRow = Convert.ToBoolean(groupcolumn);
                index = webcommon.GetGridViewColumnIndex(UniquePageIdControl.OrginalPageGridView, "IsTotalRow");
                groupcolumn = UniquePageIdControl.OrginalPageGridView.Rows[gr.RowIndex].Cells[index].Text;
                groupcolumn = groupcolumn.Equals("&nbsp;") ? "" : groupcolumn;
                groupcolumn = groupcolumn.Trim().Length.Equals(0) ? "false" : groupcolumn;
                IsTotalRow = Convert.ToBoolean(groupcolumn);
                // A row with a group value that is not a group row shows its first cell normally
                // and hides cell 1, the GroupColumn cell.
                if (!groupcolumnvalue.Trim().Equals("") && (!IsGroupRow))
                {
                    gr.Cells[0].ColumnSpan = 1;
                    gr.Cells[1].Visible = false;
                    groupcolumnvalue = "";
                }
                else if (!groupcolumnvalue.Trim().Equals(""))
                {
                    // A group row's first cell spans the whole row, and its other cells are
                    // hidden, unless it is also a group total row. In that case every cell stays
                    // visible with span 1. The GroupColumn column is then hidden for the whole
                    // grid.
                    if ((IsGroupRow))
                    {
                        GridProperties GridPropertiesObject = new GridProperties("GRP", 0, UniquePageIdControl.ReportGridPropertiesDataTable, null);
                        gr.Cells[0].ColumnSpan = IsGroupTotalRow ? 1 : gr.Cells.Count;
                        gr.Cells[0].ForeColor = ColorTranslator.FromHtml(GridPropertiesObject.ForeColor);
                        gr.Cells[0].Font.Bold = GridPropertiesObject.FontBold;
                        gr.Cells[0].Font.Italic = GridPropertiesObject.FontItalic;
                        gr.Cells[0].Font.Underline = false;
                        gr.Cells[0].BackColor = ColorTranslator.FromHtml(GridPropertiesObject.BackColor);
                        for (int i = 1; i < gr.Cells.Count; i++)
                        {
                            gr.Cells[i].Visible = IsGroupTotalRow ? true : false;
                        }
                        //hide gruop column colunm
                        gvReportDetail.Columns[1].Visible = false; 
                    }
                }
                // i1 follows the cell position, which equals the column index in gvReportDetail.
                // An unparsable rowid leaves rowid at 0.
                int i1 = -1;
                index = webcommon.GetGridViewColumnIndex(UniquePageIdControl.OrginalPageGridView, "rowid");
                string rowid1 = UniquePageIdControl.OrginalPageGridView.Rows[gr.RowIndex].Cells[index].Text;
                int rowid = 0;
                int.TryParse(rowid1, out rowid);
                foreach (DataControlFieldCell dc in gr.Cells)
                {
                    i1++;
                    string columncaption = gvReportDetail.Columns[i1].HeaderText;
                    DataRow[] filterrows = UniquePageIdControl.ReportDetailDataTable.Select("wrd_caption='" + columncaption.Replace("'", "''") + "'");
                    if (filterrows.Length > 0)
                    {
                        int reportdetailid= Convert.ToInt32(filterrows[0]["wrd_id"].ToString());
                        string fieldname = filterrows[0]["wrd_field_name"].ToString();
                        GridProperties GridPropertiesObject;
                        bool islinkedfield = false;
                        //getting the properties based on row, group row, total row      
                        if (IsGroupRow && (!IsGroupTotalRow))
                        {
                            //If the is groupname. Here groupname column is not visble, but our front end grouped column will have the values.
                            GridPropertiesObject = new GridProperties("GRP", reportdetailid, UniquePageIdControl.ReportGridPropertiesDataTable, null);
                        }
                        else if (IsGroupTotalRow)
                        {
                            if (IsGroupRow)
                            {
                                GridPropertiesObject = new GridProperties("GRP", reportdetailid, UniquePageIdControl.ReportGridPropertiesDataTable, null);
                            }
                            else
                            {
                                GridPropertiesObject = new GridProperties("GRPT", reportdetailid, UniquePageIdControl.ReportGridPropertiesDataTable, null);
                            }
                        }
                        else if (IsTotalRow)
                        {
                            GridPropertiesObject = new GridProperties("RPT", reportdetailid, UniquePageIdControl.ReportGridPropertiesDataTable, null);
                        }
                        else
                        {
                            //based on statements also will allow to setup the properties for individual cell.
                            DataRow[] statementrow = UniquePageIdControl.ReportColumnStatementStyleColors.Select("rowid=" + rowid + " and fieldname='" + fieldname + "'");
                            GridPropertiesObject = new GridProperties("RW", reportdetailid, UniquePageIdControl.ReportGridPropertiesDataTable, statementrow);
                            DataRow[] linkrow = UniquePageIdControl.ReportLinkPageDataTable.Select("wlr_wrd_id=" + reportdetailid);
                            if (linkrow.Length > 0)
                            {
                                islinkedfield = true;
                            }
                        }
                        if (GridPropertiesObject != null)
                        {
                            if (!islinkedfield)
                            {
                                dc.ForeColor = ColorTranslator.FromHtml(GridPropertiesObject.ForeColor);
                            }
                            dc.Font.Bold = GridPropertiesObject.FontBold;
                            dc.Font.Italic = GridPropertiesObject.FontItalic;
                            dc.Font.Underline = false;
                            dc.BackColor = ColorTranslator.FromHtml(GridPropertiesObject.BackColor);
                            // Example: CellToolTip "Overdue" on column "Amount" gives "Overdue
                            // [Amount]"; with no tooltip, the caption alone is used.
                            dc.ToolTip = GridPropertiesObject.CellToolTip.Trim().Length > 0 ? GridPropertiesObject.CellToolTip + " [" + columncaption + "]" : columncaption;
                            // Blink is rendered with literal tags around the text, with strike
                            // tags inside when strikeout is also set. Without blink, strikeout
                            // uses the cell font instead.
                            if (GridPropertiesObject.Blink.Equals(1))
                            {
                                if (GridPropertiesObject.FontStrikeout)
                                {
                                    dc.Text = "<blink> <strike> " + dc.Text + "</strike> </blink>";
                                }
                                else
                                {
                                    dc.Text = "<blink>" + dc.Text + "</blink>";
                                }
                            }
                            else
                            {
                                if (GridPropertiesObject.FontStrikeout)
                                {
                                    dc.Font.Strikeout = GridPropertiesObject.FontStrikeout;
                                }
                            }
                        }
                    }
                    //getting the fieldtype defined at report fields to format
                    string headername = gvReportDetail.HeaderRow.Cells[i1].Text;
                    // reportdetailid below comes from the earlier caption match for this same
                    // column.
                    DataRow[] drs = UniquePageIdControl.ReportDetailDataTable.Select("wrd_caption='" + headername + "'");
                    if (drs.Length > 0)
                    {
                        string fieldtype = drs[0]["wrd_field_datatype"].ToString();
                        bool showcurrencysymbol = Convert.ToBoolean((drs[0]["wrd_currency_symbol"].ToString()));
                        bool useroundoff = Convert.ToBoolean((drs[0]["wrd_use_roundoff"].ToString()));
                        int roundoff_decimal = Convert.ToInt32((drs[0]["wrd_roundoff_decimal"].ToString()));
                        bool HideDecimalValue = Convert.ToBoolean(drs[0]["wrd_hide_decimal_value"].ToString());
                        bool ZeroValueReplaceEmpty = Convert.ToBoolean(drs[0]["wrd_zero_value_replace_empty"].ToString());
                        int reportdetailid = Convert.ToInt32(filterrows[0]["wrd_id"].ToString());
                        bool islinkall = false;
                        DataRow[] linkallrow = UniquePageIdControl.ReportLinkPageDataTable.Select("wlr_wrd_id=" + reportdetailid);
                        if (linkallrow.Length > 0)
                        {
                            islinkall = true;
                        }
                        // Link columns keep their text as bound; only other columns are
                        // reformatted.
                        if (!islinkall)
                        {
                            string cellhtml = dc.Text;
                            // Tags are stripped first so the rounding and comma formatting see
                            // only the value. Strike tags appear only together with blink, so
                            // strike alone never has to be restored.
                            bool isBlink = cellhtml.Contains("<blink>") ? true : false;
                            bool isStrike = cellhtml.Contains("<strike>") ? true : false;
                            if (isBlink)
                            {
                                cellhtml = cellhtml.Replace("<blink>", "").Replace("</blink>", "").Trim();
                            }
                            if (isStrike)
                            {
                                cellhtml = cellhtml.Replace("<strike>", "").Replace("</strike>", "").Trim();
                            }
                            if (fieldtype.ToLower().Equals("double"))
                            {
                                // For double fields, rounding runs before comma formatting, so the
                                // comma format applies to the rounded value.
                                if (useroundoff)
                                {
                                    cellhtml = webcommon.roundoffNumber(cellhtml, roundoff_decimal);
                                }
                                cellhtml = webcommon.numberWithCommaFormat(cellhtml, showcurrencysymbol, HideDecimalValue);
                            }
                            cellhtml = webcommon.replaceZeroValueToEmpty(cellhtml, ZeroValueReplaceEmpty);
                            // Tags are put back only when something is left after the
                            // zero-to-empty replacement.
                            if (cellhtml.Length > 0)
                            {
                                if (isBlink && isStrike)
                                {
                                    cellhtml = "<blink> <strike> " + cellhtml + "</strike> </blink>";
                                }
                                else if (isBlink && !isStrike)
                                {
                                    cellhtml = "<blink>" + cellhtml + "</blink>";
                                }
                            }

                            dc.Text = cellhtml;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// When the header row is created and column group headers exist, an extra header row is added
    /// above it. It holds one cell per group header, spanning wcgh_column_span_count columns and
    /// styled from the group-header properties. The cells are sticky at top 0.
    /// </summary>
    protected void gvReportDetail_RowCreated(object sender, GridViewRowEventArgs e)
    {
        try
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                DataRow[] drs = UniquePageIdControl.ReportGridColumnGroupHeaderDataTable.Select("", "");
                if (drs.Length > 0)
                {
                    GridViewRow row = new GridViewRow(0, 0, DataControlRowType.DataRow, DataControlRowState.Insert);
                    row.TableSection = TableRowSection.TableHeader;
                    foreach (DataRow dr in drs)
                    {
                        int headerid = Convert.ToInt32(dr["wcgh_id"].ToString());
                        int spancount = Convert.ToInt32(dr["wcgh_column_span_count"].ToString());
                        string headername = dr["wcgh_caption"].ToString();
                        GridProperties GridPropertiesObject = new GridProperties("CGH", headerid, UniquePageIdControl.ReportGridPropertiesDataTable, null);
                        TableHeaderCell HeaderCell = new TableHeaderCell();
                        HeaderCell.Text = headername;
                        HeaderCell.Attributes.CssStyle["text-align"] = "center";
                        HeaderCell.Attributes.CssStyle["Border"] = "1px solid #6881c9"; 
                        HeaderCell.Attributes.CssStyle["font-weight"] = GridPropertiesObject.FontBold ? "bold" : "normal";
                        HeaderCell.Attributes.CssStyle["font-style"] = GridPropertiesObject.FontItalic ? "italic" : "normal";
                        HeaderCell.Attributes.CssStyle["background-color"] = GridPropertiesObject.BackColor;
                        HeaderCell.Attributes.CssStyle["position"] = "sticky";
                        HeaderCell.Attributes.CssStyle["top"] = "0";
                        HeaderCell.Attributes.CssStyle["box-sizing"] = "border-box";
                        HeaderCell.Attributes.CssStyle["line-height"] = "0.5";
                        HeaderCell.Attributes.CssStyle["color"] = GridPropertiesObject.ForeColor;
                        HeaderCell.ColumnSpan = spancount;
                        row.Cells.Add(HeaderCell);
                    }
                    // Controls[0] is the grid's inner table. Inserting at 0 places the group row
                    // above the column header row.
                    gvReportDetail.Controls[0].Controls.AddAt(0, row);
                }
                gvReportDetail.UseAccessibleHeader = true;
                e.Row.TableSection = TableRowSection.TableHeader;
            }
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }

    /// <summary>
    /// Adds an inline script that shows msg in a browser alert. Single quotes are escaped with a
    /// backslash so the message stays inside the JavaScript string literal.
    /// </summary>
    void ShowErrorMessageBox(String msg)
    {
        this.Page.Controls.Add(new LiteralControl("<script language='javascript'> window.alert(' Error : " + msg.Replace("'", "\\'") + "')</script>"));
    }
}
