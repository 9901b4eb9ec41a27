/*
 * Unit tests for the formatting, date, conditional-rule, encryption and INI helpers, each calling
 * the static helpers directly with no site or database. Two private builders create a rule table
 * with the column layout that getIfStatementValue reads, and add one if/else row to it. The INI
 * test works on its own temporary file and reopens it to check what was saved.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

public class RulesTests
{
    [Fact]
    public void NumberFormatsRoundGroupAndBlankZero()
    {
        // Rounding half away from the cut digit gives 1234.5678 to 1234.57, while text that is not
        // a number comes back unchanged instead of failing.
        Assert.Equal("1234.57", webcommon.roundoffNumber("1234.5678", 2));
        Assert.Equal("abc", webcommon.roundoffNumber("abc", 2));
        // Grouping is lakh style: the last three digits, then pairs, so 1234567.5 becomes
        // 12,34,567.50, and the third argument true drops the decimals.
        Assert.Equal("12,34,567.50", webcommon.numberWithCommaFormat("1234567.5", false, false));
        Assert.Equal("12,34,567", webcommon.numberWithCommaFormat("1234567.5", false, true));
        Assert.NotEqual("12,34,567.50", webcommon.numberWithCommaFormat("1234567.5", true, false));
        // The second argument decides whether a zero value is blanked, and non-zero values are
        // never blanked.
        Assert.Equal("", webcommon.replaceZeroValueToEmpty("0.00", true));
        Assert.Equal("0.00", webcommon.replaceZeroValueToEmpty("0.00", false));
        Assert.Equal("5", webcommon.replaceZeroValueToEmpty("5", true));
    }

    [Fact]
    public void DateSwitchBothWays()
    {
        Assert.Equal("2026-12-31", webcommon.dateSwitch("31/12/2026", webcommon.dateFormatSwitch.yyyymmdd));
        Assert.Equal("31/12/2026", webcommon.dateSwitch("2026-12-31", webcommon.dateFormatSwitch.ddmmyyyy));
    }

    /// <summary>
    /// Every column is untyped, so each rule value travels as a string and the helper must parse
    /// the numbers itself.
    /// </summary>
    private static DataTable statementTable()
    {
        DataTable dt = new DataTable();
        foreach (string c in new[] { "wrcs_id", "wrcs_wrh_id", "wrcs_wrd_id", "Statement", "StatementFieldName", "wrcs_conditional_symbol",
            "ConditionalValue", "ConditionalFieldName", "ResultFieldName", "ResultValue", "StatementFieldId", "StatementFieldDataType",
            "ConditionFieldId", "CondtionDataType", "ResultFieldID", "ResultDataType", "resultfontstyle", "resultforecolor",
            "resultbackcolor", "resultblink", "resulttooltip" })
            dt.Columns.Add(c);
        return dt;
    }

    private static DataRow statement(DataTable dt, int id, string statement, string field, string symbol, string value, string dataType, string result, string color)
    {
        // Values follow the column order above: the data type fills both StatementFieldDataType
        // and ResultDataType, the font style is always Bold, the back color is blank, blink is
        // "false" and the tooltip is "tip".
        return dt.Rows.Add(id, 1, 9, statement, field, symbol, value, "", "", result, 1, dataType, 0, "", 0, dataType, "Bold", color, "", "false", "tip");
    }

    [Fact]
    public void IfStatementTakesTheMatchingBranchOrElse()
    {
        DataTable data = new DataTable();
        data.Columns.Add("amount", typeof(double));
        data.Columns.Add("status");
        DataRow row = data.Rows.Add(150.0, "open");
        DataTable dt = statementTable();
        DataRow[] rules = { statement(dt, 1, "if", "amount", ">", "100", "double", "High", "Red"),
                            statement(dt, 2, "else", "", "", "", "", "Low", "Green") };
        string[] result = webcommon.getIfStatementValue(row, ref rules);
        // The result array holds value, font style, fore color, back color, blink and tooltip,
        // with the blink "false" coming back as "0".
        Assert.Equal(new[] { "High", "Bold", "Red", "", "0", "tip" }, result);

        // Changing the row only, with the same rules, moves 150 > 100 onto 50 > 100, which is
        // false, so the else branch wins.
        row["amount"] = 50.0;
        Assert.Equal("Low", webcommon.getIfStatementValue(row, ref rules)[0]);

        DataRow[] text = { statement(dt, 3, "if", "status", "==", "open", "string", "Open!", "Blue"),
                           statement(dt, 4, "else", "", "", "", "", "Closed", "") };
        Assert.Equal("Open!", webcommon.getIfStatementValue(row, ref text)[0]);
        row["status"] = "closed";
        Assert.Equal("Closed", webcommon.getIfStatementValue(row, ref text)[0]);
        // A value holding a double quote must still compare as plain text and fall through to
        // else, not break the comparison.
        row["status"] = "12\" pipe";
        Assert.Equal("Closed", webcommon.getIfStatementValue(row, ref text)[0]);
    }

    [Fact]
    public void CryptoGraphyRoundTripsDeterministically()
    {
        string encrypted = CryptoGraphy.EncryptText("secret pass");
        Assert.NotEqual("secret pass", encrypted);
        // Encryption is deterministic, since the same input gives the same output on each call.
        Assert.Equal(encrypted, CryptoGraphy.EncryptText("secret pass"));
        Assert.Equal("secret pass", CryptoGraphy.DecryptText(encrypted));
        Assert.Null(CryptoGraphy.DecryptText(null));
        Assert.Equal("", CryptoGraphy.EncryptText(""));
    }

    [Fact]
    public void IniParserReadsAddsAndSaves()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "[WRConfig]\nMaintenance=0\n; note\n[GeneralConfig]\nCrmUrl=http://127.0.0.1:1/crm\n");
        IniParser ini = new IniParser(file);
        // Key lookup ignores case, and a missing key or a missing section both give null instead
        // of throwing.
        Assert.Equal("0", ini.GetSetting("WRConfig", "maintenance"));
        Assert.Null(ini.GetSetting("WRConfig", "MaintenanceTitle"));
        Assert.Null(ini.GetSetting("WRConnection", "Server"));
        // AddSetting creates a missing section and overwrites an existing key.
        ini.AddSetting("WRConnection", "Server", "127.0.0.1");
        ini.AddSetting("WRConfig", "Maintenance", "1");
        ini.SaveSettings();
        // Reopening the file proves the values were written, and that untouched keys in other
        // sections survive the save.
        IniParser saved = new IniParser(file);
        Assert.Equal("127.0.0.1", saved.GetSetting("WRConnection", "Server"));
        Assert.Equal("1", saved.GetSetting("WRConfig", "Maintenance"));
        Assert.Equal("http://127.0.0.1:1/crm", saved.GetSetting("GeneralConfig", "CrmUrl"));
        File.Delete(file);
    }
}
