/*
 * Takes an uploaded CSV, saves it under a unique name in one configured folder, copies it to a
 * second configured folder, and hands the copy's path with session values to the
 * IMPORTMAREXTRADES_New stored procedure. Page_Load only registers client scripts, while
 * BtnSave_Click does the import and reports the result through alert scripts. The handler shares
 * the instance arrays InputName, InputType and InputValue, which ClearArray resets before they are
 * filled. The finally block deletes both saved files whether the import succeeds or throws.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
using System.Net.Mail;
using DataAccess;
using Microsoft.Win32;
using ExportCSV.Classes;


public partial class management_Frm_INMXTRADES : System.Web.UI.Page
{
    Converter oconverter = new Converter();
    /// <summary>
    /// These three arrays run in parallel: index i in each gives one procedure parameter's name,
    /// type code and value, so all three must be filled at the same index.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    private String path = "";
    FileInfo FFIXCSV;
    private FileInfo scriptxt;
    private string OutPut;
    private string UploadPath;
    private String[] arrobj = new string[2];
    private String[] farr = new string[2];
    private String[] srrd = new string[4];
    private String[] yy1 = new string[4];
    protected void Page_Load(object sender, EventArgs e)
    {
       
        // A missing userid only registers the SignOff script; the page still renders, and the
        // height script below is registered in both cases.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
    }

    private DataTable dt1 = new DataTable();
    String stringdate = "";
    private DataTable dt = new DataTable();
    DBEngine oDBEngine = new DBEngine(string.Empty);



    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {

            string ext = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            string f = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            // The "N" format gives 32 hex digits with no hyphens, so each upload gets a distinct
            // 36-character name ending in ".csv".
            string filename = Guid.NewGuid().ToString("N") + ".csv";
            // Returning here leaves path and UploadPath empty, so the File.Exists checks in
            // finally find nothing to delete.
            if (!OFDSelectFile.HasFile || Session["userid"] == null)
            {
                return;
            }
            // The SaveCSV setting is joined to the name by plain concatenation, so it must end
            // with a separator, unlike SaveCSVsql below, which goes through Path.Combine.
            path = Server.MapPath((ConfigurationManager.AppSettings["SaveCSV"].ToString()) + filename);
            OFDSelectFile.PostedFile.SaveAs(path);
            UploadPath = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], filename);
            // Passing true overwrites any file that already has this name in the target folder.
            File.Copy(path, UploadPath, true);
            if (OFDSelectFile.HasFile)
            {
                string OutPut;

                if (Session["userid"] != null)
                {

                    {
                        ClearArray();
                        InputName[0] = "FilePath";
                        InputName[1] = "ModifyUser";
                        InputName[2] = "ExcSegmt";
                        InputName[3] = "ComExchangeTrades_CompanyID";
                        InputName[4] = "LckTradeDate";
                        InputName[5] = "ExpireDate";
                        InputType[0] = "V";
                        InputType[1] = "V";
                        InputType[2] = "I";
                        InputType[3] = "V";
                        InputType[4] = "D";
                        InputType[5] = "D";
                        InputValue[0] = UploadPath.ToString().Trim();
                        InputValue[1] = Session["userid"].ToString();
                        InputValue[2] = HttpContext.Current.Session["usersegid"].ToString();
                        InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                        if (Session["LCKTRADE"] != null)
                        {
                            InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            // With no lock date in session, the procedure receives 1900-01-01 in
                            // its place.
                            InputValue[4] = "1900-01-01";
                        }
                        // Convert.ToDateTime returns DateTime.MinValue for a null object, so a
                        // missing ExpireDate is sent as "0001-01-01".
                        InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");
                        DataSet Dtt = new DataSet();
                        // The procedure returns a DataSet, and its LockMsg output value lands in
                        // the local OutPut, which hides the field of the same name.
                        Dtt = SQLProcedures.SelectProcedureArrDS("[IMPORTMAREXTRADES_New]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                        if (Dtt.Tables.Count > 0)
                        {
                            // The row count of the second result table alone decides which alert
                            // the user sees.
                            if (Dtt.Tables[1].Rows.Count > 0)
                            {
                                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript12", "<script language='javascript'>Page_Load();</script>");
                                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('Import Successfully');</script>");
                            }
                            else
                            {
                                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript16", "<script language='javascript'>Page_Load();</script>");
                                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", "<script language='javascript'>alert('No Record Found');</script>");
                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode escapes quotes and line breaks so the message cannot end the
            // alert's string literal early.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript20", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }
        finally
        {
            // Both copies are removed here so uploaded files do not build up after a failed or
            // finished import.
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            if (System.IO.File.Exists(UploadPath))
            {
                System.IO.File.Delete(UploadPath);
            }
        }
    }
    public void ClearArray()
    {
        // Array.Clear is given Length - 1 as its count, so for these 20-slot arrays it clears
        // indexes 0 to 18.
        System.Array.Clear(InputName, 0, InputName.Length - 1);
        System.Array.Clear(InputType, 0, InputType.Length - 1);
        System.Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
}
