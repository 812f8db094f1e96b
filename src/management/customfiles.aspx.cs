/*
 * Builds a text export from a date range, a client list and a file type. The button handler runs a
 * stored procedure into a page-level DataSet, then writes its result sets as comma-separated lines
 * to a file on the server. The file name comes from the third result set, and a second stored
 * procedure logs the file before it is streamed back as a download. procedure must run before
 * filegenerate, because filegenerate only reads the DataSet that procedure fills. savefilepath is
 * set in filegenerate and read later by fn.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;
using DevExpress.Web.ASPxCallbackPanel;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxHiddenField;
using DevExpress.Web.ASPxMenu;

public partial class management_customfiles : System.Web.UI.Page
{
    /// <summary>
    /// Relative export path without the .txt extension, set in filegenerate; it is stored in the
    /// log row and used by fn to find the file again.
    /// </summary>
    private string savefilepath;
    /// <summary>
    /// Full disk path including .txt, which the StreamWriter opens.
    /// </summary>
    private string path;
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    protected void Page_PreInit(object sender, EventArgs e)
    {
        String path;
        path = HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(path);
    }
    /// <summary>
    /// Holds the stored procedure's result sets between procedure and filegenerate; each request
    /// gets a new page instance, so the DataSet starts empty every time.
    /// </summary>
    private DataSet ds = new DataSet();
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing userid only adds the SignOff script; the rest of the load still runs.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "pageload", "<script>Page_Load();</script>");
        // Defaults are set only on the first load so the dates a user picks survive postbacks.
        if (!IsPostBack)
        {
            date();
        }
    }
    private void date()
    {
        dtfrom.EditFormatString = oconverter.GetDateFormat("Date");
        dtto.EditFormatString = oconverter.GetDateFormat("Date");
        // Takes the third string from the server date's format list and parses it back into a
        // DateTime for both pickers, so the range starts as a single day.
        string[] dt = oDBEngine.GetDate().GetDateTimeFormats();
        dtfrom.Value = Convert.ToDateTime(dt[2]);
        dtto.Value = Convert.ToDateTime(dt[2]);
    }
    protected void btnshow_Click(object sender, EventArgs e)
    {
        procedure();
        filegenerate();
    }
    private void procedure()
    {
        string connectionString1 = ConfigurationSettings.AppSettings["DBConnectionDefault"];
        SqlConnection cnn1 = new SqlConnection(connectionString1);
        cnn1.Open();
        try
        {
            SqlCommand newcmd1 = new SqlCommand("[Customfiles]", cnn1);
            newcmd1.CommandType = CommandType.StoredProcedure;
            // Session values must be present; a null LastCompany, usersegid or ExchangeSegmentID
            // throws on ToString before the query runs.
            newcmd1.Parameters.AddWithValue("@companyid", Session["LastCompany"].ToString());
            newcmd1.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            newcmd1.Parameters.AddWithValue("@fromdate", dtfrom.Value);
            newcmd1.Parameters.AddWithValue("@todate", dtto.Value);
            newcmd1.Parameters.AddWithValue("@clients", txtClient_hidden.Text.ToString());
            newcmd1.Parameters.AddWithValue("@MasterSegment", System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());
            newcmd1.Parameters.AddWithValue("@filetype", cmbfiletype.SelectedItem.Value.ToString());
            SqlDataAdapter adp1 = new SqlDataAdapter();
            adp1.SelectCommand = newcmd1;
            // Zero removes the command time limit, so a long export is not cut off.
            newcmd1.CommandTimeout = 0;
            // Reset drops tables from any earlier fill so the result set indexes used later stay
            // fixed.
            ds.Reset();
            adp1.Fill(ds);
        }
        finally
        {
            cnn1.Close();
        }
    }
    private void filegenerate()
    {
        // Only the first result set's row count decides whether a file is made; result set 2 must
        // then hold a row with file1, FROMDATE, TODATE and SEGMENTNAME.
        if (ds.Tables[0].Rows.Count > 0)
        {
            // Example: with file1 F, FROMDATE A, TODATE B and SEGMENTNAME S this gives
            // ExportFiles/CUSTOMFILES/F_A_B_S here and a disk path ending CUSTOMFILES/F_A_B_S.txt
            // below.
            savefilepath = "ExportFiles/CUSTOMFILES/" + ds.Tables[2].Rows[0]["file1"].ToString() + '_' + ds.Tables[2].Rows[0]["FROMDATE"].ToString() + '_' +
              ds.Tables[2].Rows[0]["TODATE"].ToString() + '_' + ds.Tables[2].Rows[0]["SEGMENTNAME"].ToString();

            path = Server.MapPath("../ExportFiles/CUSTOMFILES/") + ds.Tables[2].Rows[0]["file1"].ToString() + '_' + ds.Tables[2].Rows[0]["FROMDATE"].ToString() + '_' +
              ds.Tables[2].Rows[0]["TODATE"].ToString() + '_' + ds.Tables[2].Rows[0]["SEGMENTNAME"].ToString() + ".txt";
            // Missing folders are created so the StreamWriter can open the path.
            if (!Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            }
            if (!Directory.Exists(Server.MapPath("../ExportFiles/CUSTOMFILES")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles/CUSTOMFILES"));
            }

            // Passing false overwrites any earlier file with the same name.
            StreamWriter sw1 = new StreamWriter(path, false);
            try
            {
                // Result sets are written one after another into the same file; the last result
                // set is not written.
                for (int j = 0; j < ds.Tables.Count - 1; j++)
                {
                    int colcount = ds.Tables[j].Columns.Count;
                    foreach (DataRow dr in ds.Tables[j].Rows)
                    {

                        for (int i = 0; i < colcount; i++)
                        {
                            // A null cell writes no value, only its comma, so the later fields
                            // keep their places.
                            if (!Convert.IsDBNull(dr[i]))
                            {
                                // The last column gets no trailing comma, e.g. values 1, 2, 3
                                // write 1,2,3.
                                if (i == colcount - 1)
                                {
                                    sw1.Write(dr[i]);
                                }
                                else
                                {
                                    sw1.Write(dr[i] + ",");
                                }
                            }
                            else if (i != colcount - 1)
                            {
                                sw1.Write(",");
                            }
                        }
                        sw1.Write(sw1.NewLine);//this function will move the next value to next line  
                    }
                }
            }
            finally
            {
                // Disposing flushes and closes the file before it is logged and sent.
                if (sw1 != null)
                    sw1.Dispose();
            }
            string databaseConnectionString = ConfigurationSettings.AppSettings["DBConnectionDefault"];
            SqlConnection conn = new SqlConnection(databaseConnectionString);
            conn.Open();
            try
            {
                SqlCommand sqlCommand = new SqlCommand("[sp_Insert_ExportFiles]", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.AddWithValue("@segid", Convert.ToInt32(Session["usersegid"].ToString()));
                sqlCommand.Parameters.AddWithValue("@file_type", "CUSTOMFILES");
                // Same name as the file on disk, without folder or extension.
                sqlCommand.Parameters.AddWithValue("@file_name", ds.Tables[2].Rows[0]["file1"].ToString() + '_' + ds.Tables[2].Rows[0]["FROMDATE"].ToString() + '_' +
                  ds.Tables[2].Rows[0]["TODATE"].ToString() + '_' + ds.Tables[2].Rows[0]["SEGMENTNAME"].ToString());
                sqlCommand.Parameters.AddWithValue("@userid", HttpContext.Current.Session["userid"]);
                sqlCommand.Parameters.AddWithValue("@batch_number", "");
                sqlCommand.Parameters.AddWithValue("@file_path", savefilepath);
                sqlCommand.CommandTimeout = 0;
                sqlCommand.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
            // The download starts only after the file is closed and logged.
            fn();
        }
        else
        {
            // An empty first result set skips the file, the log and the download, and runs the
            // norecord script instead.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "norecord();", true);
        }
    }
    protected void fn()
    {
        // Rebuilds the disk path by mapping one folder up from savefilepath and adding .txt, which
        // points to the same file that filegenerate wrote.
        string path = Server.MapPath("..\\" + savefilepath) + ".txt";
        System.IO.FileInfo file = new System.IO.FileInfo(path);

        // If the file is missing, nothing is sent and the page renders as usual.
        if (file.Exists)
        {
            // Clear drops the page output so the response holds only the file; End then stops the
            // page so no markup follows it.
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment;filename=" + file.Name);
            Response.AddHeader("Content-Length", file.Length.ToString());
            Response.ContentType = "application/octet-stream";
            Response.Flush();
            Response.WriteFile(file.FullName);
            Response.End();
        }
    }
}
