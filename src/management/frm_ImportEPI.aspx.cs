/*
 * Imports an uploaded CSV through the stored procedure Import_NSECM_EPI. Page_PreInit checks
 * access by URL, and Page_Load hides the yes/no row on every request. BtnSave_Click saves the
 * upload under a fresh GUID name in the SaveCSV folder and copies it to the SaveCSVsql location.
 * It then passes that copy's path, with the session company, segment and user, through the
 * parallel Input arrays, and deletes both copies afterwards. btnYes_Click repeats the import under
 * the name kept in hdfname, and only while a file of that name exists in the SaveCSV folder.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;

public partial class management_frm_ImportEPI : System.Web.UI.Page
{
    /// <summary>
    /// These arrays are parallel: slot i of each holds one parameter's name, type code and value.
    /// Each import fills only slots 0 to 3.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    public string[] InputName1 = new string[20];
    public string[] InputType1 = new string[20];
    public string[] InputValue1 = new string[20];
    DataTable dt1 = new DataTable();
    string FilePath = "";
    DBEngine oDBEngine = new DBEngine(string.Empty);
    string path = string.Empty;
    string FileName = string.Empty;

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // This local variable hides the field of the same name, so the field is left unchanged
        // here.
        string path = HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(path);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        // The confirmation row starts hidden on every request, postbacks included.
        trYesNo.Visible = false;
        if (!IsPostBack)
        {
            // On first load, a missing segment or a blank company calls parent.URL() in the
            // browser.
            if (HttpContext.Current.Session["usersegid"] == null || HttpContext.Current.Session["LastCompany"].ToString().Trim() == "")
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>parent.URL();</script>");
            }
        }
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string AttachmntSavePath = string.Empty;
        try
        {
            // A zero length means no file was chosen or the chosen file is empty.
            if (MarketStatsSelectFile.FileContent.Length != 0)
            {
                path = string.Empty;
                FileName = string.Empty;

                FilePath = System.IO.Path.GetFullPath(MarketStatsSelectFile.PostedFile.FileName);
                // The "N" format gives 32 hex digits without dashes, so each upload gets its own
                // name, such as "3f2a…9c.csv".
                FileName = Guid.NewGuid().ToString("N") + ".csv";
                // The generated name is kept in the hidden field so that btnYes_Click can reuse it
                // on a later postback.
                hdfname.Value = FileName;
                // The setting is joined to the name with plain concatenation, so it must end with
                // a slash. For example, "~/Temp/" plus "a.csv" maps to the folder's a.csv.
                AttachmntSavePath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
                MarketStatsSelectFile.PostedFile.SaveAs(AttachmntSavePath);
                // Path.Combine adds the separator itself. The copy overwrites any existing file,
                // and this copy's path is the one handed to the procedure.
                path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
                System.IO.File.Copy(AttachmntSavePath, path, true);
                // The arrays are cleared before filling so that no value from an earlier call is
                // carried over.
                ClearArray();
                InputName[0] = "COMPANY_ID";
                InputName[1] = "SegmentId";
                InputName[2] = "ModifyUser";
                InputName[3] = "FilePath";
                // These type codes must stay aligned by index with the names and values above.
                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "I";
                InputType[3] = "V";                
                InputValue[0] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                InputValue[2] = Session["userid"].ToString();
                InputValue[3] = path.ToString().Trim();                
                SQLProcedures.SelectProcedureArr("[Import_NSECM_EPI]", InputName, InputType, InputValue);
                this.Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('File Imported Successfully!');</script>");
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
            }
        }
        catch (Exception ex)
        {
            // The message is escaped for JavaScript so that quotes or line breaks in it cannot
            // break the alert string.
            this.Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }
        finally
        {
            // Both copies are removed whether the import worked or failed. When no file was
            // uploaded, the paths are empty and File.Exists returns false.
            if (System.IO.File.Exists(AttachmntSavePath))
            {
                System.IO.File.Delete(AttachmntSavePath);
            }
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
    }

    public void ClearArray()
    {
        // Each call sets elements 0 to Length-2 to null, which is 19 of the 20 slots.
        System.Array.Clear(InputName, 0, InputName.Length - 1);
        System.Array.Clear(InputType, 0, InputType.Length - 1);
        System.Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    protected void btnYes_Click(object sender, EventArgs e)
    {
        // GetFileName removes any directory part from the hidden-field value, so only a bare name
        // is joined to the folder.
        FileName = System.IO.Path.GetFileName(hdfname.Value);
        string filepath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
        if (System.IO.File.Exists(filepath))
        {
            // A new upload is still required; the stored name only decides where it is saved.
            if (MarketStatsSelectFile.FileContent.Length == 0)
            {
                this.Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
                return;
            }
            // The old file is deleted first so that the new upload takes its name.
            System.IO.File.Delete(filepath);
            path = string.Empty;
            FileName = string.Empty;
            FileName = System.IO.Path.GetFileName(hdfname.Value);
            string AttachmntSavePath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            // There is no catch here, so an exception propagates, but the finally block still
            // deletes both copies.
            try
            {
                MarketStatsSelectFile.PostedFile.SaveAs(AttachmntSavePath);
                path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
                System.IO.File.Copy(AttachmntSavePath, path, true);
                ClearArray();
                InputName[0] = "COMPANY_ID";
                InputName[1] = "SegmentId";
                InputName[2] = "ModifyUser";
                InputName[3] = "FilePath";
                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "I";
                InputType[3] = "V";
                InputValue[0] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                InputValue[2] = Session["userid"].ToString();
                InputValue[3] = path.ToString().Trim();
                SQLProcedures.SelectProcedureArr("[Import_NSECM_EPI]", InputName, InputType, InputValue);
                // The confirmation row is hidden again once the import finishes.
                trYesNo.Visible = false;
                this.Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
            }
            finally
            {
                if (System.IO.File.Exists(AttachmntSavePath))
                {
                    System.IO.File.Delete(AttachmntSavePath);
                }
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
            }
        }
    }
    protected void btnNo_Click(object sender, EventArgs e)
    {
        // Declining only hides the row; no file is touched.
        trYesNo.Visible = false;
    }
}
