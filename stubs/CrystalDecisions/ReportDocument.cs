// Stand-in for Crystal Reports (CrystalDecisions.CrystalReports.Engine), a report renderer that cannot be had here.
// It lays out no report: an export writes the data it was given (parameter values, the tables of the data source
// and of each subreport) as a plain PDF, or as an HTML table that a spreadsheet opens for Excel.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        #region Fields

        internal string Name;
        private string fileName = string.Empty;
        internal readonly List<DataTable> Tables = new List<DataTable>();
        private readonly List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
        private Subreports subreports;

        #endregion

        public Subreports Subreports
        {
            get { return subreports ?? (subreports = new Subreports()); }
        }

        #region Methods

        // The .rpt file is only remembered (for the title); it need not exist.
        public void Load(string filename)
        {
            fileName = filename ?? string.Empty;
        }

        // The data comes from the data source, so the logon is not used.
        public void SetDatabaseLogon(string user, string password, string server, string database, bool ignoreCase)
        {
        }

        public void SetDataSource(DataSet dataSet)
        {
            Tables.Clear();
            if (dataSet != null)
            {
                foreach (DataTable table in dataSet.Tables)
                {
                    Tables.Add(table);
                }
            }
        }

        public void SetDataSource(DataTable dataTable)
        {
            Tables.Clear();
            if (dataTable != null)
            {
                Tables.Add(dataTable);
            }
        }

        public void SetParameterValue(string name, object val)
        {
            parameters.RemoveAll(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
            parameters.Add(new KeyValuePair<string, object>(name, val));
        }

        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            File.WriteAllBytes(fileName, Export(formatType));
        }

        // Writes the file into the response and ends the response, as the real one does and the pages expect.
        public void ExportToHttpResponse(ExportFormatType formatType, HttpResponse response, bool asAttachment, string attachmentName)
        {
            byte[] bytes = Export(formatType);
            bool excel = formatType == ExportFormatType.Excel;
            string file = (attachmentName ?? "report").Replace("\"", "'");
            if (!file.EndsWith(excel ? ".xls" : ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                file += excel ? ".xls" : ".pdf";
            }
            response.Clear();
            response.ContentType = excel ? "application/vnd.ms-excel" : "application/pdf";
            response.AddHeader("Content-Disposition", (asAttachment ? "attachment" : "inline") + "; filename=\"" + file + "\"");
            response.BinaryWrite(bytes);
            response.End();
        }

        public void Close()
        {
            Tables.Clear();
            parameters.Clear();
            subreports = null;
        }

        public void Dispose()
        {
            Close();
        }

        #endregion

        #region Export

        private byte[] Export(ExportFormatType formatType)
        {
            List<KeyValuePair<string, DataTable>> sections = new List<KeyValuePair<string, DataTable>>();
            DataTable values = new DataTable();
            values.Columns.Add("Name");
            values.Columns.Add("Value");
            foreach (KeyValuePair<string, object> p in parameters)
            {
                values.Rows.Add(p.Key, ReportWriter.Format(p.Value));
            }
            if (values.Rows.Count > 0)
            {
                sections.Add(new KeyValuePair<string, DataTable>("Parameters", values));
            }
            AddTables(sections);
            if (subreports != null)
            {
                foreach (ReportDocument sub in subreports.All)
                {
                    sub.AddTables(sections);
                }
            }
            string title = Path.GetFileNameWithoutExtension(fileName.Replace('\\', '/'));
            title = title.Length == 0 ? "Report" : title;
            return formatType == ExportFormatType.Excel ? ReportWriter.Excel(title, sections) : ReportWriter.Pdf(title, sections);
        }

        private void AddTables(List<KeyValuePair<string, DataTable>> sections)
        {
            foreach (DataTable table in Tables)
            {
                // A table of the main data set that a subreport shows is written once, under the subreport.
                if (subreports == null || !subreports.All.Exists(s => s.Tables.Contains(table)))
                {
                    sections.Add(new KeyValuePair<string, DataTable>((Name == null ? "" : "Subreport " + Name + ": ")
                        + "Table " + table.TableName + " (" + table.Rows.Count + " rows)", table));
                }
            }
        }

        #endregion
    }

    // The subreports by name; a name not seen before gives a new, empty subreport.
    public class Subreports
    {
        internal readonly List<ReportDocument> All = new List<ReportDocument>();

        public ReportDocument this[string subreportName]
        {
            get
            {
                ReportDocument sub = All.Find(s => string.Equals(s.Name, subreportName, StringComparison.OrdinalIgnoreCase));
                if (sub == null)
                {
                    sub = new ReportDocument();
                    sub.Name = subreportName;
                    All.Add(sub);
                }
                return sub;
            }
        }
    }
}
