// Stand-in for the DevExpress ASP.NET web controls (DevExpress.Web.ASPxGridView.Export): sends the rows
// of the grid named by GridViewID as a download, plainly: a small hand-written PDF, an HTML table as
// .xls, a minimal RTF table, or CSV. Written from the pages' calls, not the vendor's code.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web.ASPxGridView.Export
{
    /// <summary>Markup: &lt;dxwgv:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="grid" /&gt;.</summary>
    public class ASPxGridViewExporter : Control
    {
        #region Properties

        public string GridViewID
        {
            get { return (string)ViewState["GridViewID"] ?? string.Empty; }
            set { ViewState["GridViewID"] = value; }
        }

        /// <summary>The download's name without extension (the grid's ID when empty).</summary>
        public string FileName
        {
            get { return (string)ViewState["FileName"] ?? string.Empty; }
            set { ViewState["FileName"] = value; }
        }

        #endregion

        #region Write...ToResponse

        public void WritePdfToResponse()
        {
            // Unlike the DevExpress exporter, whose PDF reproduces the grid's layout and styles,
            // this stub writes each row as one plain Courier text line, 50 rows to an A4 landscape
            // page, each line cut to 160 characters.
            Send(Encoding.GetEncoding("iso-8859-1").GetBytes(Pdf(Table())), "application/pdf", "pdf");
        }

        public void WriteXlsToResponse()
        {
            StringBuilder sb = new StringBuilder("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body><table border=\"1\">");
            List<string[]> table = Table();
            for (int r = 0; r < table.Count; r++)
            {
                sb.Append("<tr>");
                foreach (string cell in table[r])
                {
                    sb.Append(r == 0 ? "<th>" : "<td>").Append(HttpUtility.HtmlEncode(cell)).Append(r == 0 ? "</th>" : "</td>");
                }
                sb.Append("</tr>");
            }
            // The .xls here is an HTML table sent with the Excel content type, whereas DevExpress
            // writes a real Excel workbook.
            Send(Encoding.UTF8.GetBytes(sb.Append("</table></body></html>").ToString()), "application/vnd.ms-excel", "xls");
        }

        public void WriteRtfToResponse()
        {
            StringBuilder sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}\\fs18\r\n");
            List<string[]> table = Table();
            for (int r = 0; r < table.Count; r++)
            {
                int width = Math.Min(2400, 14000 / Math.Max(1, table[r].Length));
                sb.Append("\\trowd\\trgaph60");
                for (int i = 1; i <= table[r].Length; i++)
                {
                    sb.Append("\\clbrdrt\\brdrs\\clbrdrl\\brdrs\\clbrdrb\\brdrs\\clbrdrr\\brdrs\\cellx").Append(i * width);
                }
                foreach (string cell in table[r])
                {
                    sb.Append("\r\n\\pard\\intbl").Append(r == 0 ? "\\b " : " ");
                    foreach (char c in cell)
                    {
                        sb.Append(c == '\\' || c == '{' || c == '}' ? "\\" + c : c > 127 ? "\\u" + (short)c + "?" : c < 32 ? "" : c.ToString());
                    }
                    sb.Append(r == 0 ? "\\b0\\cell" : "\\cell");
                }
                sb.Append("\r\n\\row\r\n");
            }
            Send(Encoding.ASCII.GetBytes(sb.Append("}").ToString()), "application/rtf", "rtf");
        }

        public void WriteCsvToResponse()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string[] row in Table())
            {
                for (int i = 0; i < row.Length; i++)
                {
                    bool quote = row[i].IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0;
                    sb.Append(i > 0 ? "," : "").Append(quote ? "\"" + row[i].Replace("\"", "\"\"") + "\"" : row[i]);
                }
                sb.Append("\r\n");
            }
            Send(Encoding.UTF8.GetBytes(sb.ToString()), "text/csv", "csv");
        }

        #endregion

        #region Helpers

        /// <summary>The grid's captions (row 0) and rows as text.</summary>
        private List<string[]> Table()
        {
            Control found = NamingContainer.FindControl(GridViewID) ?? Page.FindControl(GridViewID);
            if (!(found is ASPxGridView))
            {
                throw new HttpException("ASPxGridViewExporter '" + ID + "': no ASPxGridView with ID '" + GridViewID + "'.");
            }
            return ((ASPxGridView)found).GetExportTable();
        }

        private void Send(byte[] content, string contentType, string extension)
        {
            string name = FileName.Length > 0 ? FileName : GridViewID;
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + "." + extension + "\"");
            response.BinaryWrite(content);
            response.End();
        }

        /// <summary>A4 landscape pages of 50 Courier lines (cells joined by " | "), the captions on each page.</summary>
        private static string Pdf(List<string[]> table)
        {
            List<string> lines = table.ConvertAll<string>(delegate(string[] row)
            {
                string text = string.Join(" | ", row).Replace('\r', ' ').Replace('\n', ' ');
                return text.Length > 160 ? text.Substring(0, 160) : text;
            });
            string header = lines.Count > 0 ? lines[0] : string.Empty;

            List<string> pages = new List<string>();
            for (int start = 1; start == 1 || start < lines.Count; start += 50)
            {
                StringBuilder text = new StringBuilder("BT /F1 8 Tf 30 560 Td 10 TL\n(" + PdfText(header) + ") Tj T* (" + new string('-', header.Length) + ") Tj\n");
                for (int i = start; i < lines.Count && i < start + 50; i++)
                {
                    text.Append("T* (").Append(PdfText(lines[i])).Append(") Tj\n");
                }
                pages.Add(text.Append("ET").ToString());
            }

            // Objects: 1 catalog, 2 page tree, 3 font, then per page its page object and content stream.
            List<string> objects = new List<string>();
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages.Count; p++)
            {
                kids.Append(4 + 2 * p).Append(" 0 R ");
            }
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");
            for (int p = 0; p < pages.Count; p++)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 842 595] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + pages[p].Length + " >>\nstream\n" + pages[p] + "\nendstream");
            }
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Count; i++)
            {
                xref.Append(pdf.Length.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xrefStart = pdf.Length;
            return pdf.Append(xref).Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xrefStart + "\n%%EOF\n").ToString();
        }

        private static string PdfText(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                // Characters above 255 and control characters come out as '?' in this stub's PDF,
                // whereas DevExpress exports Unicode text.
                sb.Append(c == '\\' || c == '(' || c == ')' ? "\\" + c : c > 255 || c < 32 ? "?" : c.ToString());
            }
            return sb.ToString();
        }

        #endregion
    }
}
