/*
 * Builds and runs configurable web reports whose layout is stored in web_report_* tables. The
 * query text constants select that metadata, and executeReportQuery loads a report's header, runs
 * its stored procedure or function with parameterised arguments, adds missing and flag columns,
 * numbers the rows, computes custom and conditional columns, then groups and totals the rows.
 * Conditional columns are turned into if/else source text by getIfStatementValue and evaluated
 * through runtimeCompailer, and their style parts are collected into a table shaped by
 * ReportDataTableStatementStyleColors. The URL and title helpers replace $variable (and @column)
 * tokens through sqlParameter before running scalar queries. GroupsColumnNames is per-thread state
 * that GenerateGroupRow sets and GroupData reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public static class webcommon
{
    /// <summary>
    /// Target layout for dateSwitch: yyyymmdd produces dash-separated year-month-day text, and
    /// ddmmyyyy produces slash-separated day/month/year text.
    /// </summary>
    public enum dateFormatSwitch
    {
        yyyymmdd, ddmmyyyy
    }

    /// <summary>
    /// Returns active report headers only. The inner join on sys.objects keeps only headers whose
    /// wrh_script names an existing database object, and exposes that object's type code (for
    /// example P for a stored procedure) as wrh_script_type. The text ends inside a where clause,
    /// so callers append " and ..." conditions.
    /// </summary>
    public static readonly string reportHeaderSelectQuery = "select wrh_id, wrh_name, wrh_script, sysobj.type as wrh_script_type, " +
                    "wrh_script_argument, wrh_datarow_primary_field_name, wrh_header_cell_setting, wrh_sub_title, wrh_browser_tab_title, wrh_filter_new_tab " +
                    "from web_report_header as wrh inner join sys.objects as sysobj on sysobj.name=wrh.wrh_script " +
                    "where wrh.wrh_active=1 ";

    /// <summary>
    /// Has no where clause; callers append " where wrd_wrh_id=..." to limit the result to one
    /// report's columns.
    /// </summary>
    public static readonly string reportDetailSelectQuery = "select wrd_id, wrd_wrh_id, wrd_caption, wrd_display_order, wrd_field_name, " +
                    "wrd_field_datatype, wrd_currency_symbol, wrd_use_roundoff, wrd_roundoff_decimal, wrd_group_total, wrd_report_total, " +
                    "wrd_total_sql_script, wrd_total_caption, wrd_hide_empty_zero, wrd_is_custom_column, wrd_custom_column_process_type, wrd_user_access_denied, wrd_sort_order, " +
                    "wrd_visible, wrd_column_width, wrd_hide_decimal_value, wrd_zero_value_replace_empty, wrd_is_allow_search, wrd_is_non_fixed_column from web_report_detail ";

    /// <summary>
    /// Each link row is joined to its detail column on both report id and detail id, so wrd_caption
    /// and wrd_field_name describe the column the link belongs to.
    /// </summary>
    public static readonly string linkReportSelectQuery = "select wlr_id, wlr_wrh_id, wlr_wrd_id, wlr_redirect_file_name, wlr_argument_name, " +
                    "wlr_argument_value, wlr_sql_script, wrd_caption, wrd_field_name " +
                    "from web_link_report as wlr " +
                    "inner join web_report_detail as wrd on wrd.wrd_wrh_id=wlr.wlr_wrh_id and wrd.wrd_id=wlr.wlr_wrd_id ";

    /// <summary>
    /// Filter definitions for reports; no where clause is included, so a caller must add one to
    /// limit the result to a report.
    /// </summary>
    public static readonly string reportHeaderFilterSelectQuery = "select wrf_id, wrf_wrh_id, wrf_row, wrf_caption, wrf_type, wrf_control_width, " +
                    "wrf_suffics_space_count, wrf_script, wrf_display_field_name, wrf_value_field_name, wrf_local_variable_name " +
                    "from  web_report_filter ";

    /// <summary>
    /// getOpenFromMenuReportURL appends a where on wrofm_wrh_id and orders by wrofm_id, so row
    /// order decides how the URL is assembled.
    /// </summary>
    public static readonly string reportOpenFromMenuSelectQuery = "select wrofm_id, wrofm_wrh_id, wrofm_redirect_file_name, " +
                    "wrofm_argument_name, wrofm_argument_value, wrofm_sql_script, wrofm_filter_variable from web_report_open_from_menu";

    public static readonly string reportCaptionSelectQuery = "select wsc_id, wsc_caption from web_screen_caption";

    public static readonly string reportMenuSelectQuery = "select wrm_id, wrm_name, wrm_isdivider, wrm_parent_id, wrm_screen_id, "+
                    "wrm_redirect_file_name, wrm_order, wrm_visible, wrum_user_id, wrm_isdashboard, wrm_isdashboard_caption, wrm_is_super_admin_only from web_report_menus as wrm "+
                    "inner join web_report_user_menu as wrum on wrum.wrum_menu_id = wrm.wrm_id where wrm.wrm_visible=1 " +
                    "and wrum_user_id = @userid order by wrm_parent_id";

    /// <summary>
    /// Already limited to visible groupings; GenerateGroupRow filters these rows by report in
    /// memory and uses only the first match.
    /// </summary>
    public static readonly string reportColumnGroupSelectQuery = "select wrcg_wrh_id, wrcg_fields_name, wrcg_visible_fields_name, wrcg_visible_column_caption, wrcg_group_total_in_group_row, wrcg_visible " +
                    "from web_report_column_group where wrcg_visible=1";

    /// <summary>
    /// Maps code-side variable names to URL argument names; getOpenFromMenuReportURL uses it to
    /// build its fallback query string.
    /// </summary>
    public static readonly string webPageArgumentVaribaleNameListSelectQuery = "select wpavl_id, wpavl_code_variable_name, wpavl_url_argument_name, wpavl_data_type from web_page_argument_variable_list";

    public static readonly string reportColumnGroupHeaderSelectQuery = "select wcgh_id, wcgh_wrh_id, wcgh_order, wcgh_column_span_count, wcgh_caption, wcgh_wrd_field_name_collections from web_column_group_header";

    public static readonly string reportGridPropertiesSettingSelectQuery = "select * from dbo.ufn_webrpt_grid_properties(@reportid)";
    /// <summary>
    /// web_report_detail is joined twice: wrd gives each component's source field (wrd_field_name)
    /// and wrdcc gives the custom column it feeds (ccfieldname). CustomColumnValueProcess selects
    /// components by wrcc_wrd_cc_id and reads wrd_field_name.
    /// </summary>
    public static readonly string reportCustomColumnSelectQuery = "select wrcc_id, wrcc_wrh_id, wrcc_wrd_cc_id, wrcc_arithmetic_symbol, wrcc_wrd_id, wrd.wrd_field_name, wrdcc.wrd_field_name as ccfieldname from web_report_custom_column as wrcc inner join web_report_detail as wrd on wrd.wrd_wrh_id =  wrcc.wrcc_wrh_id and wrd.wrd_id = wrcc.wrcc_wrd_id inner join web_report_detail as wrdcc on wrdcc.wrd_wrh_id =  wrcc.wrcc_wrh_id and wrdcc.wrd_id = wrcc.wrcc_wrd_cc_id";

    /// <summary>
    /// The column aliases here are the names getIfStatementValue reads. Left joins keep statements
    /// whose field ids match no detail row, and isnull turns the missing names and types into empty
    /// strings. The caption columns show the literal value when no conditional or result field id
    /// is set. Callers append a where on wrcs_wrh_id.
    /// </summary>
    public static readonly string reportColumnStatementSelectQuery = 
            "select wrcs_id, wrcs_wrh_id, wrcs_wrd_id, wrcs_statement as Statement, isnull(wrdN.wrd_caption,'') as StatementFieldCaption, isnull(wrdN.wrd_field_name,'') as StatementFieldName, " +
            "wrcs_conditional_symbol, case when isnull(wrcs_conditional_wrd_id,0)=0 then wrcs_conditional_value else isnull(wrdCN.wrd_caption,'') end as CondtionalFieldCaption, " +
            "wrcs_conditional_value ConditionalValue, isnull(wrdCN.wrd_field_name,'') ConditionalFieldName, " +
            "case when isnull(wrcs_result_wrd_id,0)=0 then wrcs_result_value else isnull(wrdRN.wrd_caption,'') end as ResultFieldCaption, wrcs_result_value ResultValue, " +
            "isnull(wrdRN.wrd_field_name,'') ResultFieldName, wrcs_statement_wrd_id StatementFieldId, isnull(wrdN.wrd_field_datatype,'') StatementFieldDataType, " +
            "wrcs_conditional_wrd_id ConditionFieldId, isnull(wrdCN.wrd_field_datatype,'') CondtionDataType, wrcs_result_wrd_id ResultFieldID, " +
            "isnull(wrdN.wrd_field_datatype,'') ResultDataType, wrcs_result_font_style resultfontstyle, wrcs_result_fore_color resultforecolor, " +
            "wrcs_result_back_color resultbackcolor, wrcs_result_blink resultblink, wrcs_result_tooltip resulttooltip " +
            "from web_report_column_statement as wrcs " +
            "left join web_report_detail as wrdN on wrdN.wrd_id=wrcs.wrcs_statement_wrd_id " +
            "left join web_report_detail as wrdCN on wrdCN.wrd_id=wrcs.wrcs_conditional_wrd_id " +
            "left join web_report_detail as wrdRN on wrdRN.wrd_id=wrcs.wrcs_result_wrd_id";

    /// <summary>
    /// Holds the group column names for the grouping in progress. GenerateGroupRow assigns it just
    /// before its LINQ group query runs, and GroupData reads it as the key selector. ThreadStatic
    /// gives each thread its own copy, so concurrent report builds do not overwrite each other's
    /// list.
    /// </summary>
    [ThreadStatic]
    private static string[] GroupsColumnNames;

    /// <summary>
    /// Turns the ordered statement rows of one conditional column into if/else source text,
    /// substituting values from drResult, then runs the text through runtimeCompailer.script and
    /// splits the returned text on '§'. The array holds six parts in this order: display value,
    /// font style, fore color, back color, blink flag as 0 or 1, and tooltip.
    /// CustomColumnValueProcess copies these parts into the row and into the style table.
    /// </summary>
    public static string[] getIfStatementValue(DataRow drResult, ref DataRow[] drsStatement)
    {
        string evalString = "";
        // Set once an and/or row has been appended; every later if or else row then emits a
        // closing parenthesis first.
        bool isAndOrbraketExist = false;
        foreach (DataRow dr in drsStatement)
        {
            int wrcs_id = Convert.ToInt32(dr["wrcs_id"].ToString());
            int wrcs_wrh_id = Convert.ToInt32(dr["wrcs_wrh_id"].ToString());
            int wrcs_wrd_id = Convert.ToInt32(dr["wrcs_wrd_id"].ToString());
            string wrcs_statement = dr["Statement"].ToString();
            string wrcs_statement_field = dr["StatementFieldName"].ToString();
            string wrcs_conditional_symbol = dr["wrcs_conditional_symbol"].ToString();
            string wrcs_conditional_value = dr["ConditionalValue"].ToString();
            string wrcs_conditional_wrd_field_name = dr["ConditionalFieldName"].ToString();
            string wrcs_result_wrd_field_name = dr["ResultFieldName"].ToString();
            string wrcs_result_value = dr["ResultValue"].ToString();
            int wrcs_statement_wrd_id = Convert.ToInt32(dr["StatementFieldId"].ToString());
            string wrcs_statement_dataType = dr["StatementFieldDataType"].ToString();
            int wrcs_conditional_wrd_id = Convert.ToInt32(dr["ConditionFieldId"].ToString());
            string wrcs_conditional_datatype = dr["CondtionDataType"].ToString();
            int wrcs_result_wrd_id = Convert.ToInt32(dr["ResultFieldID"].ToString());
            string wrcs_result_datatype = dr["ResultDataType"].ToString();
            string wrcs_result_fontstyle = dr["resultfontstyle"].ToString();
            string wrcs_result_forecolor = dr["resultforecolor"].ToString();
            string wrcs_result_backcolor = dr["resultbackcolor"].ToString();
            bool wrcs_result_blink = Convert.ToBoolean(dr["resultblink"].ToString());
            string wrcs_result_tooltip = dr["resulttooltip"].ToString();

            string StatementValue = "";
            // The compared value comes from the report row only when a statement field is named.
            // Otherwise StatementValue stays empty and no condition value is taken either.
            if (wrcs_statement_field.Trim().Length > 0)
                StatementValue = drResult[wrcs_statement_field].ToString();
            // String values are written as verbatim literals with embedded quotes doubled, e.g. He
            // said "hi" becomes @"He said ""hi""", so the generated source compares strings.
            if (wrcs_statement_dataType.Trim().ToLower().Equals("string") && StatementValue.Trim().Length > 0)
                StatementValue = "@\"" + StatementValue.Replace("\"", "\"\"") + "\"";

            string ConditionValue = "";
            // The literal ConditionalValue is used unless a conditional field is named, in which
            // case the row's value of that field replaces it. A string-typed conditional field, or
            // a string-typed statement field, turns the condition into a quoted literal too, so
            // both sides of the comparison are strings.
            if (StatementValue.Trim().Length > 0)
            {
                ConditionValue = wrcs_conditional_value;
                if (wrcs_conditional_wrd_field_name.Trim().Length > 0)
                    ConditionValue = drResult[wrcs_conditional_wrd_field_name].ToString();
                if (wrcs_conditional_datatype.Trim().ToLower().Equals("string"))
                    ConditionValue = "@\"" + ConditionValue.Replace("\"", "\"\"") + "\"";
                else if (wrcs_statement_dataType.Trim().ToLower().Equals("string") && StatementValue.Trim().Length > 0)
                    ConditionValue = "@\"" + ConditionValue.Replace("\"", "\"\"") + "\"";
            }

            string ResultValue = wrcs_result_value;
            if (wrcs_result_wrd_field_name.Trim().Length > 0)
                ResultValue = drResult[wrcs_result_wrd_field_name].ToString();
            // The result carries its style data with it. Value, font style, fore color, back
            // color, blink and tooltip are joined with '§' into one literal, e.g.
            // @"High§bold§red§§1§Over limit", and the split at the end of the method recovers the
            // six parts.
            ResultValue = "@\"" + (ResultValue + "§" + wrcs_result_fontstyle + "§" + wrcs_result_forecolor + "§" + wrcs_result_backcolor + "§" + (wrcs_result_blink ? 1 : 0) + "§" + wrcs_result_tooltip).Replace("\"", "\"\"") + "\"";

            // An else row closes a pending and/or parenthesis and emits an else block that assigns
            // its result.
            if (wrcs_statement.Trim().ToLower().Equals("else"))
            {
                if (isAndOrbraketExist)
                    evalString += ")" + Environment.NewLine;
                evalString += wrcs_statement + Environment.NewLine + "{" +
                              Environment.NewLine + "resultValue = " + ResultValue + ";" + Environment.NewLine + "}";
            }
            else if (wrcs_statement.ToLower().Trim().Equals("and") || wrcs_statement.ToLower().Trim().Equals("or"))
            {
                // And/or rows add only the connective and comparison text, without a block of
                // their own.
                isAndOrbraketExist = true;
                evalString += wrcs_statement + StatementValue + wrcs_conditional_symbol + ConditionValue;
            }
            else
            {
                if (isAndOrbraketExist)
                    evalString += ")" + Environment.NewLine;
                // Any other statement word, such as if, opens a parenthesised condition. For
                // example, a double field with value 250, symbol > and value 100 gives if(250>100.
                evalString += wrcs_statement + "(" + StatementValue + wrcs_conditional_symbol + ConditionValue;
                // ResultValue always contains at least the wrapping @"" and the separators, so
                // this block is always emitted: the condition is closed and followed by a block
                // that assigns resultValue.
                if (ResultValue.Trim().Length > 0)
                {
                    evalString += ")" + Environment.NewLine + "{" + Environment.NewLine + "resultValue = " + ResultValue + ";" +
                                  Environment.NewLine + "}" + Environment.NewLine;
                }
            }
        }

        runtimeCompailer rCompiler = new runtimeCompailer();

        // script receives the generated text by reference. Convert.ToString turns a null result
        // into an empty string before the split.
        string[] vResultValue = Convert.ToString(rCompiler.script(ref evalString)).Split('§');
        return vResultValue;
    }

    /// <summary>
    /// Builds the empty style table whose columns match the parts returned by getIfStatementValue.
    /// CustomColumnValueProcess adds one row per evaluated cell, keyed by rowid and fieldname.
    /// String columns default to "" and statementblink defaults to 0, so unset parts read as empty
    /// values rather than DBNull.
    /// </summary>
    public static DataTable ReportDataTableStatementStyleColors()
    {
        DataTable dt = new DataTable();
        DataColumn dc = new DataColumn();
        dc.ColumnName = "rowid";
        dc.DataType = typeof(int);
        dt.Columns.Add(dc);

        dc = new DataColumn();
        dc.ColumnName = "fieldname";
        dc.DataType = typeof(string);
        dc.DefaultValue = "";
        dt.Columns.Add(dc);

        dc = new DataColumn();
        dc.ColumnName = "statementstyle";
        dc.DataType = typeof(string);
        dc.DefaultValue = "";
        dt.Columns.Add(dc);

        dc = new DataColumn();
        dc.ColumnName = "statementforecolor";
        dc.DataType = typeof(string);
        dc.DefaultValue = "";
        dt.Columns.Add(dc);

        dc = new DataColumn();
        dc.ColumnName = "statementbackcolor";
        dc.DataType = typeof(string);
        dc.DefaultValue = "";
        dt.Columns.Add(dc);

        dc = new DataColumn();
        dc.ColumnName = "statementblink";
        dc.DataType = typeof(int);
        dc.DefaultValue = 0;
        dt.Columns.Add(dc);

        dc = new DataColumn();
        dc.ColumnName = "statementtooltip";
        dc.DataType = typeof(string);
        dc.DefaultValue = "";
        dt.Columns.Add(dc);

        return dt;
    }

    /// <summary>
    /// Posts the login object as JSON to the CrmUrl setting plus /GetCRMLogin and returns the
    /// deserialized reply. A WebException becomes a result with Error set to true and the exception
    /// message; other exceptions reach the caller. ocl is read but never replaced.
    /// </summary>
    public static CRMDataContract.objCRMLogin crmLogin(ref CRMDataContract.objCRMLogin ocl)
    {
        string request = CRMDataContract.objCRMLogin_To_JSON(ocl);

        // Starts as a no-error result so the catch block has an object to mark.
        CRMDataContract.objCRMLogin result = new CRMDataContract.objCRMLogin()
        {
            Error = false,
            Message = ""
        };
        try
        {
            using (var webClient = new WebClient())
            {
                webClient.Headers["Content-type"] = "application/json";
                webClient.Encoding = Encoding.UTF8;
                var res = webClient.UploadString(WebConfigINI.value(WebConfigINI.SectionName.GeneralConfig, WebConfigINI.SettingName.CrmUrl) + "/GetCRMLogin", "POST", request);
                result = CRMDataContract.json_To_objCRMLogin(res);
            }
        }
        catch (WebException ex)
        {
            result.Error = true;
            result.Message = ex.Message;
        }
        return result;
    }


    public static void showAlertMessage(System.Web.UI.Control control, System.Type type, string message)
    {
        // The message is JavaScript-string encoded, so quotes or line breaks in it cannot end the
        // alert literal early. ScriptManager registers a block only once per type and key pair
        // within a request.
        ScriptManager.RegisterClientScriptBlock(control, type.GetType(), "alertMessage",
                "alert('Error : " + HttpUtility.JavaScriptStringEncode(message) + "').value = '';", true);
    }

    /// <summary>
    /// Rounds numeric text to decimalvalue places; non-numeric text comes back unchanged.
    /// Math.Round defaults to round-half-to-even, so 2.5 with 0 places gives 2, and the result is
    /// formatted with the current culture.
    /// </summary>
    public static string roundoffNumber(string value, int decimalvalue)
    {
        double val = 0;
        string result = value;
        if (double.TryParse(result, out val))
            result = Math.Round(val, decimalvalue).ToString();
        return result;
    }

    /// <summary>
    /// Formats numbers as en-IN currency, which groups digits 3 then 2: 1234567.891 becomes
    /// 12,34,567.89 without the symbol, or carries the rupee sign when withSymbol is set.
    /// hideDecimalValue then cuts at the first '.', giving 12,34,567 with no rounding. Non-numeric
    /// input is only trimmed and cut.
    /// </summary>
    public static string numberWithCommaFormat(string value, bool withSymbol, bool hideDecimalValue)
    {
        string result = value;
        double val = 0;
        if (double.TryParse(value, out val))
        {
            // CreateSpecificCulture returns a new writable instance, so clearing CurrencySymbol
            // affects only this call.
            CultureInfo ci = CultureInfo.CreateSpecificCulture("en-IN");
            if (!withSymbol)
                ci.NumberFormat.CurrencySymbol = "";
            result = val.ToString("C", ci);
        }

        result = result.Trim();
        if (hideDecimalValue)
        {
            int index = result.IndexOf('.');
            if (index > 0)
                result = result.Substring(0, index);
        }
        return result;
    }

    /// <summary>
    /// With the flag set, any text that parses to zero, such as "0", "0.00" or "-0", becomes empty.
    /// Non-numeric text and non-zero numbers pass through unchanged.
    /// </summary>
    public static string replaceZeroValueToEmpty(string value, bool isZeroValueToEmpty)
    {
        string result = value;
        if (isZeroValueToEmpty)
        {
            double val = 0;
            bool isNumber = double.TryParse(result, out val);
            if (isNumber && val.Equals(0))
                result = "";
        }
        return result;
    }

    /// <summary>
    /// Loads the whole caption table and filters it in memory by id; returns "" when no caption
    /// matches.
    /// </summary>
    public static string getScreenCaption(int screenCaptionId)
    {
        string result = "";
        DataTable dtScreen = QueryExecuteObject.dataTable(reportCaptionSelectQuery);
        DataRow[] dr = dtScreen.Select("wsc_id=" + screenCaptionId);
        if (dr.Length > 0)
            result = dr[0]["wsc_caption"].ToString();
        return result;
    }

    /// <summary>
    /// Swaps the parts of date text by position, without parsing: yyyymmdd turns "dd/mm/yyyy" text
    /// into "yyyy-mm-dd", and ddmmyyyy does the reverse. Input without the expected separator
    /// splits into fewer than three parts, so indexing buff[2] throws, and there is no catch here.
    /// </summary>
    public static string dateSwitch(string value, dateFormatSwitch SwitchTo)
    {
        string result = value;
        if (SwitchTo == dateFormatSwitch.yyyymmdd)
        {
            // ddmmyyyy to yyyymmdd
            string[] buff = value.Split('/');
            result = buff[2] + "-" + buff[1] + "-" + buff[0];
        }
        else if (SwitchTo == dateFormatSwitch.ddmmyyyy)
        {
            // yyyymmdd to ddmmyyyy
            string[] buff = value.Split('-');
            result = buff[2] + "/" + buff[1] + "/" + buff[0];
        }
        return result;
    }

    /// <summary>
    /// Appends an int rowid column and numbers the existing rows 1, 2, 3 and so on in their current
    /// order; three rows get 1, 2 and 3. CustomColumnValueProcess later keys style rows by this
    /// value. If the table already has a rowid column, adding it fails and the exception is only
    /// logged.
    /// </summary>
    public static void AddAutoIncrementColumn(DataTable dt)
    {
        try
        {
            System.Data.DataColumn dc = new System.Data.DataColumn();
            dc.ColumnName = "rowid";
            dc.DataType = typeof(int);
            dc.AutoIncrement = true;
            dc.AutoIncrementSeed = 0;
            dc.AutoIncrementStep = 1;
            dt.Columns.Add(dc);

            // fill index
            int i = 0;
            foreach (DataRow od in dt.Rows)
                od.SetField(dc, ++i);
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
    }

    /// <summary>
    /// Finds a column by comparing header cell text without regard to case. Returns -1 when nothing
    /// matches, or when the header row is missing, in which case the exception is logged.
    /// </summary>
    public static int GetGridViewColumnIndex(GridView gv, string ColumnHeaderText)
    {
        int result = -1;
        try
        {
            for (int i = 0; i < gv.HeaderRow.Cells.Count; i++)
            {
                TableCell cell = gv.HeaderRow.Cells[i];
                if (cell.Text.ToLower().Equals(ColumnHeaderText.ToLower()))
                {
                    result = i;
                    break;
                }
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
        return result;
    }

    /// <summary>
    /// Looks up a named date range by shortname in the rows of ufn_datetype_DMW and returns its
    /// fromdate and todate as text. Both stay "" when no row matches or the query fails.
    /// </summary>
    public static void getDateType(string dttype, out string fromdate, out string todate)
    {
        fromdate = "";
        todate = "";
        try
        {
            System.Data.DataTable dt = QueryExecuteObject.dataTable("select * from dbo.ufn_datetype_DMW()");
            DataRow[] dr = dt.Select("shortname='" + dttype + "'");
            if (dr.Length > 0)
            {
                fromdate = dr[0]["fromdate"].ToString();
                todate = dr[0]["todate"].ToString();
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
    }

    /// <summary>
    /// Same lookup, returning DateTime values. Both start as DateTime.Now, but when a row matches,
    /// a value that fails to parse becomes DateTime.MinValue because TryParse resets its out
    /// argument.
    /// </summary>
    public static void getDateType(string dttype, out DateTime fromdate, out DateTime todate)
    {
        fromdate = DateTime.Now;
        todate = DateTime.Now;
        try
        {
            System.Data.DataTable dt = QueryExecuteObject.dataTable("select * from dbo.ufn_datetype_DMW()");
            string Condition = "shortname='" + dttype + "'";
            DataRow[] dr = dt.Select(Condition);
            if (dr.Length > 0)
            {
                DateTime.TryParse(dr[0]["fromdate"].ToString(), out fromdate);
                DateTime.TryParse(dr[0]["todate"].ToString(), out todate);
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }

    }

    /// <summary>
    /// Returns the company name, or "" when no row exists, the value is null, or the query fails.
    /// </summary>
    public static string getCompanyName(long companyid)
    {
        string result = "";
        try
        {
            object oCName = QueryExecuteObject.ExecuteScalar("select cmp_name from company_master where cmp_id=" + companyid);
            if (oCName == null)
                oCName = "";
            result = oCName.ToString();
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
        return result;
    }

    /// <summary>
    /// Builds the URL a report opens from the menu. Rows are read in wrofm_id order: the first
    /// supplies the page, and each later row appends one argument name and value. If nothing is
    /// built, the current page is used with a query string mapped through
    /// web_page_argument_variable_list. Errors are logged, and whatever was built so far is
    /// returned.
    /// </summary>
    public static string getOpenFromMenuReportURL(long reportId, List<Tuple<string, object>> argumentVariableNameAndValue, bool useFilterVariable)
    {
        string result = "";
        try
        {
            string Query = reportOpenFromMenuSelectQuery + " where wrofm_wrh_id=" + reportId + " order by wrofm_id";
            DataTable dtOpenFromMenuReport = QueryExecuteObject.dataTable(Query);
            foreach (DataRow odr in dtOpenFromMenuReport.Rows)
            {
                string redirectFileName = odr["wrofm_redirect_file_name"].ToString().Trim();
                string redirectArgumentName = odr["wrofm_argument_name"].ToString().Trim();
                string redirectArgumentValue = odr["wrofm_argument_value"].ToString().Trim();
                string redirectSqlScriptValue = odr["wrofm_sql_script"].ToString();
                string filterVariable = odr["wrofm_filter_variable"].ToString();

                // With useFilterVariable set, the row's filter variable text replaces its
                // configured argument value before resolution.
                if (useFilterVariable)
                    redirectArgumentValue = filterVariable;

                // A '?' is ensured on the file name and an '=' on any non-empty argument name. The
                // file name is therefore never empty after this, so the first row contributes only
                // the page.
                redirectFileName = redirectFileName.Contains("?") ? redirectFileName : redirectFileName + "?";
                redirectArgumentName = redirectArgumentName.Length > 0 ? (redirectArgumentName.Contains("=") ? redirectArgumentName : redirectArgumentName + "=") : "";
                if (result.Equals("") && redirectFileName.Length > 0)
                    result += redirectFileName;
                else if (result.Length > 0)
                {
                    // '&' is prefixed only once the URL already has both '?' and '=', which means
                    // from the second argument on. Example: page.aspx? plus id= and value 7 gives
                    // page.aspx?id=7, and a following row mode with value full adds &mode=full.
                    if (result.Contains("?") && result.Contains("=") && redirectArgumentName.Length > 0)
                        redirectArgumentName = redirectArgumentName.Contains("&") ? redirectArgumentName : "&" + redirectArgumentName;
                    result += redirectArgumentName;
                    string pValue = "";
                    if (redirectArgumentValue.Trim().Length > 0)
                    {
                        // A value containing '$' names a caller variable: the '$' is removed, and
                        // the first tuple whose name matches without regard to case supplies the
                        // value. No match leaves the value empty. Text without '$' is used
                        // literally.
                        if (redirectArgumentValue.Trim().Contains("$"))
                        {
                            foreach (Tuple<string, object> tVal in argumentVariableNameAndValue)
                            {
                                if (tVal.Item1.ToLower().Equals(redirectArgumentValue.ToLower().Replace("$", "")))
                                {
                                    pValue = tVal.Item2.ToString();
                                    break;
                                }
                            }
                        }
                        else
                            pValue = redirectArgumentValue;
                    }
                    else if (redirectSqlScriptValue.Length > 0)
                    {
                        // With no value configured, the row's SQL script runs as a scalar query,
                        // and each $variable token is turned into a SqlParameter by sqlParameter.
                        // The Contains check uses the lower-cased variable name, so tokens must
                        // appear in lower case in the script. A null result leaves the value
                        // empty.
                        string sqlScript = redirectSqlScriptValue;
                        List<SqlParameter> parameters = new List<SqlParameter>();
                        foreach (Tuple<string, object> tVal in argumentVariableNameAndValue)
                        {
                            if (sqlScript.Contains("$" + tVal.Item1.ToLower()))
                                sqlScript = sqlParameter(sqlScript, "$" + tVal.Item1.ToLower(), tVal.Item2, parameters);
                        }
                        object ologinId = QueryExecuteObject.ExecuteScalar(sqlScript, parameters.ToArray());
                        if (ologinId != null)
                            pValue = ologinId.ToString();
                    }
                    result += pValue;
                }
            }

            // Fallback path: start from the current request's file name, and for each mapping row
            // append urlName=value from the first caller tuple whose name equals the mapping's
            // code variable name, joining the pairs with '&'. Example: a mapping reportid to rid
            // with tuple ("reportId", 7) yields page.aspx?rid=7.
            if (result.Trim().Equals(""))
            {
                result = Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath);
                string vQuery = "";
                DataTable dtPageArgumentVariableName = QueryExecuteObject.dataTable(webPageArgumentVaribaleNameListSelectQuery);
                foreach (DataRow dr in dtPageArgumentVariableName.Rows)
                {
                    string sCodeVariableName = dr["wpavl_code_variable_name"].ToString();
                    string sURLArgumentName = dr["wpavl_url_argument_name"].ToString();
                    foreach (Tuple<string, object> tVal in argumentVariableNameAndValue)
                    {
                        if (sCodeVariableName.Trim().ToLower().Equals(tVal.Item1.Trim().ToLower()))
                        {
                            if (vQuery.Trim().Length > 0)
                                vQuery += "&";
                            vQuery += sURLArgumentName + "=" + tVal.Item2;
                            break;
                        }
                    }
                }
                result += vQuery.Trim().Length > 0 ? "?" + vQuery : "";
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
        return result;
    }

    public static string getLinkReportURL(long reportId, string linkColumnName, DataRow linkDataRow, List<Tuple<string, object>> argumentVariableNameAndValue)
    {
        string result = "";
        try
        {
            // The column name is embedded as a quoted literal with single quotes doubled; null is
            // treated as empty.
            string Query = reportDetailSelectQuery + " where wrd_wrh_id=" + reportId + " and wrd_field_name='" + (linkColumnName ?? "").Replace("'", "''") + "'";
            DataTable dtReportDetail = QueryExecuteObject.dataTable(Query);
            foreach (DataRow dr in dtReportDetail.Rows)
            {
                long lreport_detail_id = Convert.ToInt32(dr["wrd_id"].ToString());
                Query = linkReportSelectQuery + " where wlr_wrh_id=" + reportId + " and wlr_wrd_id=" + lreport_detail_id + " order by wlr_id";
                DataTable dtLinkReportData = QueryExecuteObject.dataTable(Query);
                foreach (DataRow odr in dtLinkReportData.Rows)
                {
                    string redirectFileName = odr["wlr_redirect_file_name"].ToString().Trim();
                    string redirectArgumentName = odr["wlr_argument_name"].ToString().Trim();
                    string redirectArgumentValue = odr["wlr_argument_value"].ToString().Trim();
                    string redirectSqlScriptValue = odr["wlr_sql_script"].ToString();
                    redirectFileName = redirectFileName.Contains("?") ? redirectFileName : redirectFileName + "?";
                    redirectArgumentName = redirectArgumentName.Length > 0 ? (redirectArgumentName.Contains("=") ? redirectArgumentName : redirectArgumentName + "=") : "";

                    if (result.Equals(""))
                        result = "<script>window.open('" + redirectFileName;
                    else if (result.Length > 0)
                    {
                        if (result.Contains("?") && result.Contains("=") && redirectArgumentName.Length > 0)
                            redirectArgumentName = redirectArgumentName.Contains("&") ? redirectArgumentName : "&" + redirectArgumentName;
                        result += redirectArgumentName;
                        string pValue = "";
                        if (redirectArgumentValue.Trim().Length > 0)
                        {
                            if (redirectArgumentValue.Trim().Contains("$"))
                            {
                                foreach (Tuple<string, object> tVal in argumentVariableNameAndValue)
                                {
                                    if (tVal.Item1.ToLower().Equals(redirectArgumentValue.ToLower().Replace("$", "")))
                                    {
                                        pValue = tVal.Item2.ToString();
                                        break;
                                    }
                                }
                            }
                            else if (redirectArgumentValue.Trim().Contains("@"))
                            {
                                // @name takes its value from that column of the clicked row, e.g.
                                // @custid reads linkDataRow["custid"].
                                pValue = linkDataRow[redirectArgumentValue.Replace("@", "")].ToString();
                            }
                            else
                                pValue = redirectArgumentValue;
                        }
                        else if (redirectSqlScriptValue.Length > 0)
                        {
                            string sqlScript = redirectSqlScriptValue;
                            List<SqlParameter> parameters = new List<SqlParameter>();
                            // @column tokens from the clicked row and $variable tokens from the
                            // caller are both replaced with parameters, columns first. Each
                            // Contains check uses the lower-cased name, so tokens must appear in
                            // lower case in the script to be found.
                            foreach (DataColumn dc in linkDataRow.Table.Columns)
                            {
                                if (sqlScript.Contains("@" + dc.ColumnName.ToLower()))
                                    sqlScript = sqlParameter(sqlScript, "@" + dc.ColumnName.ToLower(), linkDataRow[dc.ColumnName], parameters);
                            }
                            foreach (Tuple<string, object> tVal in argumentVariableNameAndValue)
                            {
                                if (sqlScript.Contains("$" + tVal.Item1.ToLower()))
                                    sqlScript = sqlParameter(sqlScript, "$" + tVal.Item1.ToLower(), tVal.Item2, parameters);
                            }
                            object ologinId = QueryExecuteObject.ExecuteScalar(sqlScript, parameters.ToArray());
                            if (ologinId != null)
                                pValue = ologinId.ToString();
                        }
                        // Each value is escaped with Uri.EscapeDataString so spaces or '&' stay
                        // inside one query argument; "a b&c" becomes a%20b%26c.
                        result += Uri.EscapeDataString(pValue);
                    }
                }
            }
            // The call is closed only when something was opened, so columns without links keep the
            // empty result.
            if (result.Length > 0)
                result += "');</script>";
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
        return result;
    }

    /// <summary>
    /// Returns the name of the report's active header, or "" when none matches, which includes
    /// headers whose script object does not exist, because of the join in reportHeaderSelectQuery.
    /// </summary>
    public static string getReportTitle(long reportId)
    {
        string result = "";
        try
        {
            DataTable dtReportHeader = QueryExecuteObject.dataTable(reportHeaderSelectQuery + " and wrh_id=" + reportId);
            foreach (DataRow odr in dtReportHeader.Rows)
            {
                result = odr["wrh_name"].ToString();
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
        return result;
    }

    /// <summary>
    /// Reads wrh_filter_new_tab as a boolean. A value that is not "True" or "False" text, such as a
    /// null column, throws inside the try; the error is logged and the result is false.
    /// </summary>
    public static bool getOnClickFilterReportNewTab(long reportId)
    {
        bool result = false;
        try
        {
            DataTable dtReportHeader = QueryExecuteObject.dataTable(reportHeaderSelectQuery + " and wrh_id=" + reportId);
            foreach (DataRow odr in dtReportHeader.Rows)
            {
                result = Convert.ToBoolean(odr["wrh_filter_new_tab"].ToString());
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
        return result;
    }

    /// <summary>
    /// wrh_sub_title holds a scalar SQL query rather than text. Its $variable tokens become
    /// parameters, and the value it returns becomes the subtitle. Headers with an empty subtitle
    /// are excluded in SQL, and a null result or a failure gives "".
    /// </summary>
    public static string getReportSubTitle(long reportId, List<Tuple<string, object>> argumentVariableNameAndValue)
    {
        object result = null;
        try
        {
            DataTable dtReportHeader = QueryExecuteObject.dataTable(reportHeaderSelectQuery + " and isnull(wrh_sub_title,'')<>'' and wrh_id=" + reportId);
            foreach (DataRow odr in dtReportHeader.Rows)
            {
                string sReportQuery = odr["wrh_sub_title"].ToString();
                List<SqlParameter> parameters = new List<SqlParameter>();
                foreach (Tuple<string, object> tVal in argumentVariableNameAndValue)
                {
                    if (sReportQuery.Trim().Contains("$" + tVal.Item1.ToLower()))
                        sReportQuery = sqlParameter(sReportQuery, "$" + tVal.Item1.ToLower(), tVal.Item2, parameters);
                }
                result = QueryExecuteObject.ExecuteScalar(sReportQuery, parameters.ToArray());
                break;
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
        if (result != null)
            return result.ToString();
        return "";
    }

    /// <summary>
    /// Same pattern for wrh_browser_tab_title: the column holds a scalar query with $variable
    /// tokens and is run with parameters. A missing header, a null result or a failure gives "".
    /// </summary>
    public static string getBrowserTabTitle(long reportId, List<Tuple<string, object>> argumentVariableNameAndValue)
    {
        object result = null;
        try
        {
            DataTable dtReportHeader = QueryExecuteObject.dataTable(reportHeaderSelectQuery + " and isnull(wrh_browser_tab_title,'')<>'' and wrh_id=" + reportId);
            foreach (DataRow odr in dtReportHeader.Rows)
            {
                string sReportQuery = odr["wrh_browser_tab_title"].ToString();
                List<SqlParameter> parameters = new List<SqlParameter>();
                foreach (Tuple<string, object> tVal in argumentVariableNameAndValue)
                {
                    if (sReportQuery.Contains("$" + tVal.Item1.ToLower()))
                        sReportQuery = sqlParameter(sReportQuery, "$" + tVal.Item1.ToLower(), tVal.Item2, parameters);
                }
                result = QueryExecuteObject.ExecuteScalar(sReportQuery, parameters.ToArray());
                break;
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
        }
        if (result != null)
            return result.ToString();
        return "";
    }

    // puts a parameter in place of the name (and of the name in quotes) in the sql script
    private static string sqlParameter(string sqlScript, string name, object value, List<SqlParameter> parameters)
    {
        // Parameter names follow the list count, so calls that share one list produce
        // @_parameter0, @_parameter1 and so on without clashes.
        string parameterName = "@_parameter" + parameters.Count;
        // The quoted alternative is listed first, so a token written inside quotes loses its
        // quotes as well. Example: "where d='$fromdate' or e=$fromdate" becomes "where
        // d=@_parameter0 or e=@_parameter0". Regex.Escape keeps '$' literal in the pattern, and
        // IgnoreCase lets the lower-cased name match any casing in the script.
        string result = Regex.Replace(sqlScript, "'" + Regex.Escape(name) + "'|" + Regex.Escape(name), parameterName, RegexOptions.IgnoreCase);
        // A parameter is added only when something was replaced, so names not found take no index.
        // Null values are passed as DBNull.Value.
        if (!result.Equals(sqlScript))
            parameters.Add(new SqlParameter(parameterName, value ?? DBNull.Value));
        return result;
    }

    /// <summary>
    /// Runs one report and returns its display table, or null when no active header matches.
    /// orgionalData receives a copy taken after custom columns are computed but before grouping and
    /// totals. dtReportDetail and dtReportGridColumnGroupHeaderDataTable may lose rows for absent
    /// non-fixed columns, and dtColumnStatmentStyleColors gains style rows. The result has
    /// string-typed data columns plus the flag columns. Errors are logged and rethrown.
    /// </summary>
    public static DataTable executeReportQuery(long reportId, List<Tuple<string, object>> argumentVariableNameAndValue, ref DataTable orgionalData,
            ref DataTable dtReportDetail, ref DataTable dtColumnStatmentStyleColors, ref DataTable dtReportGridColumnGroupHeaderDataTable)
    {
        DataTable result = null;
        try
        {
            DataTable dtReportHeader = QueryExecuteObject.dataTable(reportHeaderSelectQuery + " and wrh_id=" + reportId);
            foreach (DataRow odr in dtReportHeader.Rows)
            {
                string sScriptType = odr["wrh_script_type"].ToString();
                string sReportQuery = odr["wrh_script"].ToString();
                string[] sArgument = odr["wrh_script_argument"].ToString().Split(',');
                string sScriptArg = sScriptType.Equals("P") ? "" : odr["wrh_script_argument"].ToString();
                List<SqlParameter> parameters = new List<SqlParameter>();
                // For stored procedures (type P), each comma-separated argument is handled on its
                // own. $name entries, matched with quotes ignored, become parameters; other
                // non-empty entries are kept as written; $ entries with no matching caller
                // variable are dropped. Example: "'$fromdate',10" with fromdate set gives
                // "@_parameter0,10".
                if (sScriptType.Equals("P"))
                {
                    foreach (string argName in sArgument)
                    {
                        if (argName.Trim().Contains("$"))
                        {
                            foreach (Tuple<string, object> tVal in argumentVariableNameAndValue)
                            {
                                if (argName.ToLower().Replace("'", "").Equals("$" + tVal.Item1.ToLower()))
                                {
                                    sScriptArg += (sScriptArg.Trim().Length > 0 ? "," : "")
                                            + sqlParameter(argName, "$" + tVal.Item1.ToLower(), tVal.Item2, parameters);
                                    break;
                                }
                            }
                        }
                        else if (!argName.Trim().Equals(""))
                        {
                            sScriptArg += (sScriptArg.Trim().Length > 0 ? "," : "") + argName;
                        }
                    }
                }
                else
                {
                    // Other object types keep the argument text whole, e.g. "($fromdate,$todate)"
                    // for a function, and every caller variable is substituted into it. A null
                    // value is passed as DBNull.Value.ToString(), which is an empty string, not
                    // NULL.
                    foreach (Tuple<string, object> tVal in argumentVariableNameAndValue)
                    {
                        sScriptArg = sqlParameter(sScriptArg, "$" + tVal.Item1.ToLower(),
                                tVal.Item2 == null ? DBNull.Value.ToString() : tVal.Item2, parameters);
                    }
                }

                // Type P runs as "execute name args"; any other type is selected from, with "dbo."
                // prefixed only for type FT.
                if (sScriptType.Trim().Equals("P"))
                    result = QueryExecuteObject.dataTable("execute " + sReportQuery + " " + sScriptArg, parameters.ToArray());
                else
                    result = QueryExecuteObject.dataTable("select * from " + (sScriptType.Equals("FT") ? "dbo." : "") + sReportQuery + " " + sScriptArg, parameters.ToArray());

                // Columns from the database may be non-nullable or read-only. Both restrictions
                // are relaxed so later steps can write computed values and leave cells empty.
                foreach (DataColumn dc in result.Columns)
                {
                    if (!dc.AllowDBNull)
                        dc.AllowDBNull = true;
                    if (dc.ReadOnly)
                        dc.ReadOnly = false;
                }

                // Order matters here. Missing columns and the isgrouptotalrow/istotalrow flags
                // must exist before values are written. rowid must exist before
                // CustomColumnValueProcess keys style rows by it. The snapshot in orgionalData is
                // taken before grouping adds caption and total rows.
                missingColumnAdded(reportId, ref dtReportDetail, ref result, ref dtReportGridColumnGroupHeaderDataTable);
                AddAutoIncrementColumn(result);
                CustomColumnValueProcess(reportId, ref dtReportDetail, ref result, ref dtColumnStatmentStyleColors);
                // Clone copies only the schema and Merge copies the rows in, giving a separate
                // copy of the data at this point.
                orgionalData = result.Clone();
                orgionalData.Merge(result);
                if (result.Columns.Count > 0)
                    GenerateGroupRow(reportId, ref dtReportDetail, ref result);

                // assign string type for visible fields avoid null exception
                DataTable resultData = result.Clone();
                foreach (DataColumn dc in resultData.Columns)
                {
                    // The check is a substring test against one comma-joined string, so columns
                    // whose names occur inside it (the flags, rowid, GroupColumn, IsGroupRow) keep
                    // their types. Every other column becomes string, which lets the caption text
                    // below be written into any data column.
                    if (!"isgrouptotalrow,istotalrow,rowid,GroupColumn,IsGroupRow".Contains(dc.ColumnName))
                    {
                        dc.DataType = typeof(String);
                    }
                }
                // import data
                foreach (DataRow drResult in result.Rows)
                {
                    // ImportRow converts each value to the new column types, so numbers are stored
                    // as their text form.
                    resultData.ImportRow(drResult);
                }
                // set empty group field data to groupcolumn data if group row
                DataRow[] fieldDisplayOrder = dtReportDetail.Select("wrd_visible=1", "wrd_display_order asc");
                DataRow[] drGroupFields = resultData.Select("IsGroupRow=1");
                if (fieldDisplayOrder.Length > 0)
                    foreach (DataRow dr in drGroupFields)
                    {
                        dr[fieldDisplayOrder[0]["wrd_field_name"].ToString()] = dr["GroupColumn"];
                    }
                result = resultData;
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
            throw e;
        }
        return result;
    }

    /// <summary>
    /// Reconciles the detail metadata with the columns the query returned. A missing non-fixed
    /// column is dropped from the detail table and from the group headers that list it; a missing
    /// fixed column is added, typed from wrd_field_datatype. The boolean flags isgrouptotalrow and
    /// istotalrow are always appended. Removals are committed with AcceptChanges, and the changed
    /// tables reach the caller through the refs.
    /// </summary>
    private static void missingColumnAdded(long reportId, ref DataTable dtReportDtl, ref DataTable dtReportResult, ref DataTable dtReportGridColumnGroupHeaderDataTable)
    {
        try
        {
            string missingColumnNames = "";
            foreach (DataRow dr in dtReportDtl.Rows)
            {
                long wrd_id = Convert.ToInt64(dr["wrd_id"].ToString());
                bool iscustomColumn = Convert.ToBoolean(dr["wrd_is_custom_column"].ToString());
                string wrd_field_name = dr["wrd_field_name"].ToString();
                string wrd_field_datatype = dr["wrd_field_datatype"].ToString();
                bool isNonFixedColumn = Convert.ToBoolean(dr["wrd_is_non_fixed_column"].ToString());
                if (!dtReportResult.Columns.Contains(wrd_field_name))
                {
                    if (isNonFixedColumn)
                    {
                        // Group headers whose field collection text contains this name are removed
                        // along with the column.
                        DataRow[] odr = dtReportGridColumnGroupHeaderDataTable.Select("wcgh_wrd_field_name_collections like '%" + wrd_field_name + "%'");
                        foreach (DataRow d in odr)
                        {
                            dtReportGridColumnGroupHeaderDataTable.Rows.Remove(d);
                        }
                        // Names are collected as a quoted list such as 'colA','colB' for the in
                        // (...) filter below. The detail rows are removed after the loop because
                        // removing rows from dtReportDtl.Rows while enumerating it would throw.
                        missingColumnNames += missingColumnNames.Trim().Length > 0 ? "," : "";
                        missingColumnNames += "'" + wrd_field_name + "'";
                    }
                    else
                    {
                        DataColumn dc = new DataColumn();
                        // Custom columns are named CC plus their wrd_id, e.g. CC42; other columns
                        // use the field name.
                        dc.ColumnName = iscustomColumn ? "CC" + wrd_id : wrd_field_name;
                        // Type names are compared without regard to case: integer or int becomes
                        // long, double, date and byte map directly, and anything else becomes
                        // string.
                        if (wrd_field_datatype.ToLower().Equals("integer") || wrd_field_datatype.ToLower().Equals("int"))
                        {
                            dc.DataType = typeof(long);
                        }
                        else if (wrd_field_datatype.ToLower().Equals("double"))
                        {
                            dc.DataType = typeof(double);
                        }
                        else if (wrd_field_datatype.ToLower().Equals("date"))
                        {
                            dc.DataType = typeof(DateTime);
                        }
                        else if (wrd_field_datatype.ToLower().Equals("byte"))
                        {
                            dc.DataType = typeof(byte);
                        }
                        else
                        {
                            dc.DataType = typeof(string);
                        }

                        // Dates default to DBNull; every other type defaults to 0, which a string
                        // column stores as "0".
                        dc.DefaultValue = dc.DataType == typeof(DateTime) ? (object)DBNull.Value : 0;
                        dtReportResult.Columns.Add(dc);
                    }
                }
            }

            DataColumn dcGrtRow = new DataColumn();
            dcGrtRow.ColumnName = "isgrouptotalrow";
            dcGrtRow.DataType = typeof(bool);
            dcGrtRow.DefaultValue = false;
            dtReportResult.Columns.Add(dcGrtRow);

            dcGrtRow = new DataColumn();
            dcGrtRow.ColumnName = "istotalrow";
            dcGrtRow.DataType = typeof(bool);
            dcGrtRow.DefaultValue = false;
            dtReportResult.Columns.Add(dcGrtRow);

            if (missingColumnNames.Trim().Length > 0)
            {
                DataRow[] fdr = dtReportDtl.Select("wrd_field_name in (" + missingColumnNames + ")");
                foreach (DataRow d in fdr)
                {
                    dtReportDtl.Rows.Remove(d);
                }
            }

            dtReportDtl.AcceptChanges();
            dtReportGridColumnGroupHeaderDataTable.AcceptChanges();
        }
        catch (Exception e)
        {
            Log.writeLog(e);
            throw e;
        }
    }

    /// <summary>
    /// Computes custom and conditional column values row by row. A custom column combines the
    /// values of its components in wrcc_id order, either as an arithmetic expression evaluated by
    /// DataTable.Compute or, for process type merge, as concatenated text. Each column with
    /// statements is then evaluated through getIfStatementValue: its cell is replaced with the
    /// result and a style row is added for the (rowid, field) pair. Changes are accepted after each
    /// row.
    /// </summary>
    private static void CustomColumnValueProcess(long reportId, ref DataTable dtReportDtl, ref DataTable dtReportResult, ref DataTable dtColumnStatmentStyleColors)
    {
        try
        {
            DataRow[] drCCDetail = dtReportDtl.Select("wrd_is_custom_column=1");
            // Distinct list of the report's columns that have statements; the full statement rows
            // are loaded only when this list is not empty.
            string query = "select wrcs_wrh_id, wrcs_wrd_id, wrd_field_name from web_report_column_statement as wrcs "
                            + "inner join web_report_detail as wrd on wrd.wrd_id=wrcs.wrcs_wrd_id "
                            + "where wrcs_wrh_id=" + reportId + " group by wrcs_wrh_id, wrcs_wrd_id, wrd_field_name";
            DataTable dtReportColumnStatement = QueryExecuteObject.dataTable(query);
            DataTable dtReportCondition = null;
            if (dtReportColumnStatement.Rows.Count > 0)
                dtReportCondition = QueryExecuteObject.dataTable(reportColumnStatementSelectQuery + " where wrcs_wrh_id=" + reportId);
            if (drCCDetail.Length > 0)
            {
                DataTable dtCC = QueryExecuteObject.dataTable(reportCustomColumnSelectQuery + " where wrcc_wrh_id=" + reportId);
                if (dtCC.Rows.Count > 0)
                {
                    DataRow prow = null;
                    foreach (DataRow orow in dtReportResult.Rows)
                    {
                        long rowid = Convert.ToInt64(orow["rowid"].ToString());
                        foreach (DataRow dr in drCCDetail)
                        {
                            long wrd_id = Convert.ToInt64(dr["wrd_id"].ToString());
                            string wrd_field_name = dr["wrd_field_name"].ToString();
                            string wrd_custom_column_process_type = dr["wrd_custom_column_process_type"].ToString();
                            // Components of this custom column, ordered by wrcc_id, which fixes
                            // the operand order in the expression.
                            DataRow[] drCC = dtCC.Select("wrcc_wrd_cc_id=" + wrd_id, "wrcc_id asc");
                            string arithmetic_symbol_prior = "";
                            string calc = "";
                            foreach (DataRow dr_cc in drCC)
                            {
                                long v_wrcc_id = Convert.ToInt64(dr_cc["wrcc_id"].ToString());
                                string v_wrcc_arithmetic_symbol = dr_cc["wrcc_arithmetic_symbol"].ToString();
                                string v_cc_field_name = dr_cc["wrd_field_name"].ToString();
                                if (!wrd_custom_column_process_type.Trim().ToLower().Equals("merge"))
                                {
                                    // Operators of the same kind are chained, and a change of
                                    // operator closes the current group and opens a new one. With
                                    // +A=10, +B=5, *C=2, calc grows to "+ 10+ 5) *(2", and the
                                    // wrap below makes "(+ 10+ 5) *(2)", which Compute evaluates
                                    // to 30. The first component's operator acts as a unary sign.
                                    if (calc.Trim().Length > 0 && !arithmetic_symbol_prior.Equals(v_wrcc_arithmetic_symbol))
                                        calc += ") " + v_wrcc_arithmetic_symbol.Trim() + "(";
                                    else
                                        calc += v_wrcc_arithmetic_symbol.Trim() + " ";
                                    calc += orow[v_cc_field_name].ToString();
                                    arithmetic_symbol_prior = v_wrcc_arithmetic_symbol;
                                }
                                else
                                {
                                    // Merge concatenates component values as text with no
                                    // separator; "AB" and "12" give "AB12".
                                    calc += orow[v_cc_field_name].ToString();
                                }
                            }

                            if (calc.Trim().Length > 0)
                            {
                                if (!wrd_custom_column_process_type.Trim().ToLower().Equals("merge"))
                                {
                                    double dResult = 0;
                                    calc += ")";
                                    calc = "(" + calc;
                                    DataTable dt = new DataTable();
                                    // A new empty DataTable serves only as an evaluator for the
                                    // built expression text.
                                    Object o = dt.Compute(calc, "");
                                    string v1 = o.ToString();
                                    // A value without a '.' gets ".00" appended before parsing; if
                                    // parsing fails, dResult stays 0.
                                    if (!v1.Contains("."))
                                        v1 += ".00";
                                    double.TryParse(v1, out dResult);

                                    // Process type VCFNR adds the same column's value from the
                                    // previous row, which already includes its own predecessor, so
                                    // values 30, 20, 10 become 30, 50, 60. The first row has no
                                    // previous row and keeps its own value.
                                    if (wrd_custom_column_process_type.ToLower().Equals("VCFNR".ToLower()) && prow != null)
                                    {
                                        Object o2 = prow[wrd_field_name];
                                        string v2 = o2.ToString();
                                        if (!v2.Contains("."))
                                            v2 += ".00";
                                        double prevRowValue = 0;
                                        double.TryParse(v2, out prevRowValue);
                                        dResult += prevRowValue;
                                    }
                                    orow[wrd_field_name] = dResult;
                                }
                                else
                                {
                                    orow[wrd_field_name] = calc;
                                }
                            }
                        }

                        // statement style process
                        if (dtReportColumnStatement.Rows.Count > 0)
                        {
                            // Statements are evaluated after the row's custom values are set, so a
                            // statement can compare custom results. Part 0 replaces the cell, and
                            // parts 1 to 5 go into a style row keyed by rowid and field name.
                            foreach (DataRow dr in dtReportColumnStatement.Rows)
                            {
                                string wrd_field_name = dr["wrd_field_name"].ToString();
                                DataRow[] drStatement = dtReportCondition.Select("wrcs_wrd_id=" + dr["wrcs_wrd_id"].ToString(), "wrcs_id");
                                if (drStatement.Length > 0)
                                {
                                    DataRow[] drsDetailrCl = dtReportDtl.Select("wrd_id=" + dr["wrcs_wrd_id"].ToString());
                                    string[] vresultvalue = getIfStatementValue(orow, ref drStatement);
                                    orow[wrd_field_name] = vresultvalue[0];
                                    DataRow drSSCR = dtColumnStatmentStyleColors.NewRow();
                                    drSSCR["rowid"] = rowid;
                                    drSSCR["fieldname"] = wrd_field_name;
                                    drSSCR["statementstyle"] = vresultvalue[1];
                                    drSSCR["statementforecolor"] = vresultvalue[2];
                                    drSSCR["statementbackcolor"] = vresultvalue[3];
                                    drSSCR["statementblink"] = vresultvalue[4];
                                    drSSCR["statementtooltip"] = vresultvalue[5];
                                    dtColumnStatmentStyleColors.Rows.Add(drSSCR);
                                }
                            }
                        }

                        dtReportResult.AcceptChanges();
                        // prow is updated only after the row is complete, so the next row reads
                        // the finished running value.
                        prow = orow;
                    }
                }
            }
            else
            {
                // Without custom columns, only the statement evaluation runs, with the same
                // per-row output as above.
                if (dtReportColumnStatement.Rows.Count > 0)
                {
                    foreach (DataRow orow in dtReportResult.Rows)
                    {
                        long rowid = Convert.ToInt64(orow["rowid"].ToString());
                        foreach (DataRow dr in dtReportColumnStatement.Rows)
                        {
                            string wrd_field_name = dr["wrd_field_name"].ToString();
                            DataRow[] drStatement = dtReportCondition.Select("wrcs_wrd_id=" + dr["wrcs_wrd_id"].ToString(), "wrcs_id");
                            if (drStatement.Length > 0)
                            {
                                DataRow[] drsDetailrCl = dtReportDtl.Select("wrd_id=" + dr["wrcs_wrd_id"].ToString());
                                string[] vresultvalue = getIfStatementValue(orow, ref drStatement);
                                orow[wrd_field_name] = vresultvalue[0];
                                DataRow drSSCR = dtColumnStatmentStyleColors.NewRow();
                                drSSCR["rowid"] = rowid;
                                drSSCR["fieldname"] = wrd_field_name;
                                drSSCR["statementstyle"] = vresultvalue[1];
                                drSSCR["statementforecolor"] = vresultvalue[2];
                                drSSCR["statementbackcolor"] = vresultvalue[3];
                                drSSCR["statementblink"] = vresultvalue[4];
                                drSSCR["statementtooltip"] = vresultvalue[5];
                                dtColumnStatmentStyleColors.Rows.Add(drSSCR);
                            }
                        }
                        dtReportResult.AcceptChanges();
                    }
                }
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
            throw e;
        }
    }

    /// <summary>
    /// Builds the grouping key by joining the row's values of GroupsColumnNames with no separator;
    /// North and Q1 give "NorthQ1". GroupsColumnNames must be set before the group query is
    /// enumerated.
    /// </summary>
    private static string GroupData(DataRow dataRow)
    {
        StringBuilder sb = new StringBuilder();
        try
        {
            sb.Remove(0, sb.Length);
            foreach (string s in GroupsColumnNames)
                sb.Append(dataRow[s].ToString());
        }
        catch (Exception e)
        {
            Log.writeLog(e);
            throw e;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Reorders the rows into groups with caption and total rows, then adds a report total. When
    /// the report has a grouping, rows sorted by wrd_sort_order are grouped by GroupData, and each
    /// group emits a caption row (IsGroupRow true), its detail rows and a group total from
    /// addTotalsRows. Without a grouping, the rows are copied and sorted. GroupColumn and
    /// IsGroupRow are added in both cases, and the result replaces dtReportResult through the ref.
    /// </summary>
    public static void GenerateGroupRow(long reportId, ref DataTable dtReportDtl, ref DataTable dtReportResult)
    {
        // 2. group column and total column
        DataTable dtnew = null;
        try
        {
            // 3. get group columns and visibel columns
            DataTable dt = QueryExecuteObject.dataTable(reportColumnGroupSelectQuery);
            DataRow[] dr = dt.Select("wrcg_wrh_id=" + reportId);
            dtnew = dtReportResult.Clone();
            if (!dtnew.Columns.Contains("GroupColumn"))
            {
                DataColumn dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.DefaultValue = "";
                dc.ColumnName = "GroupColumn";
                dtnew.Columns.Add(dc);
            }
            if (!dtnew.Columns.Contains("IsGroupRow"))
            {
                DataColumn dc = new DataColumn();
                dc.DataType = typeof(bool);
                dc.DefaultValue = false;
                dc.ColumnName = "IsGroupRow";
                dtnew.Columns.Add(dc);
            }

            // The sort expression lists fields with wrd_sort_order above 0, in that order, e.g.
            // "Region,Amount"; each field sorts ascending.
            DataRow[] drFieldSorting = dtReportDtl.Select("wrd_sort_order>0", "wrd_sort_order");
            string sorting = "";
            foreach (DataRow d in drFieldSorting)
            {
                sorting += sorting.Trim().Length > 0 ? "," : "";
                sorting += d["wrd_field_name"].ToString();
            }

            DataTable fdt = null;
            if (dr.Length > 0)
            {
                // 4. generate group rows based on group column and fill visible column value concatenate with ~ symbol
                //    and Group Column names concatenate with | symbol, grouptotal in groups
                bool isGroupTotal = Convert.ToBoolean(dr[0]["wrcg_group_total_in_group_row"].ToString());
                // Only the first grouping row for the report is used. Its field names are stored
                // in the thread-static GroupsColumnNames before the group query below is built and
                // enumerated.
                GroupsColumnNames = dr[0]["wrcg_fields_name"].ToString().Split(',');
                // Split always returns at least one element, so the caption row below is always
                // added.
                string[] visibleColumnNames = dr[0]["wrcg_visible_fields_name"].ToString().Split(',');
                DataTable dtGroupData = dtnew.Clone();

                // Rows are sorted before grouping, and LINQ group by keeps groups in the order of
                // their first row, so groups come out in sort order.
                DataRow[] dra = dtReportResult.Select("", sorting.Trim().Length > 0 ? sorting : "");
                EnumerableDataRowList<DataRow> l = new EnumerableDataRowList<DataRow>(dra);
                var groups = from m in l group m by GroupData(m);

                // list all rows exists in same group
                foreach (var value in groups)
                {
                    // Only the first row of each group is used, because of the break below. It
                    // builds a filter such as Region='North' and Quarter='Q1', with single quotes
                    // doubled, which selects every row of the group.
                    foreach (DataRow dra_each in value)
                    {
                        string groupColumnName = "";
                        foreach (string gf in GroupsColumnNames)
                        {
                            if (groupColumnName.Length > 0)
                                groupColumnName += " and ";
                            groupColumnName += gf + "='" + dra_each[gf].ToString().Replace("'", "''") + "'";
                        }
                        // add group row
                        string rowValue = "";
                        // The caption row holds the visible group fields joined with '~', e.g.
                        // "North~Q1", in GroupColumn.
                        if (visibleColumnNames.Length > 0)
                        {
                            var drg = dtGroupData.NewRow();
                            foreach (string vf in visibleColumnNames)
                            {
                                if (rowValue.Trim().Length > 0)
                                    rowValue += "~";
                                rowValue += dra_each[vf].ToString();
                            }
                            drg["GroupColumn"] = rowValue;
                            drg["IsGroupRow"] = true;
                            dtGroupData.Rows.Add(drg);
                            dtGroupData.AcceptChanges();
                        }

                        // The group's rows are selected from dtReportResult by the filter alone;
                        // Select is called without a sort expression.
                        dtGroupData.Merge(dtReportResult.Select(groupColumnName).CopyToDataTable());

                        // add group value
                        var prev_dra_each = dtGroupData.Select("IsGroupRow=0");
                        foreach (var drgc in prev_dra_each)
                        {
                            drgc["GroupColumn"] = rowValue;
                            drgc["IsGroupRow"] = false;
                        }
                        dtGroupData.AcceptChanges();

                        // 5. do group total
                        addTotalsRows(reportId, ref dtReportDtl, ref dtGroupData, true, isGroupTotal);
                        // The finished group is merged into dtnew and dtGroupData is emptied for
                        // the next group. The break ends the inner loop, so each group is
                        // processed once.
                        dtnew.Merge(dtGroupData);
                        dtnew.AcceptChanges();
                        dtGroupData.Rows.Clear();
                        break;
                    }
                }
            }
            else
            {
                dtnew.Merge(dtReportResult);

                // CopyToDataTable throws on an empty sequence, so an empty table is copied as is
                // instead of being sorted.
                if (sorting.Trim().Length > 0 && dtnew.Rows.Count > 0)
                    fdt = dtnew.Select("", sorting).CopyToDataTable();
                else
                    fdt = dtnew.Copy();
                dtnew = fdt;
            }

            // 6. do report total
            addTotalsRows(reportId, ref dtReportDtl, ref dtnew, false, false);
            dtReportResult = dtnew;
        }
        catch (Exception e)
        {
            Log.writeLog(e);
            throw e;
        }
    }

    /// <summary>
    /// Adds or fills one total row. With isGroupTotal set, columns marked wrd_group_total
    /// contribute; otherwise columns marked wrd_report_total or carrying a total caption
    /// contribute. Values go into a new row, or, with GroupTotalUpdateInGroupRow, into the group's
    /// caption row. No row is added when the table is empty or no column qualifies.
    /// </summary>
    private static void addTotalsRows(long reportId, ref DataTable dtReportDtl, ref DataTable dtReportResult, bool isGroupTotal, bool GroupTotalUpdateInGroupRow)
    {
        DataRow nrow = null;
        try
        {
            // Columns may be read-only after merges; all are made writable so the total row can be
            // filled.
            foreach (DataColumn dc in dtReportResult.Columns)
            {
                dc.ReadOnly = false;
            }

            if (dtReportResult.Rows.Count > 0)
            {
                foreach (DataRow drd in dtReportDtl.Rows)
                {
                    string wrd_caption = drd["wrd_caption"].ToString();
                    string wrd_field_name = drd["wrd_field_name"].ToString();
                    bool wrd_group_total = Convert.ToBoolean(drd["wrd_group_total"].ToString());
                    bool wrd_report_total = Convert.ToBoolean(drd["wrd_report_total"].ToString());
                    string wrd_total_caption = drd["wrd_total_caption"].ToString();
                    string wrd_total_sql_script = drd["wrd_total_sql_script"].ToString();
                    bool isTotalDataRow = false;

                    if (isGroupTotal && wrd_group_total != false)
                        isTotalDataRow = true;
                    else if (!isGroupTotal && wrd_report_total != false)
                        isTotalDataRow = true;
                    else if (!isGroupTotal && !wrd_total_caption.Trim().Equals(""))
                        isTotalDataRow = true;

                    if (isTotalDataRow)
                    {
                        // Without GroupTotalUpdateInGroupRow, a fresh row is created once and
                        // shared by all columns. With it, the first IsGroupRow=1 row is reused, so
                        // group totals sit on the caption line.
                        if (nrow == null && !GroupTotalUpdateInGroupRow)
                            nrow = dtReportResult.NewRow();
                        else if (nrow == null)
                        {
                            if (isGroupTotal && GroupTotalUpdateInGroupRow)
                            {
                                DataRow[] drg = dtReportResult.Select("IsGroupRow=1");
                                nrow = drg[0];
                            }
                        }

                        // String columns get a count, date, bool and byte columns stay empty, and
                        // other columns get a sum or the result of a SQL total script. When the
                        // column is marked for report total, caption and group total rows are
                        // excluded by the filter, so a report total over groups of 30 and 20 is 50
                        // rather than counting the group totals again. IsGroupTotalRow resolves to
                        // isgrouptotalrow because DataTable column lookup ignores case.
                        Object calcValue = null;
                        // A total caption takes precedence over any calculation. In a group
                        // caption row it is written as "" so the caption is not repeated.
                        if (!wrd_total_caption.Trim().Equals(""))
                            calcValue = GroupTotalUpdateInGroupRow ? "" : wrd_total_caption;
                        else if (dtReportResult.Columns[wrd_field_name].DataType == typeof(string))
                            calcValue = dtReportResult.Compute("count(" + wrd_field_name + ")", wrd_report_total ? "IsGroupRow=0 and IsGroupTotalRow=0" : "");
                        else if (dtReportResult.Columns[wrd_field_name].DataType == typeof(DateTime) || dtReportResult.Columns[wrd_field_name].DataType == typeof(bool)
                                    ||  dtReportResult.Columns[wrd_field_name].DataType == typeof(byte))
                        {
                            // no total for date, bool and byte columns
                        }
                        else
                        {
                            // A total script refers to columns as @name; each token is replaced
                            // with that column's sum before the script runs as a scalar query.
                            // Example: "select @amount/@qty" with sums 500 and 20 runs "select
                            // 500/20". The token must match the column name exactly, since
                            // Contains is case-sensitive.
                            if (wrd_total_sql_script.Trim().Length > 0)
                            {
                                foreach (DataColumn dc in dtReportResult.Columns)
                                {
                                    dc.ReadOnly = false;
                                    if (wrd_total_sql_script.Contains("@" + dc.ColumnName))
                                    {
                                        calcValue = dtReportResult.Compute("sum(" + dc.ColumnName + ")", wrd_report_total ? "IsGroupRow=0 and IsGroupTotalRow=0" : "");
                                        wrd_total_sql_script = wrd_total_sql_script.Replace("@" + dc.ColumnName, calcValue.ToString());
                                    }
                                }
                                calcValue = QueryExecuteObject.ExecuteScalar(wrd_total_sql_script);
                            }
                            else
                                calcValue = dtReportResult.Compute("sum([" + wrd_field_name + "])", wrd_report_total ? "IsGroupRow=0 and IsGroupTotalRow=0" : "");
                        }

                        // A calculation that yields null stores DBNull.
                        nrow[wrd_field_name] = calcValue ?? DBNull.Value;
                    }
                }

                // The flags mark the row's kind for the filters above and for callers. A reused
                // caption row is already in the table, so it is not added again.
                if (nrow != null)
                {
                    if (isGroupTotal)
                    {
                        nrow["IsGroupTotalRow"] = true;
                        nrow["istotalrow"] = false;
                    }
                    else
                    {
                        nrow["IsGroupTotalRow"] = false;
                        nrow["istotalrow"] = true;
                    }
                    if (!GroupTotalUpdateInGroupRow)
                        dtReportResult.Rows.Add(nrow);
                    dtReportResult.AcceptChanges();
                }
            }
        }
        catch (Exception e)
        {
            Log.writeLog(e);
            throw e;
        }
    }
}
