/*
 * Lets a signed-in user choose which report menu entries each user may see, and stores those
 * choices in web_report_user_menu. Page_Load sends sessions without UserID to Login.aspx. On the
 * first request it fills the designation dropdown and the menu tree grid. Picking a designation
 * fills the user grid, and Save rewrites the menu rows of every checked user in one batch. A
 * per-user link instead loads that user's menus into gvMenuPopup, keeps the user id in
 * UniquePageIdControl for later postbacks, and locks the main controls until btnShow_Click
 * restores them. Both grids rely on AddChildItems putting each menu row directly after its parent.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.Web.UI.WebControls;

using System.Data.SqlClient;

using System.IO;
using System.Linq;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

public partial class MenuSettings : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (Session["UserID"] == null)
            {
                Response.Redirect("Login.aspx", true);
            }

            else
            {
                // Binding happens only on the first request. On postbacks the dropdown and grids
                // come back from view state, so the user's check marks survive until Save reads
                // them.
                if (!IsPostBack)
                {
                    // The maintenance flag is compared as text. Only "1" redirects; any other
                    // value lets the page load.
                    if (WebConfigINI.value(WebConfigINI.SectionName.WebReportConfig, WebConfigINI.SettingName.Maintenance).Equals("1"))
                    {
                        // Response.Redirect(url) also ends the response, so the binding below does
                        // not run in maintenance mode.
                        Response.Redirect("Maintenance.aspx");
                    }
                    BindUserInfo();
                    GetMenuData();
                    // btnShow only matters in popup mode, which lnkMenu_Click turns on.
                    btnShow.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }

    /// <summary>
    /// Fills ddlUserType from the designation procedure and puts a placeholder at index 0.
    /// ddlUserType_SelectedIndexChanged relies on that index, because it treats SelectedIndex 0 as
    /// no designation chosen.
    /// </summary>
    public void BindUserInfo()
    {
        try
        {
            DataTable _dt = QueryExecuteObject.dataTable("usp_web_designation_master");
            ddlUserType.DataSource = _dt;
            ddlUserType.DataTextField = "DSM_Name";
            ddlUserType.DataValueField = "DSM_ID";
            ddlUserType.DataBind();
            ddlUserType.Items.Insert(0, "--Select Designation--");
        }
        catch (Exception ex)
        {

            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// Builds the main menu grid from the non-divider menus. Rows with parent 0 are the roots,
    /// taken in wrm_order, and each root is expanded depth-first by AddChildItems. Clone copies
    /// only the columns, so BinddtMenu starts empty.
    /// </summary>
    private void GetMenuData()
    {
        try
        {
            string strMenu = "select wrm_id, wrm_name, wrm_isdivider, wrm_parent_id, wrm_screen_id, wrm_order, wrm_visible, wrm_isdashboard, wrm_isdashboard_caption from web_report_menus where wrm_isdivider=0";
            DataTable cDataTable = QueryExecuteObject.dataTable(strMenu);
            DataTable BinddtMenu = cDataTable.Clone();
            // A row is shown only if its chain of parents reaches a root in this result. A menu
            // whose parent is a divider, which the where clause excludes, is never added.
            DataRow[] drArrParentCategories = cDataTable.Select("wrm_parent_id=0", "wrm_order");
            foreach (DataRow drParent in drArrParentCategories)
            {
                AddChildItems(cDataTable, drParent, ref BinddtMenu);
            }
            gvMenuList.DataSource = BinddtMenu;
            gvMenuList.DataBind();
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }

    /// <summary>
    /// Appends drParent to BinddtMenu, then recurses into its children in wrm_order, which produces
    /// a pre-order listing. Example: roots A (id 1, order 1) and B (id 2, order 2), where 1 has
    /// children C (order 2) and D (order 1). The result is A, D, C, B. The check handlers assume
    /// children follow their parent.
    /// </summary>
    private void AddChildItems(DataTable cDataTable, DataRow drParent, ref DataTable BinddtMenu)
    {
        try
        {
            DataRow[] drArrChildCategories = cDataTable.Select("wrm_parent_id=" + drParent["wrm_id"], "wrm_order");
            if (drArrChildCategories.Length > 0)
            {
                // A DataRow cannot belong to two tables, so only its values are copied into a new
                // row of BinddtMenu.
                BinddtMenu.Rows.Add(drParent.ItemArray);
                foreach (DataRow drChild in drArrChildCategories)
                {
                    AddChildItems(cDataTable, drChild, ref BinddtMenu);
                }
            }
            else
            {
                BinddtMenu.Rows.Add(drParent.ItemArray);
            }
        }
        catch (Exception ex)
        {



            Log.writeLog(ex);
        }
    }

    /// <summary>
    /// Sets chkRowUser in every row of gvUserInfo to the header box's state. With no rows, nothing
    /// changes.
    /// </summary>
    protected void chkSelectAllUser_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox checkall = (CheckBox)this.chkSelectAllUser.FindControl("chkSelectAllUser");
            foreach (GridViewRow gvr in gvUserInfo.Rows)
            {
                if (checkall.Checked)
                {
                    foreach (GridViewRow row in gvUserInfo.Rows)
                    {
                        CheckBox ckh = (CheckBox)row.FindControl("chkRowUser");
                        ckh.Checked = true;
                    }
                }
                else
                {
                    foreach (GridViewRow row in gvUserInfo.Rows)
                    {
                        CheckBox ckh = (CheckBox)row.FindControl("chkRowUser");
                        ckh.Checked = false;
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
    /// Sets chkRowMenu in every row to the header state. Setting Checked in code does not raise
    /// CheckedChanged, so the parent and child cascade in chkRowMenu_CheckedChanged does not run
    /// here.
    /// </summary>
    protected void chkSelectAllMenu_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox checkall = (CheckBox)this.chkSelectAllMenu.FindControl("chkSelectAllMenu");
            foreach (GridViewRow gvr in gvMenuList.Rows)
            {
                if (checkall.Checked)
                {
                    foreach (GridViewRow row in gvMenuList.Rows)
                    {
                        CheckBox ckh = (CheckBox)row.FindControl("chkRowMenu");
                        ckh.Checked = true;
                    }
                }
                else
                {
                    foreach (GridViewRow row in gvMenuList.Rows)
                    {
                        CheckBox ckh = (CheckBox)row.FindControl("chkRowMenu");
                        ckh.Checked = false;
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
    /// Keeps the menu tree consistent when one row's box changes. Two Parent steps go from the
    /// checkbox to its cell and then to its GridViewRow. Blank labels count as 0. Ancestors are
    /// updated through parentMenuEnable, and then direct children copy this box's state. Example:
    /// checking menu 3 whose parent is 1 checks row 1 and any rows whose parent is 3.
    /// </summary>
    protected void chkRowMenu_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox Check = (CheckBox)sender;
            GridViewRow row = (GridViewRow)Check.Parent.Parent;
            string menuID = ((Label)row.Cells[0].FindControl("lblMenuID")).Text;
            if (menuID.Trim().Length.Equals(0))
                menuID = "0";
            int v_menuID = Convert.ToInt32(menuID);
            string parentId = ((Label)row.Cells[0].FindControl("wrm_parent_id")).Text;
            if (parentId.Trim().Length.Equals(0))
                parentId = "0";
            int v_parentId = Convert.ToInt32(parentId);
            if (v_parentId > 0)
            {

                parentMenuEnable(v_parentId, ref Check);
            }
            // Only rows whose parent label equals this id are changed. Those changes raise no
            // events, so grandchildren keep their state.
            if (v_menuID > 0)
            {
                int ichkMenu = 0;
                for (int i = 0; i < gvMenuList.Rows.Count; i++)
                {
                    string sMenuParent = ((Label)gvMenuList.Rows[i].Cells[0].FindControl("wrm_parent_id")).Text;
                    if (sMenuParent.Trim().Length.Equals(0))
                        sMenuParent = "0";
                    int v_MenuParent = Convert.ToInt32(sMenuParent);
                    if (v_MenuParent.Equals(v_menuID))
                    {
                        if (ichkMenu.Equals(0))
                        {
                            ichkMenu = v_menuID;
                        }
                        CheckBox _chkMenu = (CheckBox)gvMenuList.Rows[i].Cells[0].FindControl("chkRowMenu");
                        _chkMenu.Checked = Check.Checked;
                    }
                    if (ichkMenu > 0 && !ichkMenu.Equals(v_menuID))
                    {
                        break;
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
    /// Leaves for the dashboard without saving anything.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            Response.Redirect("dashboard.aspx");
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// Writes menu grants. If gvMenuPopup is visible, it edits the single user stored by
    /// lnkMenu_Click. Otherwise it uses the menu boxes of gvMenuList and every checked user in
    /// gvUserInfo. Every menu row goes into either the selected list or the not-selected list.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            #region Save button click
            List<string> _selectedMenu = new List<string>();
            List<string> _notSelectedMenu = new List<string>();
            List<string> _userIds = new List<string>();
            if (gvMenuPopup.Visible)
            {
                foreach (GridViewRow grow in gvMenuPopup.Rows)
                {
                    string menuID = ((Label)grow.Cells[0].FindControl("lblMenuID1")).Text;
                    if (((CheckBox)grow.FindControl("chkRowMenu1")).Checked)
                    {

                        _selectedMenu.Add(menuID);
                    }
                    else
                    {

                        _notSelectedMenu.Add(menuID);
                    }
                }
                _userIds.Add(UniquePageIdControl.getScreenVariableValue("UserId").ToString());
            }
            else
            {
                foreach (GridViewRow grow in gvMenuList.Rows)
                {
                    string menuID = ((Label)grow.Cells[0].FindControl("lblMenuID")).Text;
                    if (((CheckBox)grow.FindControl("chkRowMenu")).Checked)
                    {

                        _selectedMenu.Add(menuID);
                    }
                    else
                    {

                        _notSelectedMenu.Add(menuID);
                    }
                }
                foreach (GridViewRow grow in gvUserInfo.Rows)
                {
                    if (((CheckBox)grow.FindControl("chkRowUser")).Checked)
                    {
                        string UserID = ((Label)grow.Cells[0].FindControl("lblRepID")).Text;
                        _userIds.Add(UserID);
                    }
                }
            }
            List<string> _listcommand = new List<string >();
            // For each user, every listed menu is deleted, then each selected menu is inserted
            // again. The result is one row per selected menu, carrying the current designation and
            // date, and none for the rest. Example: 2 users and 5 menus with 3 checked gives 5
            // deletes plus 3 inserts per user, 16 commands in all.
            foreach (string _userid in _userIds)
            {
                foreach (string _menu in _notSelectedMenu)
                {
                    string _deletecmd = "delete from web_report_user_menu where wrum_user_id=" + SqlText(_userid) + " and wrum_menu_id=" + SqlText(_menu);
                    _listcommand.Add(_deletecmd);
                }
                foreach (string _item in _selectedMenu)
                {
                    
                    string _deletecmd = "delete from web_report_user_menu where wrum_user_id=" + SqlText(_userid) + " and wrum_menu_id=" + SqlText(_item);
                    _listcommand.Add(_deletecmd);
                }
                foreach (string _item in _selectedMenu)
                {
                    string _insercmd = "insert into web_report_user_menu (wrum_user_id,wrum_menu_id,wrum_user_designation_id,wrum_super_admin,wrum_createddate) values(" + SqlText(_userid) + "," + SqlText(_item) + "," + SqlText(ddlUserType.SelectedValue) + ",0,getdate())";
                    _listcommand.Add(_insercmd);
                }
            }
            // All commands go to BeginCommit with the report connection. If no user is checked,
            // the list is empty.
            QueryExecuteObject.BeginCommit(_listcommand, WebConfigINI.DatabaseConnetion(WebConfigINI.SectionName.WebReportConnection));


            // Runs only if BeginCommit did not throw. Reloading MenuSettings.aspx makes a fresh
            // request, so Page_Load rebinds everything and popup mode ends.
            ClientScript.RegisterStartupScript(this.Page.GetType(), "alert", "alert('Menu Settings Changed Successfully');window.location='MenuSettings.aspx';", true);
            #endregion
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
            // JavaScriptStringEncode escapes quotes in the message so it cannot break the alert's
            // string literal.
            ClientScript.RegisterStartupScript(this.Page.GetType(), "alert", "alert('Error : " + HttpUtility.JavaScriptStringEncode(ex.Message) + "');", true);
        }
    }


    /// <summary>
    /// Loads every report user and keeps those with the chosen designationid. For the placeholder,
    /// or when no user matches, the table is emptied but keeps its columns, so the grid binds to an
    /// empty table.
    /// </summary>
    protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DataTable _data = QueryExecuteObject.dataTable("select * from dbo.ufn_web_report_user()");
            DataRow[] rows = ddlUserType.SelectedIndex > 0 ? _data.Select("designationid=" + ddlUserType.SelectedValue) : new DataRow[0];
            // CopyToDataTable throws when given no rows, so it is called only when something
            // matched.
            if (rows.Length > 0)
                _data = rows.CopyToDataTable();
            else
                _data.Rows.Clear();
            gvUserInfo.DataSource = _data;
            gvUserInfo.DataBind();


        }
        catch (Exception ex)
        {


            Log.writeLog(ex);
        }
    }

    /// <summary>
    /// Shades top-level rows (parent 0 or less) blue and bold, and child rows aquamarine. The (int)
    /// cast requires wrm_parent_id to arrive as a boxed int. DBNull or another numeric type throws,
    /// and that row stays unstyled.
    /// </summary>
    protected void gvMenuList_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        try
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if ((int)DataBinder.Eval(e.Row.DataItem, "wrm_parent_id") <= 0)
                {
                    e.Row.BackColor = Color.DeepSkyBlue;
                    e.Row.Font.Bold = true;
                }
                else
                {
                    e.Row.BackColor = Color.Aquamarine;
                }
            }
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// CommandArgument carries the user id. All of that user's menu rows are deleted, and then the
    /// link is restyled with the hidespacedltlink class.
    /// </summary>
    protected void lnkDelete_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton _lnkDelete = (LinkButton)sender;
            DeleteMenuListItem(_lnkDelete.CommandArgument);
            _lnkDelete.CssClass = "hidespacedltlink";
        }
        catch (Exception ex)
        {

            Log.writeLog(ex);
        }

    }
    /// <summary>
    /// A blank or whitespace id does nothing. Otherwise every web_report_user_menu row for the
    /// quoted id is deleted.
    /// </summary>
    public void DeleteMenuListItem(string userid)
    {
        try
        {
            if (userid.Trim().Length > 0)
            {
                string _query = "delete from web_report_user_menu where wrum_user_id=" + SqlText(userid);
                DataTable _data = QueryExecuteObject.dataTable(_query);
                gvMenuPopup.DataSource = _data;
                gvMenuPopup.DataBind();
            }
        }
        catch (Exception ex)
        {


            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// The user id is stored in the screen variables before binding. btnSave_Click reads it on a
    /// later postback to know whose menus the popup shows. Clear() removes any id left by an
    /// earlier user.
    /// </summary>
    protected void lnkMenu_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton _lnkMenu = (LinkButton)sender;
            UniquePageIdControl.ScreenVariable.Clear();
            UniquePageIdControl.ScreenVariable.Add(Tuple.Create<string, Object>("UserId", _lnkMenu.CommandArgument));
            BindPopupGrid(_lnkMenu.CommandArgument);

        }
        catch (Exception ex)
        {

            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// Shows one user's menus in gvMenuPopup and switches the page into popup mode. This query has
    /// no divider filter, unlike GetMenuData. The left join keeps every menu and gives wrum_menu_id
    /// the menu id when the user has it, or 0 through isnull. Rows follow the same tree order as
    /// the main grid. A blank id leaves the page unchanged.
    /// </summary>
    public void BindPopupGrid(string userId)
    {
        try
        {
            if (userId.Trim().Length > 0)
            {
                string strMenu = "select wrm.wrm_id,wrm.wrm_name,wrm.wrm_parent_id,wrm.wrm_order, isnull(wrum.wrum_menu_id,0) as wrum_menu_id from web_report_menus as wrm left join web_report_user_menu as wrum on wrum.wrum_menu_id=wrm.wrm_id and wrum.wrum_user_id=" + SqlText(userId);
                DataTable cDataTable = QueryExecuteObject.dataTable(strMenu);
                DataTable BinddtMenu = cDataTable.Clone();
                DataRow[] drArrParentCategories = cDataTable.Select("wrm_parent_id=0", "wrm_order");
                foreach (DataRow drParent in drArrParentCategories)
                {
                    AddChildItems(cDataTable, drParent, ref BinddtMenu);
                }
                gvMenuPopup.DataSource = BinddtMenu;
                gvMenuPopup.DataBind();

                foreach (GridViewRow grw in gvMenuPopup.Rows)
                {
                    Label _lblUserMenuID = (Label)grw.FindControl("lblUserMenuID");
                    CheckBox _chkmenuPopup = (CheckBox)grw.FindControl("chkRowMenu1");
                    // Any text other than "0" counts as a granted menu. Example: a user holding
                    // menu 7 shows "7", so that box is checked.
                    if (!_lblUserMenuID.Text.Equals("0"))
                    {
                        _chkmenuPopup.Checked = true;
                    }
                    else
                    {
                        _chkmenuPopup.Checked = false;
                    }

                }



                // Hides the main menu grid, the search areas and the headers. It locks the user
                // grid and dropdown and disables Cancel, so Save works only on the popup.
                // btnShow_Click reverses each of these settings.
                gvMenuList.Visible = false;
                tblMenuHeaderDiv.Visible = false;
                btnSave.Enabled = true;
                btnCancel.Enabled = false;
                gvUserInfo.Enabled = false;
                ddlUserType.Enabled = false;
                systemsearch.Visible = false;
                searchmenu.Visible = false;


                tblHeaderUser.Visible = false;
                gvMenuPopup.Visible = true;
                btnShow.Visible = true;
                gvUserInfo.HeaderRow.Visible = true;
                foreach (GridViewRow grow in gvUserInfo.Rows)
                {
                    LinkButton _lnkDel = (LinkButton)grow.FindControl("lnkDelete");
                    _lnkDel.Visible = false;
                }
            }


        }
        catch (Exception ex)
        {

            Log.writeLog(ex);
        }
    }
    /// <summary>
    /// Same row shading as gvMenuList_RowDataBound, applied to the popup grid.
    /// </summary>
    protected void gvMenuPopup_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        try
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if ((int)DataBinder.Eval(e.Row.DataItem, "wrm_parent_id") <= 0)
                {
                    e.Row.BackColor = Color.DeepSkyBlue;
                    e.Row.Font.Bold = true;
                }
                else
                {
                    e.Row.BackColor = Color.Aquamarine;
                }
            }
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }
    }

    /// <summary>
    /// Popup counterpart of chkRowMenu_CheckedChanged. It reads lblMenuID1 and chkRowMenu1 and
    /// walks ancestors with parentMenuEnablePopup. Direct children copy the new state, and
    /// grandchildren are left as they are.
    /// </summary>
    protected void chkRowMenuPopup_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox Check = (CheckBox)sender;
            GridViewRow row = (GridViewRow)Check.Parent.Parent;
            string menuID = ((Label)row.Cells[0].FindControl("lblMenuID1")).Text;
            if (menuID.Trim().Length.Equals(0))
                menuID = "0";
            int v_menuID = Convert.ToInt32(menuID);
            string parentId = ((Label)row.Cells[0].FindControl("wrm_parent_id")).Text;
            if (parentId.Trim().Length.Equals(0))
                parentId = "0";
            int v_parentId = Convert.ToInt32(parentId);
            if (v_parentId > 0)
            {

                parentMenuEnablePopup(v_parentId, ref Check);
            }
            if (v_menuID > 0)
            {
                int ichkMenu = 0;
                for (int i = 0; i < gvMenuPopup.Rows.Count; i++)
                {
                    string sMenuParent = ((Label)gvMenuPopup.Rows[i].Cells[0].FindControl("wrm_parent_id")).Text;
                    if (sMenuParent.Trim().Length.Equals(0))
                        sMenuParent = "0";
                    int v_MenuParent = Convert.ToInt32(sMenuParent);
                    if (v_MenuParent.Equals(v_menuID))
                    {
                        if (ichkMenu.Equals(0))
                        {
                            ichkMenu = v_menuID;
                        }
                        CheckBox _chkMenu = (CheckBox)gvMenuPopup.Rows[i].Cells[0].FindControl("chkRowMenu1");
                        _chkMenu.Checked = Check.Checked;
                    }
                    if (ichkMenu > 0 && !ichkMenu.Equals(v_menuID))
                    {
                        break;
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
    /// Finds the row whose id equals parentId and sets its box. Checking a child checks the
    /// ancestor. Unchecking leaves the ancestor checked only if another direct child of it is still
    /// checked. The method then repeats for that row's own parent until it reaches a top-level row.
    /// Example: A(1) &gt; B(2) &gt; C(3) with only C checked. Unchecking C clears B and then A, but
    /// a checked sibling of B would keep A checked.
    /// </summary>
    private void parentMenuEnable(int parentId, ref CheckBox chk)
    {
        try
        {
            if (parentId > 0)
            {
                for (int i = 0; i < gvMenuList.Rows.Count; i++)
                {
                    string sMenuId = ((Label)gvMenuList.Rows[i].Cells[0].FindControl("lblMenuID")).Text;
                    int v_MenuID = 0;
                    // Labels that fail to parse become 0 and never match a positive parentId.
                    int.TryParse(sMenuId, out v_MenuID);
                    if (v_MenuID.Equals(parentId))
                    {
                        CheckBox _chkMenu = (CheckBox)gvMenuList.Rows[i].Cells[0].FindControl("chkRowMenu");
                        string sMenuParent = "";
                        int v_MenuParent = 0;
                        bool ischk = chk.Checked;
                        if (!ischk)
                        {
                            for (int j = 0; j < gvMenuList.Rows.Count; j++)
                            {
                                CheckBox _MenuParent = (CheckBox)gvMenuList.Rows[j].Cells[0].FindControl("chkRowMenu");
                                sMenuParent = ((Label)gvMenuList.Rows[j].Cells[0].FindControl("wrm_parent_id")).Text;
                                v_MenuParent = 0;
                                int.TryParse(sMenuParent, out v_MenuParent);
                                // The child that was just unchecked already reads false, so only
                                // other children can keep the parent checked.
                                if (_MenuParent.Checked && v_MenuParent.Equals(parentId))
                                {
                                    ischk = true;
                                    break;
                                }
                            }
                        }
                        _chkMenu.Checked = ischk;
                        sMenuParent = ((Label)gvMenuList.Rows[i].Cells[0].FindControl("wrm_parent_id")).Text;
                        v_MenuParent = 0;
                        int.TryParse(sMenuParent, out v_MenuParent);
                        // A parent of 0 or less marks a top-level row and ends the climb. Only the
                        // first row with the matching id is used.
                        if (v_MenuParent <= 0)
                            break;
                        parentMenuEnable(v_MenuParent, ref chk);
                        break;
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
    /// Same ancestor walk as parentMenuEnable, but over gvMenuPopup using lblMenuID1 and
    /// chkRowMenu1.
    /// </summary>
    private void parentMenuEnablePopup(int parentId, ref CheckBox chk)
    {
        try
        {
            if (parentId > 0)
            {
                for (int i = 0; i < gvMenuPopup.Rows.Count; i++)
                {
                    string sMenuId = ((Label)gvMenuPopup.Rows[i].Cells[0].FindControl("lblMenuID1")).Text;
                    int v_MenuID = 0;
                    int.TryParse(sMenuId, out v_MenuID);
                    if (v_MenuID.Equals(parentId))
                    {
                        CheckBox _chkMenu = (CheckBox)gvMenuPopup.Rows[i].Cells[0].FindControl("chkRowMenu1");
                        string sMenuParent = "";
                        int v_MenuParent = 0;
                        bool ischk = chk.Checked;
                        if (!ischk)
                        {
                            for (int j = 0; j < gvMenuPopup.Rows.Count; j++)
                            {
                                CheckBox _MenuParent = (CheckBox)gvMenuPopup.Rows[j].Cells[0].FindControl("chkRowMenu1");
                                sMenuParent = ((Label)gvMenuPopup.Rows[j].Cells[0].FindControl("wrm_parent_id")).Text;
                                v_MenuParent = 0;
                                int.TryParse(sMenuParent, out v_MenuParent);
                                if (_MenuParent.Checked && v_MenuParent.Equals(parentId))
                                {
                                    ischk = true;
                                    break;
                                }
                            }
                        }
                        _chkMenu.Checked = ischk;
                        sMenuParent = ((Label)gvMenuPopup.Rows[i].Cells[0].FindControl("wrm_parent_id")).Text;
                        v_MenuParent = 0;
                        int.TryParse(sMenuParent, out v_MenuParent);
                        if (v_MenuParent <= 0)
                            break;
                        parentMenuEnablePopup(v_MenuParent, ref chk);
                        break;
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
    /// Leaves popup mode by undoing each setting that BindPopupGrid changed. gvMenuList is not
    /// rebound and keeps its view-state checks. The stored UserId remains, but btnSave_Click
    /// ignores it while gvMenuPopup is hidden.
    /// </summary>
    protected void btnShow_Click(object sender, EventArgs e)
    {
        try
        {
            gvMenuPopup.Visible = false;
            btnShow.Visible = false;
            systemsearch.Visible = true;
            searchmenu.Visible = true;
            ddlUserType.Enabled = true;
            gvMenuList.Visible = true;
            tblMenuHeaderDiv.Visible = true;
            tblHeaderUser.Visible = true;
            btnSave.Enabled = true;
            btnCancel.Enabled = true;
            gvUserInfo.Enabled = true;
            gvUserInfo.HeaderRow.Visible = false;
            foreach (GridViewRow grow in gvUserInfo.Rows)
            {
                LinkButton _lnkDel = (LinkButton)grow.FindControl("lnkDelete");
                _lnkDel.Visible = true;
            }

        }
        catch (Exception ex)
        {


            Log.writeLog(ex);
        }
    }

    /// <summary>
    /// Makes a T-SQL string literal by wrapping the value in single quotes and doubling any quote
    /// inside it. Null becomes ''. Example: O'Neil becomes 'O''Neil'. Every id in this page's SQL
    /// goes through here, so ids appear as quoted strings.
    /// </summary>
    private static string SqlText(string value)
    {
        return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
    }
}
