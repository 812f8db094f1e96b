// Stand-in for Crystal Reports (CrystalDecisions), a report renderer that cannot be had here.
// Writes the sections of an export as a minimal PDF 1.4 (Helvetica text, A4 landscape, as many pages as needed)
// or as an HTML table document that a spreadsheet opens as .xls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace CrystalDecisions.CrystalReports.Engine
{
    internal static class ReportWriter
    {
        // The column names (row null) or the values of a row, as text.
        private static string[] Cells(DataTable table, DataRow row)
        {
            string[] cells = new string[table.Columns.Count];
            for (int c = 0; c < cells.Length; c++)
            {
                cells[c] = row == null ? table.Columns[c].ColumnName : Format(row[c]);
            }
            return cells;
        }

        internal static string Format(object value)
        {
            if (value is byte[])
            {
                return "(" + ((byte[])value).Length + " bytes)";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #region PDF

        private const int Width = 842, Height = 595, Margin = 36, LineChars = 150, PerPage = 51;

        /// <summary>
        /// Crystal Reports renders the layout designed in the .rpt file. This stub ignores any
        /// layout and prints each section as pipe-separated text lines: 51 lines per page, with
        /// lines over 150 characters carried on to indented lines.
        /// </summary>
        internal static byte[] Pdf(string title, List<KeyValuePair<string, DataTable>> sections)
        {
            List<string> lines = new List<string>();
            Wrap(lines, title);
            foreach (KeyValuePair<string, DataTable> section in sections)
            {
                lines.Add(string.Empty);
                Wrap(lines, section.Key);
                Wrap(lines, string.Join(" | ", Cells(section.Value, null)));
                foreach (DataRow row in section.Value.Rows)
                {
                    Wrap(lines, string.Join(" | ", Cells(section.Value, row)));
                }
            }

            int pages = (lines.Count + PerPage - 1) / PerPage;
            StringBuilder kids = new StringBuilder();
            List<string> objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add(string.Empty);
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int p = 0; p < pages; p++)
            {
                StringBuilder text = new StringBuilder("BT /F1 8 Tf 10 TL " + Margin + " " + (Height - Margin - 8) + " Td\n");
                for (int i = p * PerPage; i < Math.Min(lines.Count, (p + 1) * PerPage); i++)
                {
                    text.Append('(').Append(lines[i].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                }
                text.Append("ET\nBT /F1 8 Tf " + Margin + " " + Margin / 2 + " Td (Page " + (p + 1) + " of " + pages + ") Tj ET\n");
                kids.Append(objects.Count + 1).Append(" 0 R ");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Width + " " + Height
                    + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
                objects.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "endstream");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>";

            // Every character is Latin-1 (see Wrap), so a character is a byte and lengths are byte offsets.
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            for (int o = 0; o < objects.Count; o++)
            {
                xref.Append(pdf.Length.ToString("D10")).Append(" 00000 n \n");
                pdf.Append(o + 1).Append(" 0 obj\n").Append(objects[o]).Append("\nendobj\n");
            }
            xref.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + pdf.Length + "\n%%EOF\n");
            return Encoding.GetEncoding(28591).GetBytes(pdf.Append(xref).ToString());
        }

        // Makes a line plain Latin-1 text; long lines go on over the next lines, indented.
        private static void Wrap(List<string> lines, string line)
        {
            line = Regex.Replace(Regex.Replace(line, "\\s", " "), "[^ -~\u00a0-\u00ff]", "?");
            for (; line.Length > LineChars; line = "    " + line.Substring(LineChars))
            {
                lines.Add(line.Substring(0, LineChars));
            }
            lines.Add(line);
        }

        #endregion

        #region Excel

        internal static byte[] Excel(string title, List<KeyValuePair<string, DataTable>> sections)
        {
            StringBuilder html = new StringBuilder("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">"
                + "</head><body>\n<h3>" + HttpUtility.HtmlEncode(title) + "</h3>\n");
            foreach (KeyValuePair<string, DataTable> section in sections)
            {
                html.Append("<p><b>" + HttpUtility.HtmlEncode(section.Key) + "</b></p>\n<table border=\"1\">\n<tr>");
                foreach (string column in Cells(section.Value, null))
                {
                    html.Append("<th>" + HttpUtility.HtmlEncode(column) + "</th>");
                }
                foreach (DataRow row in section.Value.Rows)
                {
                    html.Append("</tr>\n<tr>");
                    foreach (string cell in Cells(section.Value, row))
                    {
                        html.Append("<td>" + HttpUtility.HtmlEncode(cell) + "</td>");
                    }
                }
                html.Append("</tr>\n</table>\n");
            }
            html.Append("</body></html>\n");
            return Encoding.UTF8.GetBytes(html.ToString());
        }

        #endregion
    }
}
