/*
 * Keeps a report screen's state across postbacks: the screen variables, filter controls, grid
 * views and report DataTables are stored in session state under a per-instance GUID key. Only the
 * base control state and that key travel in the page's control state. OnInit registers the control
 * so that the page calls SaveControlState and LoadControlState. SaveControlState writes seventeen
 * objects into Session in a fixed order, and LoadControlState restores the key and reads them back
 * by the same positions. getScreenVariableValue looks up one screen variable by name, ignoring
 * case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class UserControl_UniquePageIdControl : System.Web.UI.UserControl
{
    /// <summary>
    /// A new GUID is made for each instance, but on postback LoadControlState replaces it with the
    /// saved key, so the same session entry is used for the whole life of the page.
    /// </summary>
    private string _pageUniqueId = Guid.NewGuid().ToString();
    private List<Tuple<string, Object>> _ScreenVariable = new List<Tuple<string, Object>>();
    private List<Tuple<string, string, Object>> _ReportFilterControl = new List<Tuple<string, string, Object>>();
    private List<Tuple<string, Object>> _ScreenVariableWithFilterValue = new List<Tuple<string, Object>>();
    private List<Tuple<string, Object>> _ScreenControls = new List<Tuple<string, Object>>();
    private System.Web.UI.WebControls.GridView _OrginalPageGridView;
    private System.Web.UI.WebControls.GridView _PageGridView;
    private DataTable _ReportHeaderDataTable;
    private DataTable _ReportDetailDataTable;
    private DataTable _ReportLinkPageDataTable;
    private DataTable _ReportLinkPageGroupDataTable;
    private DataTable _OrgionalReportResultDataTable;
    private DataTable _ReportResultDataTable;
    private DataTable _ReportGridColumnGroupHeaderDataTable;
    private DataTable _ReportGridPropertiesDataTable;
    private DataTable _ReportColumnStatementStyleColors;
    private DataTable _CustomColumnSettingDataTable;
    private DataTable _ColumnStatementDataTable;


    public string PageUniqueId
    {
        get { return _pageUniqueId; }
    }

    public List<Tuple<string, Object>> ScreenVariable
    {
        get { return _ScreenVariable; }
        set { _ScreenVariable = value; }
    }

    /// <summary>
    /// Returns the value of the first entry whose name matches ignoring case, so "Region" finds an
    /// entry named "REGION". If nothing matches, or the match holds null, the result is "".
    /// variableName must not be null, because ToLower is called on it.
    /// </summary>
    public Object getScreenVariableValue(string variableName)
    {
        // Starting with "" makes a search that finds no name return an empty string instead of
        // null.
        Object ScreenVarValue = "";

        foreach (Tuple<string, Object> scrvar in ScreenVariable)
        {
            if (scrvar.Item1.ToLower().Equals(variableName.ToLower()))
            {
                ScreenVarValue = scrvar.Item2;
                break;
            }
        }

        // This catches a matching entry whose stored value is null, which would otherwise be
        // returned as is.
        if (ScreenVarValue != null)
            return ScreenVarValue;
        else
            return "";
    }



    public List<Tuple<string, string, Object>> ReportFilterControl
    {
        get { return _ReportFilterControl; }
        set { _ReportFilterControl = value; }
    }

    public List<Tuple<string, Object>> ScreenVariableWithFilterValue
    {
        get { return _ScreenVariableWithFilterValue; }
        set { _ScreenVariableWithFilterValue = value; }
    }

    public List<Tuple<string, Object>> ScreenControls
    {
        get { return _ScreenControls; }
        set { _ScreenControls = value; }
    }

    public System.Web.UI.WebControls.GridView OrginalPageGridView
    {
        get { return _OrginalPageGridView; }
        set { _OrginalPageGridView = value; }
    }

    public System.Web.UI.WebControls.GridView PageGridView
    {
        get { return _PageGridView; }
        set { _PageGridView = value; }
    }


    public DataTable ReportHeaderDataTable
    {
        get { return _ReportHeaderDataTable; }
        set { _ReportHeaderDataTable = value; }
    }

    public DataTable ReportDetailDataTable
    {
        get { return _ReportDetailDataTable; }
        set { _ReportDetailDataTable = value; }
    }

    public DataTable ReportLinkPageDataTable
    {
        get { return _ReportLinkPageDataTable; }
        set { _ReportLinkPageDataTable = value; }
    }

    public DataTable ReportLinkPageGroupDataTable
    {
        get { return _ReportLinkPageGroupDataTable; }
        set { _ReportLinkPageGroupDataTable = value; }
    }

    public DataTable OrgionalReportResultDataTable
    {
        get { return _OrgionalReportResultDataTable; }
        set { _OrgionalReportResultDataTable = value; }
    }

    public DataTable ReportResultDataTable
    {
        get { return _ReportResultDataTable; }
        set { _ReportResultDataTable = value; }
    }

    public DataTable ReportGridColumnGroupHeaderDataTable
    {
        get { return _ReportGridColumnGroupHeaderDataTable; }
        set { _ReportGridColumnGroupHeaderDataTable = value; }
    }

    public DataTable ReportGridPropertiesDataTable
    {
        get { return _ReportGridPropertiesDataTable; }
        set { _ReportGridPropertiesDataTable = value; }
    }

    public DataTable ReportColumnStatementStyleColors
    {
        get { return _ReportColumnStatementStyleColors; }
        set { _ReportColumnStatementStyleColors = value; }
    }

    public DataTable CustomColumnSettingDataTable
    {
        get { return _CustomColumnSettingDataTable; }
        set { _CustomColumnSettingDataTable = value; }
    }

    public DataTable ColumnStatementDataTable
    {
        get { return _ColumnStatementDataTable; }
        set { _ColumnStatementDataTable = value; }
    }


    /// <summary>
    /// Returns a two-element array of the base state and the session key, keeping the large objects
    /// out of the page payload.
    /// </summary>
    protected override object SaveControlState()
    {
        var baseState = base.SaveControlState();
        var ownState = new object[] { 
                                      baseState, _pageUniqueId
                                    };

        // The position of each Add sets the index that LoadControlState casts back. Inserting,
        // removing or reordering an entry here needs the same change there, or the casts fail or
        // fill the wrong fields.
        List<object> sessionObjects = new List<object>();
        sessionObjects.Add(_ScreenControls);
        sessionObjects.Add(_ScreenVariable);
        sessionObjects.Add(_ReportFilterControl);

        sessionObjects.Add(_ReportHeaderDataTable);
        sessionObjects.Add(_ReportDetailDataTable);
        sessionObjects.Add(_ReportLinkPageDataTable);
        sessionObjects.Add(_ReportLinkPageGroupDataTable);
        sessionObjects.Add(_OrgionalReportResultDataTable);
        sessionObjects.Add(_ReportResultDataTable);

        sessionObjects.Add(_OrginalPageGridView);
        sessionObjects.Add(_PageGridView);

        sessionObjects.Add(_ScreenVariableWithFilterValue);

        sessionObjects.Add(_ReportGridColumnGroupHeaderDataTable);
        sessionObjects.Add(_ReportGridPropertiesDataTable);
        sessionObjects.Add(_ReportColumnStatementStyleColors);
        sessionObjects.Add(_CustomColumnSettingDataTable);
        sessionObjects.Add(_ColumnStatementDataTable);




        // Each save overwrites the entry under the same key, so the session holds the latest state
        // of this page instance.
        Session[_pageUniqueId] = sessionObjects;

        return ownState;
    }

    /// <summary>
    /// savedState must be the array built by SaveControlState, with the base state at index 0 and
    /// the key string at index 1.
    /// </summary>
    protected override void LoadControlState(object savedState)
    {
        object[] ownState = (object[])savedState;
        base.LoadControlState(ownState[0]);
        _pageUniqueId = (string)ownState[1];

        // A missing entry, such as an expired session or an unknown key, gives null here.
        List<object> sessionObjects = (List<object>)Session[_pageUniqueId];

        // When the entry is missing, the fields keep their initial values: empty lists for the
        // tuple collections and null for the grids and DataTables.
        if (sessionObjects != null)
        {
            // Indices 0 to 16 follow the Add order in SaveControlState; for example, index 9 is
            // the original grid view and index 11 is the screen variables with filter values.
            _ScreenControls = (List<Tuple<string, object>>)sessionObjects[0];
            _ScreenVariable = (List<Tuple<string, object>>)sessionObjects[1];
            _ReportFilterControl = (List<Tuple<string, string, object>>)sessionObjects[2];
            _ReportHeaderDataTable = (DataTable)sessionObjects[3];
            _ReportDetailDataTable = (DataTable)sessionObjects[4];
            _ReportLinkPageDataTable = (DataTable)sessionObjects[5];
            _ReportLinkPageGroupDataTable = (DataTable)sessionObjects[6];
            _OrgionalReportResultDataTable = (DataTable)sessionObjects[7];
            _ReportResultDataTable = (DataTable)sessionObjects[8];
            _OrginalPageGridView = (System.Web.UI.WebControls.GridView)sessionObjects[9];
            _PageGridView = (System.Web.UI.WebControls.GridView)sessionObjects[10];
            _ScreenVariableWithFilterValue = (List<Tuple<string, object>>)sessionObjects[11];
            _ReportGridColumnGroupHeaderDataTable = (DataTable)sessionObjects[12];
            _ReportGridPropertiesDataTable = (DataTable)sessionObjects[13];
            _ReportColumnStatementStyleColors = (DataTable)sessionObjects[14];
            _CustomColumnSettingDataTable = (DataTable)sessionObjects[15];
            _ColumnStatementDataTable = (DataTable)sessionObjects[16];

        }
    }

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        // Control state is only saved and loaded for registered controls, so without this call
        // neither override runs. The key would then be lost on every postback.
        Page.RegisterRequiresControlState(this);
    }
}
