/*
 * Calls the report engine in webcommon directly against the seeded database, with no HTTP
 * involved. run loads a report's detail rows, column-group header rows and statement styles, and
 * passes them by ref to executeReportQuery, which can change them; for example, it drops the
 * discount column's detail row. arguments builds the named values each report receives, with
 * Region replaceable. Other tests check link and menu URLs, title lookups, date ranges, and
 * BeginCommit's all-or-nothing behaviour.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

public class ReportTests
{
    /// <summary>
    /// Reading Database.ConnectionString touches Database, whose static constructor writes
    /// WebConfig.ini and points WebConfigINI at the test folder.
    /// </summary>
    private static readonly string _ = Database.ConnectionString;

    /// <summary>
    /// The values are boxed as object, with UserId and DesignationId as long. fromdate is fixed,
    /// and Region can be overridden to test values that need quoting.
    /// </summary>
    private static List<Tuple<string, object>> arguments(string region = "South")
    {
        return new List<Tuple<string, object>> { Tuple.Create("ReportId", (object)1), Tuple.Create("UserId", (object)101L),
            Tuple.Create("DesignationId", (object)1L), Tuple.Create("Region", (object)region), Tuple.Create("fromdate", (object)"2026-12-01") };
    }

    private static DataTable run(long reportId, out DataTable detail, out DataTable styles, out DataTable groupHeader, string region = "South")
    {
        // An empty table is passed by ref alongside the others.
        DataTable original = new DataTable();
        // The report id is concatenated into each filter, and the rows are ordered as the report
        // defines them.
        detail = QueryExecuteObject.dataTable(webcommon.reportDetailSelectQuery + " where wrd_wrh_id=" + reportId + " order by wrd_display_order");
        groupHeader = QueryExecuteObject.dataTable(webcommon.reportColumnGroupHeaderSelectQuery + " where wcgh_wrh_id=" + reportId + " order by wcgh_order");
        styles = webcommon.ReportDataTableStatementStyleColors();
        return webcommon.executeReportQuery(reportId, arguments(region), ref original, ref detail, ref styles, ref groupHeader);
    }

    private static string[] column(DataTable dt, string name, string filter)
    {
        // DataTable.Select takes a filter expression, and an empty filter returns all rows. Each
        // value is turned into a string.
        return dt.Select(filter).Select(r => r[name].ToString()).ToArray();
    }

    [Fact]
    public void ViewReportGroupsTotalsCustomColumnsAndStatements()
    {
        DataTable detail, styles, groupHeader;
        DataTable result = run(1, out detail, out styles, out groupHeader);
        // This filter keeps the plain data rows, leaving out group rows, group total rows and the
        // report total row.
        string rows = "IsGroupRow=0 and isgrouptotalrow=0 and istotalrow=0";

        // custom columns: arithmetic, running total (VCFNR), merge
        Assert.Equal(new[] { "20", "40", "10" }, column(result, "CC15", rows));
        Assert.Equal(new[] { "2", "10", "14" }, column(result, "CC16", rows));
        Assert.Equal(new[] { "NorthAnbu", "NorthBabu", "SouthChandru" }, column(result, "CC17", rows));
        // statement: if qty > 5 then Big (bold red blink) else Small (green)
        Assert.Equal(new[] { "Small", "Big", "Small" }, column(result, "status", rows));
        DataRow big = styles.Select("fieldname='status' and statementforecolor='Red'").Single();
        Assert.Equal(new object[] { "Bold", 1, "more than 5" }, new[] { big["statementstyle"], big["statementblink"], big["statementtooltip"] });

        // group rows carry the group value in the first visible column, group totals follow each group
        Assert.Equal(new[] { "North", "South" }, column(result, "region", "IsGroupRow=1"));
        // The qty totals are North 2+8=10, South 4, and 14 for the whole report. CC15 gives
        // 20+40=60, 10 and 70.
        Assert.Equal(new[] { "10", "4" }, column(result, "qty", "isgrouptotalrow=1"));
        Assert.Equal(new[] { "60", "10" }, column(result, "CC15", "isgrouptotalrow=1"));
        DataRow total = result.Select("istotalrow=1").Single();
        Assert.Equal("Total", total["region"]);
        Assert.Equal("14", total["qty"]);
        Assert.Equal("70", total["CC15"]);

        // the missing non-fixed column leaves the details and the column group header
        Assert.Empty(detail.Select("wrd_field_name='discount'"));
        Assert.Equal(new[] { "Sale" }, column(groupHeader, "wcgh_caption", ""));
    }

    [Fact]
    public void FunctionAndProcedureReportsTakeTheirArguments()
    {
        DataTable detail, styles, groupHeader;
        DataTable byRegion = run(2, out detail, out styles, out groupHeader);
        // With Region South, report 2 returns only Chandru's row besides its total.
        Assert.Equal(new[] { "Chandru" }, column(byRegion, "customer", "istotalrow=0"));
        // the due date that the function lacks stays empty, in its report total too
        Assert.Equal(new[] { "", "" }, column(byRegion, "due_date", ""));
        // an argument value goes to the script as it is
        Assert.Empty(run(2, out detail, out styles, out groupHeader, "Hawke's Bay").Rows);
        // Report 3 returns the rows for user 101: Babu and Chandru.
        DataTable mine = run(3, out detail, out styles, out groupHeader);
        Assert.Equal(new[] { "Babu", "Chandru" }, column(mine, "customer", "istotalrow=0"));
    }

    [Fact]
    public void LinkAndMenuUrlsTakeRowValuesArgumentsAndScripts()
    {
        DataTable detail, styles, groupHeader;
        run(1, out detail, out styles, out groupHeader);
        // Sale 2 is Babu's row. The link takes customer from this row, from from the fromdate
        // argument, and company as 1.
        DataTable rows = QueryExecuteObject.dataTable("select region, customer, qty from sales where sale_id=2");
        Assert.Equal("<script>window.open('SalesDetail.aspx?customer=Babu&from=2026-12-01&company=1');</script>",
            webcommon.getLinkReportURL(1, "customer", rows.Rows[0], arguments()));
        // The apostrophe in the row value comes out percent-encoded as %27 in the link.
        rows.Rows[0]["customer"] = "D'Souza";
        Assert.Equal("<script>window.open('SalesDetail.aspx?customer=D%27Souza&from=2026-12-01&company=1');</script>",
            webcommon.getLinkReportURL(1, "customer", rows.Rows[0], arguments()));
        Assert.Equal("SalesReport.aspx?userid=101&designation=Manager", webcommon.getOpenFromMenuReportURL(1, arguments(), false));
        // For a region with no sales, report 2's menu URL carries sales=0.
        Assert.Equal("RegionReport.aspx?sales=0", webcommon.getOpenFromMenuReportURL(2, arguments("Hawke's Bay"), false));
    }

    [Fact]
    public void ReportLookUps()
    {
        Assert.Equal("Sales by region", webcommon.getReportTitle(1));
        Assert.Equal("Anand Kumar", webcommon.getReportSubTitle(1, arguments()));
        Assert.Equal("", webcommon.getReportSubTitle(3, arguments()));
        Assert.Equal("0", webcommon.getReportSubTitle(2, arguments("Hawke's Bay")));
        Assert.Equal("Acme Traders", webcommon.getBrowserTabTitle(1, arguments()));
        Assert.Equal("3", webcommon.getBrowserTabTitle(2, arguments("Hawke's Bay")));
        Assert.True(webcommon.getOnClickFilterReportNewTab(1));
        Assert.False(webcommon.getOnClickFilterReportNewTab(2));
        Assert.Equal("Acme Traders", webcommon.getCompanyName(1));
        Assert.Equal("Password", webcommon.getScreenCaption(2));
        // TM spans the current month from its first day to its last. For a 30-day month, that is
        // the first day of first to first plus one month minus one day, the 30th.
        DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), from, to;
        webcommon.getDateType("TM", out from, out to);
        Assert.Equal(first, from);
        Assert.Equal(first.AddMonths(1).AddDays(-1), to);
        string fromText, toText;
        // The string overload yields text that parses to the same start date. An unknown code such
        // as XX leaves the text empty.
        webcommon.getDateType("TM", out fromText, out toText);
        Assert.Equal(from, DateTime.Parse(fromText));
        webcommon.getDateType("XX", out fromText, out toText);
        Assert.Equal("", fromText);
    }

    [Fact]
    public void BeginCommitRollsBackWhenOneCommandFails()
    {
        // The second command targets a table that does not exist, so BeginCommit throws and the
        // first insert is rolled back, and caption 90 reads "". A single valid insert does
        // persist, and it is deleted afterwards so the table ends as it began.
        List<string> commands = new List<string> { "insert into web_screen_caption values (90, 'kept?')", "insert into no_such_table values (1)" };
        Assert.ThrowsAny<Exception>(() => QueryExecuteObject.BeginCommit(commands, Database.ConnectionString));
        Assert.Equal("", webcommon.getScreenCaption(90));
        QueryExecuteObject.BeginCommit(new List<string> { "insert into web_screen_caption values (91, 'kept')" }, Database.ConnectionString);
        Assert.Equal("kept", webcommon.getScreenCaption(91));
        QueryExecuteObject.BeginCommit(new List<string> { "delete from web_screen_caption where wsc_id=91" }, Database.ConnectionString);
    }
}
