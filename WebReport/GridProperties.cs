/*
 * Resolves the style of one cell kind in two layers. First comes the report's grid-property row,
 * preferring the given id and falling back to id 0. Then, for RW only, the first statement row's
 * non-blank values go on top. When nothing matches, colours and tooltip stay empty strings and the
 * flags stay false and 0.
 */
using System;
using System.Data;

/// <summary>
/// Grid cell style of one kind (CH column header, CGH column group header, GRP group row, GRPT group total row,
/// RPT report total row, RW data row) and id (wrd_id or wcgh_id, 0 for every one) from the rows of
/// dbo.ufn_webrpt_grid_properties(@reportid); for RW the statement style rows override
/// </summary>
public class GridProperties
{
    public string ForeColor { get; set; }

    public string BackColor { get; set; }

    public bool FontBold { get; set; }

    public bool FontItalic { get; set; }

    public bool FontStrikeout { get; set; }

    public int Blink { get; set; }

    public string CellToolTip { get; set; }

    public GridProperties(string propertyType, int id, DataTable gridProperties, DataRow[] statementRows)
    {
        ForeColor = "";
        BackColor = "";
        CellToolTip = "";
        if (gridProperties != null)
        {
            // The filter uses DataTable.Select expression syntax, and only the first match is
            // used. Example: for type CH with id 7 and no row for 7, the CH row with wrgp_ref_id 0
            // applies.
            DataRow[] rows = gridProperties.Select("wrgp_type='" + propertyType + "' and wrgp_ref_id=" + id);
            if (rows.Length == 0)
                rows = gridProperties.Select("wrgp_type='" + propertyType + "' and wrgp_ref_id=0");
            if (rows.Length > 0)
            {
                ForeColor = rows[0]["wrgp_fore_color"].ToString();
                BackColor = rows[0]["wrgp_back_color"].ToString();
                // Convert.ToBoolean and Convert.ToInt32 throw on DBNull, so these columns must be
                // filled in any row that matches.
                FontBold = Convert.ToBoolean(rows[0]["wrgp_font_bold"]);
                FontItalic = Convert.ToBoolean(rows[0]["wrgp_font_italic"]);
                FontStrikeout = Convert.ToBoolean(rows[0]["wrgp_font_strikeout"]);
                Blink = Convert.ToInt32(rows[0]["wrgp_blink"]);
                CellToolTip = rows[0]["wrgp_tooltip"].ToString();
            }
        }
        if (propertyType.Equals("RW") && statementRows != null && statementRows.Length > 0)
        {
            DataRow statement = statementRows[0];
            // Flags are matched by substring after lower-casing. "Bold Italic" sets bold and
            // italic and clears strikeout. A blank style keeps the table's flags.
            string style = statement["statementstyle"].ToString().ToLower();
            if (style.Trim().Length > 0)
            {
                FontBold = style.Contains("bold");
                FontItalic = style.Contains("italic");
                FontStrikeout = style.Contains("strikeout");
            }
            if (statement["statementforecolor"].ToString().Trim().Length > 0)
                ForeColor = statement["statementforecolor"].ToString();
            if (statement["statementbackcolor"].ToString().Trim().Length > 0)
                BackColor = statement["statementbackcolor"].ToString();
            // The statement can only turn blink on. A value of 0 keeps whatever the table gave.
            if (Convert.ToInt32(statement["statementblink"]) > 0)
                Blink = 1;
            if (statement["statementtooltip"].ToString().Trim().Length > 0)
                CellToolTip = statement["statementtooltip"].ToString();
        }
    }
}
