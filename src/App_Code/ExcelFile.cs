/*
 * Builds the entire sheet as markup in one StringBuilder, then replaces the response with it.
 * AppendTextRows writes the optional header and footer tables as single cells spanning the data
 * width. IsNumeric decides which columns are summed into the totals row.
 */
using System;
using System.Data;
using System.Text;
using System.Web;

/// <summary>
/// Writes report rows to the response as an Excel download: the header rows, the title row, the data
/// with its column names, a totals row of the numeric columns, then the footer rows. The file is an
/// HTML table, which a spreadsheet opens as a sheet.
/// </summary>
public class ExcelFile
{
    #region Export

    public void ExportToExcelforExcel(DataTable dtData, string sTitle, string sTotalLabel, DataTable dtHeader, DataTable dtFooter)
    {
        StringBuilder sbSheet = new StringBuilder();
        // At least 1, so the header and footer cells keep a valid colspan even when the data table
        // has no columns.
        int iColumns = Math.Max(dtData.Columns.Count, 1);
        sbSheet.Append("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head><body><table border=\"1\">");
        AppendTextRows(sbSheet, dtHeader, iColumns);
        sbSheet.Append("<tr>");
        foreach (DataColumn dcColumn in dtData.Columns)
        {
            sbSheet.Append("<th>").Append(HttpUtility.HtmlEncode(dcColumn.ColumnName)).Append("</th>");
        }
        sbSheet.Append("</tr>");
        // One running total per column index. Only numeric columns are summed, and NULL cells are
        // skipped: cells 10.5, NULL and 2 give 12.5.
        decimal[] dTotals = new decimal[dtData.Columns.Count];
        foreach (DataRow drRow in dtData.Rows)
        {
            sbSheet.Append("<tr>");
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                sbSheet.Append("<td>").Append(HttpUtility.HtmlEncode(drRow[i].ToString())).Append("</td>");
                if (IsNumeric(dtData.Columns[i]) && drRow[i] != DBNull.Value)
                {
                    dTotals[i] += Convert.ToDecimal(drRow[i]);
                }
            }
            sbSheet.Append("</tr>");
        }
        // The first cell of the totals row holds the label, so the loop starts at column 1 and a
        // sum for column 0 is never shown, even when that column is numeric.
        sbSheet.Append("<tr><td><b>").Append(HttpUtility.HtmlEncode(sTotalLabel)).Append("</b></td>");
        for (int i = 1; i < dtData.Columns.Count; i++)
        {
            sbSheet.Append("<td><b>").Append(IsNumeric(dtData.Columns[i]) ? dTotals[i].ToString() : "").Append("</b></td>");
        }
        sbSheet.Append("</tr>");
        AppendTextRows(sbSheet, dtFooter, iColumns);
        sbSheet.Append("</table></body></html>");

        HttpResponse oResponse = HttpContext.Current.Response;
        // Clear drops anything already buffered, so the download holds only the sheet, and End
        // stops the rest of the page from writing.
        oResponse.Clear();
        oResponse.ContentType = "application/vnd.ms-excel";
        oResponse.AddHeader("Content-Disposition", "attachment; filename=\"" + sTitle + ".xls\"");
        oResponse.Write(sbSheet.ToString());
        oResponse.End();
    }

    #endregion

    #region Helpers

    private static void AppendTextRows(StringBuilder sbSheet, DataTable dtRows, int iColumns)
    {
        if (dtRows == null)
        {
            return;
        }
        foreach (DataRow drRow in dtRows.Rows)
        {
            // Only the first column of each header or footer row is written, in one cell across
            // all the data columns.
            sbSheet.Append("<tr><td colspan=\"").Append(iColumns).Append("\">").Append(HttpUtility.HtmlEncode(drRow[0].ToString())).Append("</td></tr>");
        }
    }

    /// <summary>
    /// Any type not listed here, such as byte, gets no total and a blank cell in the totals row.
    /// </summary>
    private static bool IsNumeric(DataColumn dcColumn)
    {
        Type tType = dcColumn.DataType;
        return tType == typeof(decimal) || tType == typeof(double) || tType == typeof(float)
            || tType == typeof(int) || tType == typeof(long) || tType == typeof(short);
    }

    #endregion
}
