/*
 * Imports exchange trade files uploaded through a web form and reports what the import found.
 * BtnSave_Click saves the upload under a generated name and copies it to a second configured
 * folder. It then hands control to one import method chosen by the file-type list, and each of
 * those fills the shared InputName, InputType and InputValue arrays from session values and calls
 * a stored procedure with the copied file's path. ShowSummary turns the procedure's result tables
 * into HTML for the status, unknown-client and unknown-terminal panels, and stores the trade date
 * in hdnDate. Later postbacks (btnYes_Click, btnRemove_Click, btnTerminalYes_Click, btnCust_Click)
 * rely on hdnDate and hdnTerminalID having been set by that earlier summary.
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
using System.Text;
using ExportCSV.Classes;

public partial class management_Tradesiframe : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Parameter names, type codes and values shared by every stored procedure call on the page;
    /// slot i of each array describes the same parameter, so the three must be filled in step.
    /// ClearArray runs before each fill because a call with fewer parameters would otherwise leave
    /// the previous call's slots in place.
    /// </summary>
    public string[] InputName = new string[20], InputType = new string[20], InputValue = new string[20];
    /// <summary>
    /// Set only by BulkImportPID to the scrip file path; the upload handlers declare local
    /// variables named path that hide this field.
    /// </summary>
    private string path = "";
    private String[] arrobj = new String[2];
    private String[] farr = new String[2];
    private String[] srrd = new String[4];
    private String[] yy1 = new String[4];
    /// <summary>
    /// OutPut receives the procedure's LockMsg output value. UploadPath is the web-side copy of the
    /// upload, kept in a field so the finally block in BtnSave_Click can delete whatever path an
    /// import method last assigned.
    /// </summary>
    private string OutPut, UploadPath;
    // The name an upload is saved under, chosen here, not by the client; one per request.
    private string SaveName = Guid.NewGuid().ToString("N") + ".csv";
    /// <summary>
    /// Formats the buy, sell and net obligation amounts in the status table built by ShowSummary.
    /// </summary>
    Converter oconverter = new Converter();
    /// <summary>
    /// Holds the security-code rows returned by the product lookup in ImportBSEScrip, one
    /// BulkImportPID call per row.
    /// </summary>
    DataTable dt1 = new DataTable();
    string stringdate = "";
    DataTable dt = new DataTable();
    /// <summary>
    /// Runs the direct delete and update statements that the terminal, client and remove button
    /// handlers build from strings.
    /// </summary>
    DBEngine oDBEngine = new DBEngine("");
    /// <summary>
    /// On the first request the yes/no confirmation row is hidden and its label emptied; on every
    /// request, postbacks included, the client functions height() and hide() are queued to run
    /// after the page loads.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Registered through ScriptManager with the last argument true, so ASP.NET wraps the
            // call in script tags itself and only the function call is given.
            System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "JSct", "height();", true);
            lblYesNo.Text = "";
            trYesNo.Style["display"] = "none";
        }
        // ClientScript registration without the tags flag, so the script tags are written out as
        // given in the string.
        this.Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
        this.Page.ClientScript.RegisterStartupScript(GetType(), "hide1", "<script>hide();</script>");
    }

    /// <summary>
    /// Entry point for every import. A missing file stops with a message before anything is
    /// written; otherwise the upload is saved, copied, and passed to the importer chosen by
    /// ddlFileList, and the finally block removes both files whether the import succeeded, returned
    /// a lock message or threw. A list value outside 1 to 16 saves and deletes the file without
    /// importing anything.
    /// </summary>
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        // Starts empty so that, if an exception comes before the copy path is built, File.Exists
        // in the finally block sees an empty string and returns false.
        string path = "";
        try
        {
            if (!OFDSelectFile.HasFile)
            {
                importstatus.Text = "No File Selected!";
                return;
            }
            string fileext = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            string fileNameandpath = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            // SaveCSV is treated as a virtual folder and mapped to a physical path; SaveName is
            // appended by plain concatenation, so the setting must end with a separator. A missing
            // setting makes ToString throw, and the catch below reports it.
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            System.IO.FileInfo FICSV = new FileInfo(UploadPath);
            // Path.Combine is used here, so SaveCSVsql works with or without a trailing separator;
            // this copy's path is what the stored procedures later receive as FilePath.
            path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);





            // Overwrite is true, so an existing file of the same name is replaced instead of
            // raising an IOException.
            System.IO.File.Copy(UploadPath, path, true);


            if (OFDSelectFile.HasFile)
            {
                // Each list value selects exactly one importer, e.g. "4" runs
                // BSEMemberTradeODINImport and no other branch matches. Every importer saves and
                // copies the upload again under the same SaveName, overwriting what was written
                // just above.
                if (this.ddlFileList.SelectedValue == "1")
                {
                    if (IsValidFile(FICSV))
                    {
                        CSE_BSEImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "2")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberTradeImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "3")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberTradeTWSImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "4")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberTradeODINImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "5")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberNOWImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "6")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberAuctionOfferor();
                    }
                }
                if (this.ddlFileList.SelectedValue == "7")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberFastTradeImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "8")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberClassTradeImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "9")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberOFSTradeImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "10")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberBBTradeImport();
                    }
                }

                if (this.ddlFileList.SelectedValue == "11")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberTradeODINCSVImport();
                    }
                }

                if (this.ddlFileList.SelectedValue == "12")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEInfluxTradeImport();
                    }
                }

                if (this.ddlFileList.SelectedValue == "13")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEAtinTradeImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "14")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberBESTImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "15")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEMemberMOSLImport();
                    }
                }
                if (this.ddlFileList.SelectedValue == "16")
                {
                    if (IsValidFile(FICSV))
                    {
                        BSEOtherTradeImport();
                    }
                }
            }


        }

        catch (Exception ex)
        {
            // Any exception from saving, copying, a missing session value or the procedure call
            // lands here; the message is HTML-encoded because it becomes label markup.
            importstatus.Text = HttpUtility.HtmlEncode(ex.Message.ToString()) + "<br>";
            importstatus.Text += "Error importing. Please try again";
        }
        finally
        {
            // File.Exists returns false for a null path, so this check also holds when the
            // exception came before UploadPath was assigned.
            if (System.IO.File.Exists(UploadPath))
            {
                System.IO.File.Delete(UploadPath);
            }

            // The copy is deleted after the procedure call returns, so the procedure has to finish
            // reading the file within that call.
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
    }
    /// <summary>
    /// Imports a file of list value "1" through SP_INSUP_BSE_Trade. Unlike the other importers it
    /// does not keep the result DataSet in Session["ImportDetails"]. When Session["userid"] is
    /// absent nothing is imported and no message is set.
    /// </summary>
    public void CSE_BSEImport()
    {
        if (this.ddlFileList.SelectedValue == "1")
        {

            string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            // Same SaveName as in BtnSave_Click, so this write and copy replace the files already
            // there, and the finally block in BtnSave_Click still removes them.
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




            System.IO.File.Copy(UploadPath, path, true);




            // The user ID gates the whole call; the other session values read below are only
            // reached once it is present.
            if (Session["userid"] != null)
            {

                // Clearing first matters because BulkImportPID fills seven slots and this call
                // fills six.
                ClearArray();

                string user_segment = Session["userlastsegment"].ToString(); ;

                // Six parameters in total; the type code and value at the same index belong with
                // each name, so adding one means writing all three arrays at the next free index.
                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "ExchangeTrades_CompanyID";
                InputName[4] = "LckTradeDate";
                InputName[5] = "ExpireDate";
               
                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "V";
                InputType[3] = "C";
                InputType[4] = "D";
                InputType[5] = "D";
                
                InputValue[0] = Session["userid"].ToString();
                // HttpContext.Current.Session is the same session as the page's Session property;
                // usersegid and LastCompany must be present or ToString throws, which
                // BtnSave_Click's catch reports.
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                // Without a lock date in session, the fixed value 1900-01-01 is sent in its place;
                // a stored date is formatted year-month-day with zero padding.
                if (Session["LCKTRADE"] != null)
                {
                    InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    InputValue[4] = "1900-01-01";
                }
                // Convert.ToDateTime of a missing (null) session value returns DateTime.MinValue,
                // so an absent ExpireDate is sent as 0001-01-01 instead of raising an error.
                InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");
                

                DataSet dt = null;


                // LockMsg is declared as an output parameter of type V and its value comes back
                // through OutPut; the returned DataSet is what ShowSummary reads by table position
                // 0 to 4.
                dt = SQLProcedures.SelectProcedureArrDS("[SP_INSUP_BSE_Trade]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                // A non-empty LockMsg is shown as the whole status and ShowSummary is not called,
                // so no summary panels are rebuilt for this upload.
                if (OutPut != "")
                {
                    importstatus.Text = OutPut.ToString();
                    return;
                }
                else
                {
                    // The client's file name is HTML-encoded because it goes into label markup;
                    // ShowSummary appends its own lines after the break.
                    importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "  Successfully Uploaded !!" + "<br>";
                    ShowSummary(dt);
                }






            }
        }
        else
        {
            importstatus.Text = "Only CSE-BSE Files Allowed!";
        }
    }
    /// <summary>
    /// Imports list value "2" through SP_INSUP_BSE_Trade2 with the same six parameters as
    /// CSE_BSEImport. After a clean run the result is also stored in Session["ImportDetails"], so
    /// later requests in the same session can read it.
    /// </summary>
    public void BSEMemberTradeImport()
    {
        if (this.ddlFileList.SelectedValue == "2")
        {

            string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




            System.IO.File.Copy(UploadPath, path, true);




            if (Session["userid"] != null)
            {

                ClearArray();


                string user_segment = Session["userlastsegment"].ToString(); ;

                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "ExchangeTrades_CompanyID";
                InputName[4] = "LckTradeDate";
                InputName[5] = "ExpireDate";

                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "V";
                InputType[3] = "C";
                InputType[4] = "D";
                InputType[5] = "D";


                InputValue[0] = Session["userid"].ToString();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                if (Session["LCKTRADE"] != null)
                {
                    InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    InputValue[4] = "1900-01-01";
                }
                InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


                DataSet dt = null;


                // The procedure receives the SaveCSVsql copy as FilePath, not the web-side
                // UploadPath.
                dt = SQLProcedures.SelectProcedureArrDS("[SP_INSUP_BSE_Trade2]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                if (OutPut != "")
                {
                    importstatus.Text = OutPut.ToString();
                    return;
                }
                else
                {
                    importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                    // Replaces any DataSet a previous import left under this key before
                    // ShowSummary renders the new one.
                    Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                    ShowSummary(dt);
                }
             


            }
        }
        else
        {
            importstatus.Text = "Only BSE Members Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "16" through Import_TradeBSECM_Other; the parameter set, session use and
    /// result handling are the same as BSEMemberTradeImport's.
    /// </summary>
    public void BSEOtherTradeImport()
    {
        if (this.ddlFileList.SelectedValue == "16")
        {

            string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




            System.IO.File.Copy(UploadPath, path, true);




            if (Session["userid"] != null)
            {

                ClearArray();


                string user_segment = Session["userlastsegment"].ToString(); ;

                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "ExchangeTrades_CompanyID";
                InputName[4] = "LckTradeDate";
                InputName[5] = "ExpireDate";

                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "V";
                InputType[3] = "C";
                InputType[4] = "D";
                InputType[5] = "D";


                InputValue[0] = Session["userid"].ToString();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                if (Session["LCKTRADE"] != null)
                {
                    InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    InputValue[4] = "1900-01-01";
                }
                InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


                DataSet dt = null;


                // An exception thrown by this call is not caught here; it rises to BtnSave_Click,
                // which reports it and still deletes both files.
                dt = SQLProcedures.SelectProcedureArrDS("[Import_TradeBSECM_Other]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                if (OutPut != "")
                {
                    importstatus.Text = OutPut.ToString();
                    return;
                }
                else
                {
                    importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                    Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                    ShowSummary(dt);
                }
               


            }
        }
        else
        {
            importstatus.Text = "Only BSE Members Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "9" through SP_INSUP_BSE_OFSTrades, with the same six parameters and
    /// result handling as the other importers.
    /// </summary>
    public void BSEMemberOFSTradeImport()
    {
        if (this.ddlFileList.SelectedValue == "9")
        {

            string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




            System.IO.File.Copy(UploadPath, path, true);




            if (Session["userid"] != null)
            {

                ClearArray();


                string user_segment = Session["userlastsegment"].ToString(); ;

                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "ExchangeTrades_CompanyID";
                InputName[4] = "LckTradeDate";
                InputName[5] = "ExpireDate";

                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "V";
                InputType[3] = "C";
                InputType[4] = "D";
                InputType[5] = "D";


                InputValue[0] = Session["userid"].ToString();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                if (Session["LCKTRADE"] != null)
                {
                    InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    InputValue[4] = "1900-01-01";
                }
                InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


                DataSet dt = null;


                // The returned DataSet must carry the five tables ShowSummary expects whenever
                // LockMsg comes back empty.
                dt = SQLProcedures.SelectProcedureArrDS("[SP_INSUP_BSE_OFSTrades]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                if (OutPut != "")
                {
                    importstatus.Text = OutPut.ToString();
                    return;
                }
                else
                {
                    importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                    Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                    ShowSummary(dt);
                }
                

            }
        }
        else
        {
            importstatus.Text = "Only BSE Members OFS Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "10" through SP_INSUP_BSE_BBTrades, following the same save, copy, call
    /// and summary sequence.
    /// </summary>
    public void BSEMemberBBTradeImport()
    {
        if (this.ddlFileList.SelectedValue == "10")
        {

            string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




            System.IO.File.Copy(UploadPath, path, true);




            if (Session["userid"] != null)
            {

                ClearArray();


                string user_segment = Session["userlastsegment"].ToString(); ;

                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "ExchangeTrades_CompanyID";
                InputName[4] = "LckTradeDate";
                InputName[5] = "ExpireDate";

                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "V";
                InputType[3] = "C";
                InputType[4] = "D";
                InputType[5] = "D";


                InputValue[0] = Session["userid"].ToString();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                if (Session["LCKTRADE"] != null)
                {
                    InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    InputValue[4] = "1900-01-01";
                }
                InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


                DataSet dt = null;


                // Until the LockMsg test below passes, importstatus still holds nothing from this
                // import, so the label shows either the lock message or the success text plus
                // summary.
                dt = SQLProcedures.SelectProcedureArrDS("[SP_INSUP_BSE_BBTrades]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                if (OutPut != "")
                {
                    importstatus.Text = OutPut.ToString();
                    return;
                }
                else
                {
                    importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                    Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                    ShowSummary(dt);
                }
               


            }
        }
        else
        {
            importstatus.Text = "Only BSE Members BuyBack Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "7" through SP_INSUP_BSE_Trade4; the method's else message is shared with
    /// BSEInfluxTradeImport.
    /// </summary>
    public void BSEMemberFastTradeImport()
    {
        if (this.ddlFileList.SelectedValue == "7")
        {

            string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




            System.IO.File.Copy(UploadPath, path, true);




            if (Session["userid"] != null)
            {

                ClearArray();


                string user_segment = Session["userlastsegment"].ToString(); ;

                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "ExchangeTrades_CompanyID";
                InputName[4] = "LckTradeDate";
                InputName[5] = "ExpireDate";

                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "V";
                InputType[3] = "C";
                InputType[4] = "D";
                InputType[5] = "D";


                InputValue[0] = Session["userid"].ToString();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                if (Session["LCKTRADE"] != null)
                {
                    InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    InputValue[4] = "1900-01-01";
                }
                InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


                DataSet dt = null;


                // The lock date slot carries 1900-01-01 when no LCKTRADE is in session, so the
                // procedure always gets a date value in that parameter.
                dt = SQLProcedures.SelectProcedureArrDS("[SP_INSUP_BSE_Trade4]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                if (OutPut != "")
                {
                    importstatus.Text = OutPut.ToString();
                    return;
                }
                else
                {
                    importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                    Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                    ShowSummary(dt);
                }
               


            }
        }
        else
        {
            importstatus.Text = "Only BSE Members FastTrade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "12" through Import_BSECMTrades_Influx, otherwise identical in parameters
    /// and result handling to the FastTrade importer.
    /// </summary>
    public void BSEInfluxTradeImport()
    {
        if (this.ddlFileList.SelectedValue == "12")
        {

            string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




            System.IO.File.Copy(UploadPath, path, true);




            if (Session["userid"] != null)
            {

                ClearArray();


                string user_segment = Session["userlastsegment"].ToString(); ;

                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "ExchangeTrades_CompanyID";
                InputName[4] = "LckTradeDate";
                InputName[5] = "ExpireDate";

                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "V";
                InputType[3] = "C";
                InputType[4] = "D";
                InputType[5] = "D";


                InputValue[0] = Session["userid"].ToString();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                if (Session["LCKTRADE"] != null)
                {
                    InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    InputValue[4] = "1900-01-01";
                }
                InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


                DataSet dt = null;


                dt = SQLProcedures.SelectProcedureArrDS("[Import_BSECMTrades_Influx]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                if (OutPut != "")
                {
                    importstatus.Text = OutPut.ToString();
                    return;
                }
                else
                {
                    importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                    Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                    ShowSummary(dt);
                }
               

            }
        }
        else
        {
            importstatus.Text = "Only BSE Members FastTrade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "8" through ImportTrade_BSECM_Class, with the same six parameters.
    /// </summary>
    public void BSEMemberClassTradeImport()
    {
        if (this.ddlFileList.SelectedValue == "8")
        {

            string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




            System.IO.File.Copy(UploadPath, path, true);




            if (Session["userid"] != null)
            {

                ClearArray();


                string user_segment = Session["userlastsegment"].ToString(); ;

                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "ExchangeTrades_CompanyID";
                InputName[4] = "LckTradeDate";
                InputName[5] = "ExpireDate";

                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "V";
                InputType[3] = "C";
                InputType[4] = "D";
                InputType[5] = "D";


                InputValue[0] = Session["userid"].ToString();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                if (Session["LCKTRADE"] != null)
                {
                    InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    InputValue[4] = "1900-01-01";
                }
                InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


                DataSet dt = null;


                dt = SQLProcedures.SelectProcedureArrDS("[ImportTrade_BSECM_Class]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                if (OutPut != "")
                {
                    importstatus.Text = OutPut.ToString();
                    return;
                }
                else
                {
                    importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                    Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                    ShowSummary(dt);
                }


            }
        }
        else
        {
            importstatus.Text = "Only BSE Members Class Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "3" through SP_INSUP_BSE_Trade3.
    /// </summary>
    public void BSEMemberTradeTWSImport()
    {
        if (this.ddlFileList.SelectedValue == "3")
        {

            string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




            System.IO.File.Copy(UploadPath, path, true);




            if (Session["userid"] != null)
            {

                ClearArray();


                string user_segment = Session["userlastsegment"].ToString(); ;

                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "ExchangeTrades_CompanyID";
                InputName[4] = "LckTradeDate";
                InputName[5] = "ExpireDate";

                InputType[0] = "V";
                InputType[1] = "I";
                InputType[2] = "V";
                InputType[3] = "C";
                InputType[4] = "D";
                InputType[5] = "D";


                InputValue[0] = Session["userid"].ToString();
                InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                if (Session["LCKTRADE"] != null)
                {
                    InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    InputValue[4] = "1900-01-01";
                }
                InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


                DataSet dt = null;


                dt = SQLProcedures.SelectProcedureArrDS("[SP_INSUP_BSE_Trade3]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
                if (OutPut != "")
                {
                    importstatus.Text = OutPut.ToString();
                    return;
                }
                else
                {
                    importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                    Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                    ShowSummary(dt);
                }
               


            }
        }
        else
        {
            importstatus.Text = "Only BSE Members Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "4" through Import_BSETradeODIN. There is no list-value test here, so the
    /// method runs whenever it is called, and its else message is shown when Session["userid"] is
    /// absent.
    /// </summary>
    public void BSEMemberTradeODINImport()
    {

    
    
        string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
        UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
        OFDSelectFile.PostedFile.SaveAs(UploadPath);
        string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




        System.IO.File.Copy(UploadPath, path, true);




        if (Session["userid"] != null)
        {

            ClearArray();


            string user_segment = Session["userlastsegment"].ToString(); ;

            InputName[0] = "ModifyUser";
            InputName[1] = "ExcSegmt";
            InputName[2] = "FilePath";
            InputName[3] = "ExchangeTrades_CompanyID";
            InputName[4] = "LckTradeDate";
            InputName[5] = "ExpireDate";

            InputType[0] = "V";
            InputType[1] = "I";
            InputType[2] = "V";
            InputType[3] = "C";
            InputType[4] = "D";
            InputType[5] = "D";


            InputValue[0] = Session["userid"].ToString();
            InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
            InputValue[2] = path.ToString().Trim();
            InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            if (Session["LCKTRADE"] != null)
            {
                InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
            }
            else
            {
                InputValue[4] = "1900-01-01";
            }
            InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


            DataSet dt = null;


            dt = SQLProcedures.SelectProcedureArrDS("[Import_BSETradeODIN]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
            if (OutPut != "")
            {
                importstatus.Text = OutPut.ToString();
                return;
            }
            else
            {
                importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                ShowSummary(dt);
            }
           

        }
        else
        {
            importstatus.Text = "Only BSE Members Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "11" through Import_BSETradeODIN_Report; as in the ODIN importer, its
    /// else message goes with the user ID check.
    /// </summary>
    public void BSEMemberTradeODINCSVImport()
    {

    


    
    
        string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
        UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
        OFDSelectFile.PostedFile.SaveAs(UploadPath);
        string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




        System.IO.File.Copy(UploadPath, path, true);




        if (Session["userid"] != null)
        {

            ClearArray();


            string user_segment = Session["userlastsegment"].ToString(); ;

            InputName[0] = "ModifyUser";
            InputName[1] = "ExcSegmt";
            InputName[2] = "FilePath";
            InputName[3] = "ExchangeTrades_CompanyID";
            InputName[4] = "LckTradeDate";
            InputName[5] = "ExpireDate";

            InputType[0] = "V";
            InputType[1] = "I";
            InputType[2] = "V";
            InputType[3] = "C";
            InputType[4] = "D";
            InputType[5] = "D";


            InputValue[0] = Session["userid"].ToString();
            InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
            InputValue[2] = path.ToString().Trim();
            InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            if (Session["LCKTRADE"] != null)
            {
                InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
            }
            else
            {
                InputValue[4] = "1900-01-01";
            }
            InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


            DataSet dt = null;


            dt = SQLProcedures.SelectProcedureArrDS("[Import_BSETradeODIN_Report]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
            if (OutPut != "")
            {
                importstatus.Text = OutPut.ToString();
                return;
            }
            else
            {
                importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                ShowSummary(dt);
            }
          

        }
        else
        {
            importstatus.Text = "Only Odin CSV Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "13" through Tradeimport_BseCMAtin, again without a list-value test; its
    /// else message is shown when no user ID is in session.
    /// </summary>
    public void BSEAtinTradeImport()
    {





        string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
        UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
        OFDSelectFile.PostedFile.SaveAs(UploadPath);
        string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




        System.IO.File.Copy(UploadPath, path, true);




        if (Session["userid"] != null)
        {

            ClearArray();


            string user_segment = Session["userlastsegment"].ToString(); ;

            InputName[0] = "ModifyUser";
            InputName[1] = "ExcSegmt";
            InputName[2] = "FilePath";
            InputName[3] = "ExchangeTrades_CompanyID";
            InputName[4] = "LckTradeDate";
            InputName[5] = "ExpireDate";

            InputType[0] = "V";
            InputType[1] = "I";
            InputType[2] = "V";
            InputType[3] = "C";
            InputType[4] = "D";
            InputType[5] = "D";


            InputValue[0] = Session["userid"].ToString();
            InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
            InputValue[2] = path.ToString().Trim();
            InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            if (Session["LCKTRADE"] != null)
            {
                InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
            }
            else
            {
                InputValue[4] = "1900-01-01";
            }
            InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


            DataSet dt = null;


            dt = SQLProcedures.SelectProcedureArrDS("[Tradeimport_BseCMAtin]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
            if (OutPut != "")
            {
                importstatus.Text = OutPut.ToString();
                return;
            }
            else
            {
                importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                ShowSummary(dt);
            }
          

        }
        else
        {
            importstatus.Text = "Only Odin CSV Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "5" through Import_BSETrades_NOW; the else branch is tied to the
    /// Session["userid"] test.
    /// </summary>
    public void BSEMemberNOWImport()
    {
        string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
        UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
        OFDSelectFile.PostedFile.SaveAs(UploadPath);
        string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




        System.IO.File.Copy(UploadPath, path, true);




        if (Session["userid"] != null)
        {

            ClearArray();


            string user_segment = Session["userlastsegment"].ToString(); ;

            InputName[0] = "ModifyUser";
            InputName[1] = "ExcSegmt";
            InputName[2] = "FilePath";
            InputName[3] = "ExchangeTrades_CompanyID";
            InputName[4] = "LckTradeDate";
            InputName[5] = "ExpireDate";

            InputType[0] = "V";
            InputType[1] = "I";
            InputType[2] = "V";
            InputType[3] = "C";
            InputType[4] = "D";
            InputType[5] = "D";


            InputValue[0] = Session["userid"].ToString();
            InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
            InputValue[2] = path.ToString().Trim();
            InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            if (Session["LCKTRADE"] != null)
            {
                InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
            }
            else
            {
                InputValue[4] = "1900-01-01";
            }
            InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


            DataSet dt = null;


            dt = SQLProcedures.SelectProcedureArrDS("[Import_BSETrades_NOW]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
            if (OutPut != "")
            {
                importstatus.Text = OutPut.ToString();
                return;
            }
            else
            {
                importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                ShowSummary(dt);
            }
          

        }
        else
        {
            importstatus.Text = "Only BSE Members Trade Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "14" through Import_BSETrades_BEST; its else message is shown when the
    /// session has no user ID.
    /// </summary>
    public void BSEMemberBESTImport()
    {
        string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
        UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
        OFDSelectFile.PostedFile.SaveAs(UploadPath);
        string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




        System.IO.File.Copy(UploadPath, path, true);




        if (Session["userid"] != null)
        {

            ClearArray();


            string user_segment = Session["userlastsegment"].ToString(); ;

            InputName[0] = "ModifyUser";
            InputName[1] = "ExcSegmt";
            InputName[2] = "FilePath";
            InputName[3] = "ExchangeTrades_CompanyID";
            InputName[4] = "LckTradeDate";
            InputName[5] = "ExpireDate";

            InputType[0] = "V";
            InputType[1] = "I";
            InputType[2] = "V";
            InputType[3] = "C";
            InputType[4] = "D";
            InputType[5] = "D";


            InputValue[0] = Session["userid"].ToString();
            InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
            InputValue[2] = path.ToString().Trim();
            InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            if (Session["LCKTRADE"] != null)
            {
                InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
            }
            else
            {
                InputValue[4] = "1900-01-01";
            }
            InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


            DataSet dt = null;


            dt = SQLProcedures.SelectProcedureArrDS("[Import_BSETrades_BEST]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
            if (OutPut != "")
            {
                importstatus.Text = OutPut.ToString();
                return;
            }
            else
            {
                importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                ShowSummary(dt);
            }
          
        }
        else
        {
            importstatus.Text = "Only BSE Members BEST Txt Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "15" through Import_TradeBSECM_MOSL, with the same parameters and result
    /// handling as the other importers.
    /// </summary>
    public void BSEMemberMOSLImport()
    {
        string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
        UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
        OFDSelectFile.PostedFile.SaveAs(UploadPath);
        string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




        System.IO.File.Copy(UploadPath, path, true);




        if (Session["userid"] != null)
        {

            ClearArray();


            string user_segment = Session["userlastsegment"].ToString(); ;

            InputName[0] = "ModifyUser";
            InputName[1] = "ExcSegmt";
            InputName[2] = "FilePath";
            InputName[3] = "ExchangeTrades_CompanyID";
            InputName[4] = "LckTradeDate";
            InputName[5] = "ExpireDate";

            InputType[0] = "V";
            InputType[1] = "I";
            InputType[2] = "V";
            InputType[3] = "C";
            InputType[4] = "D";
            InputType[5] = "D";


            InputValue[0] = Session["userid"].ToString();
            InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
            InputValue[2] = path.ToString().Trim();
            InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            if (Session["LCKTRADE"] != null)
            {
                InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
            }
            else
            {
                InputValue[4] = "1900-01-01";
            }
            InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


            DataSet dt = null;


            dt = SQLProcedures.SelectProcedureArrDS("[Import_TradeBSECM_MOSL]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
            if (OutPut != "")
            {
                importstatus.Text = OutPut.ToString();
                return;
            }
            else
            {
                importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                ShowSummary(dt);
            }
          

        }
        else
        {
            importstatus.Text = "Only BSE Members MOSL Files Allowed!";
        }
    }
    /// <summary>
    /// Handles list value "6" through SP_INSUP_BSE_TradeAuctionSell; like the other methods without
    /// a list-value test, it reports its message only when the user ID is missing.
    /// </summary>
    public void BSEMemberAuctionOfferor()
    {
        string fileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
        UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + SaveName);
        OFDSelectFile.PostedFile.SaveAs(UploadPath);
        string path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], SaveName);




        System.IO.File.Copy(UploadPath, path, true);




        if (Session["userid"] != null)
        {

            ClearArray();


            string user_segment = Session["userlastsegment"].ToString(); ;

            InputName[0] = "ModifyUser";
            InputName[1] = "ExcSegmt";
            InputName[2] = "FilePath";
            InputName[3] = "ExchangeTrades_CompanyID";
            InputName[4] = "LckTradeDate";
            InputName[5] = "ExpireDate";

            InputType[0] = "V";
            InputType[1] = "I";
            InputType[2] = "V";
            InputType[3] = "C";
            InputType[4] = "D";
            InputType[5] = "D";


            InputValue[0] = Session["userid"].ToString();
            InputValue[1] = HttpContext.Current.Session["usersegid"].ToString();
            InputValue[2] = path.ToString().Trim();
            InputValue[3] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            if (Session["LCKTRADE"] != null)
            {
                InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
            }
            else
            {
                InputValue[4] = "1900-01-01";
            }
            InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");


            DataSet dt = null;


            dt = SQLProcedures.SelectProcedureArrDS("[SP_INSUP_BSE_TradeAuctionSell]", InputName, "LockMsg", InputType, "V", InputValue, out OutPut);
            if (OutPut != "")
            {
                importstatus.Text = OutPut.ToString();
                return;
            }
            else
            {
                importstatus.Text = "File " + HttpUtility.HtmlEncode(fileName) + "Successfully Uploaded" + "<br>";
                Session["ImportDetails"] = null; Session["ImportDetails"] = dt;
                ShowSummary(dt);
            }
           

        }
        else
        {
            importstatus.Text = "Only BSE Members Trade Files Allowed!";
        }
    }



    /// <summary>
    /// Sets the parameter slots back to null before each new procedure call. Array.Clear takes a
    /// start index and a count, so Length - 1 clears indexes 0 through 18 of the 20 slots; every
    /// call on this page fills at most seven.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    /// <summary>
    /// Reads five result tables by position: 0 for missing product IDs and the trade date, 1 for
    /// unidentified client codes, 2 for the per-settlement summary, 3 for unknown terminal IDs, and
    /// 4 for the trade date. The DataSet must hold all five, because tables 2 and 4 are read
    /// without any row check.
    /// </summary>
    private void ShowSummary(DataSet ds)
    {
        if (ds.Tables[0].Rows.Count > 0)
        {
            // The first cell of the first row becomes the tradedate that ImportBSEScrip sends when
            // Yes is pressed; table 4 further down can overwrite it.
            hdnDate.Value = ds.Tables[0].Rows[0][0].ToString();

            trYesNo.Style["display"] = "Yes";
            importstatus.Text += "Some ProductIds Are Missing." + "<br>";
            importstatus.Text += "You Have to Copy Latest Scrip.txt File to get those Ids" + "<br>";
            importstatus.Text += "Files Avialable At:www.bseindia.com/help" + "<br>";
            importstatus.Text += "Press Yes To Continue";

            lblYesNo.Text = "";
            // An empty value clears the inline display setting, so the confirmation row is no
            // longer hidden; it replaces the value assigned to the same key just above.
            trYesNo.Style["display"] = "";

        }

        if (ds.Tables[1].Rows.Count > 0)
        {
            string strTable = string.Empty;
            int rowCnt = ds.Tables[1].Rows.Count;

            // Convert.ToChar(34) is a double quote, so this yields border="1" cellpadding=0
            // cellspacing=0 class="gridcellleft".
            strTable = "<table width=\"100%\" border=" + Convert.ToChar(34) + 1 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
            strTable += "<tr style=\"background-color: #DBEEF3;\">";
            // colspan is set to the number of client codes, not to the ten cells a row can hold.
            strTable += "<td align=\"center\" colspan='" + rowCnt + "' style=\"width:400px; \"style=\"Color:blue;\">Following Clients were not Identified.</td>";
            strTable += "</tr>";
            strTable += "<tr style=\"background-color: lavender ;text-align:left\">";

            int rcnt = 0;
            // Cells wrap at ten per row: when ten have been written, the row is closed and a new
            // one opened before the next cell. With 23 codes the rows hold 10, 10 and 3 cells;
            // with exactly 10 there is one row.
            for (int a = 0; a < ds.Tables[1].Rows.Count; a++)
            {
                rcnt = rcnt + 1 - 1;
                if (rcnt >= 10)
                {
                    strTable += "</tr>";
                    strTable += "<tr style=\"background-color: lavender ;text-align:left\">";
                    rcnt = 0;
                }

                // Column EXCHANGETRADES_CUSTOMERUCC must exist in table 1; each value is
                // HTML-encoded before it goes into the cell.
                strTable += "<td>" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[1].Rows[a]["EXCHANGETRADES_CUSTOMERUCC"])) + "</td>";


                rcnt++;
            }
            strTable += "</tr>";

            strTable += "<tr style=\"background-color: white;\">";
            strTable += "<td align=\"center\" colspan=" + rowCnt + " style=\"Color:blue;\">Please open these clients and re-import the trade file again..</td>";
            strTable += "</tr>";
            strTable += "</table>";
            divCust.InnerHtml = strTable;

            // showtr_Cust is a client function of the page, queued to run after load so the client
            // panel is displayed.
            this.Page.ClientScript.RegisterStartupScript(GetType(), "showTr_Cust", "<script>showtr_Cust();</script>");
        }


        // Unlike the other panels, this table is built even when table 2 has no rows, leaving only
        // the two header rows.
        string statusSummaryTable = string.Empty;
        int statusRowCount = ds.Tables[2].Rows.Count;

        statusSummaryTable = "<table width=\"100%\" border=" + Convert.ToChar(34) + 1 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
        statusSummaryTable += "<tr style=\"background-color: white;\">";
        statusSummaryTable += "<td align=\"right\" colspan='" + statusRowCount + "' style=\"width:400px; \"style=\"Color:blue;\">Import Summary:.</td>";
        // The link only runs the client function OnLinkButtonClick; it causes no postback of its
        // own.
        statusSummaryTable += "<td colspan=4><a href=javascript:void(0); style=\"Color:red;\" onClick=javascript:OnLinkButtonClick()>Click Here To Go To Import Details</a></td>";
        statusSummaryTable += "</tr>";
        statusSummaryTable += "<tr style=\"background-color: #DBEEF3;\">";
        statusSummaryTable += "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Sett.No.</td>";
        statusSummaryTable += "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Sett.Type</td>";
        statusSummaryTable += "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Records</td>";
        statusSummaryTable += "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Buy Obligation</td>";
        statusSummaryTable += "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Sell Obligation</td>";
        statusSummaryTable += "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Net Obligation</td>";

        statusSummaryTable += "</tr>";

        for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
        {
            statusSummaryTable += "<tr style=\"background-color: lavender ;text-align:left\">";

            statusSummaryTable += "<td align=\"left\">" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[2].Rows[i]["Sett.No"])) + "</td>";
            statusSummaryTable += "<td align=\"left\">" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[2].Rows[i]["Sett.Type"])) + "</td>";
            statusSummaryTable += "<td align=\"right\">" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[2].Rows[i]["Records"])) + "</td>";
            // Each obligation column must convert with Convert.ToDecimal; a DBNull there throws
            // InvalidCastException and stops the whole summary.
            statusSummaryTable += "<td align=\"right\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[2].Rows[i]["Buy Obligation"])) + "</td>";
            statusSummaryTable += "<td align=\"right\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[2].Rows[i]["Sell Obligation"])) + "</td>";
            statusSummaryTable += "<td align=\"right\" nowrap>" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[2].Rows[i]["Net Obligation"])) + "</td>";
            statusSummaryTable += "</tr>";
        }
        statusSummaryTable += "</table>";
        divStatus.InnerHtml = statusSummaryTable;

        if (ds.Tables[3].Rows.Count > 0)
        {
            string strTableTerminalID = string.Empty;
            string strChk = string.Empty;
            foreach (DataRow dr in ds.Tables[3].Rows)
            {
                // Builds a quoted, comma-separated list, e.g. terminals T1 and T2 give 'T1','T2',
                // once the trailing comma is cut; btnTerminalYes_Click splits this value back
                // apart.
                strChk = strChk + "'" + dr["TerminalID"].ToString() + "',";
            }
            // Table 3 has at least one row inside this block, so strChk ends with a comma and the
            // substring length cannot go negative.
            strChk = strChk.Substring(0, strChk.Length - 1);
            hdnTerminalID.Value = strChk;

            int terminalRowCnt = ds.Tables[3].Rows.Count;

            strTableTerminalID = "<table width=\"100%\" border=" + Convert.ToChar(34) + 1 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
            strTableTerminalID += "<tr style=\"background-color: #DBEEF3;\">";
            strTableTerminalID += "<td align=\"center\" colspan='" + terminalRowCnt + "' style=\"width:400px; \"style=\"Color:blue;\">Following Terminal IDs Are Not Present In Table.</td>";
            strTableTerminalID += "</tr>";
            strTableTerminalID += "<tr style=\"background-color: lavender ;text-align:left\">";

            int icnt = 0;
            for (int j = 0; j < ds.Tables[3].Rows.Count; j++)
            {
                icnt = icnt + 1 - 1;
                // Same ten-per-row wrapping as the client table; 12 terminal IDs give one row of
                // 10 and one of 2.
                if (icnt >= 10)
                {
                    strTableTerminalID += "</tr>";
                    strTableTerminalID += "<tr style=\"background-color: lavender ;text-align:left\">";

                    icnt = 0;
                }

                strTableTerminalID += "<td>" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[3].Rows[j]["TERMINALID"])) + "</td>";

                icnt++;
            }
            strTableTerminalID += "</tr>";

            strTableTerminalID += "<tr style=\"background-color: white;\">";
            strTableTerminalID += "<td align=\"center\" colspan=" + terminalRowCnt + " style=\"Color:blue;\">Want To Remove Above Terminal IDs AND Re-import the The File ?</td>";
            strTableTerminalID += "</tr>";
            strTableTerminalID += "</table>";
            divterminalID.InnerHtml = strTableTerminalID;
            // show() is a client function queued to run after load so the terminal panel and its
            // Yes/No buttons appear.
            this.Page.ClientScript.RegisterStartupScript(GetType(), "heightO", "<script>show();</script>");
        }

        if (ds.Tables[4].Rows.Count > 0)
        {
            // The TradeDate from table 4 replaces any date taken from table 0, formatted
            // year-month-day so the button handlers can read it back with Convert.ToDateTime.
            hdnDate.Value = Convert.ToDateTime(ds.Tables[4].Rows[0]["TradeDate"]).ToString("yyyy-MM-dd");
        }
    }

    /// <summary>
    /// Checks only that the saved file's full path has characters; the file is not opened or
    /// inspected. A false result sets the same message as a missing upload.
    /// </summary>
    private bool IsValidFile(System.IO.FileInfo FICSV)
    {
        if (FICSV.FullName.Length <= 0)
        {
            importstatus.Text = "No File Selected!";
            return false;
        }
        return true;
    }
    /// <summary>
    /// Handles Yes on the missing-products prompt. The status label is emptied first so anything
    /// BulkImportPID appends can be detected: text still empty after the run means no call reported
    /// an error, and the success message is shown. The prompt row is hidden in both cases.
    /// </summary>
    protected void btnYes_Click(object sender, EventArgs e)
    {
        importstatus.Text = "";
        ImportBSEScrip();
        if (importstatus.Text == "")
        {
            importstatus.Text = "Data Updated Successfully";
        }

        lblYesNo.Text = "";
        trYesNo.Style["display"] = "none";
    }
    /// <summary>
    /// Dismisses the prompt without importing; the status text and the prompt row are both cleared.
    /// </summary>
    protected void btnNo_Click(object sender, EventArgs e)
    {
        importstatus.Text = "";

        lblYesNo.Text = "";
        trYesNo.Style["display"] = "none";
    }
    /// <summary>
    /// Asks SP_SelectTradeProductBSE, with module SelectNullPId, for the security codes of the
    /// session segment on the date in hdnDate, then calls BulkImportPID once for each row whose
    /// code is not DBNull. An empty hdnDate is sent as an empty tradedate string.
    /// </summary>
    public void ImportBSEScrip()
    {
        string fileNameandpath = System.IO.Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"].ToString() + "scrip.txt");


        ClearArray();
        InputName[0] = "Module";
        InputName[1] = "Segment";
        InputName[2] = "tradedate";
        InputType[0] = "V";
        InputType[1] = "V";
        InputType[2] = "V";
        InputValue[0] = "SelectNullPId";
        InputValue[1] = HttpContext.Current.Session["usersegid"].ToString().Trim();
        InputValue[2] = hdnDate.Value;



        // This lookup is outside any try block here, so an exception from it propagates out of
        // btnYes_Click.
        dt1 = SQLProcedures.SelectProcedureArr("SP_SelectTradeProductBSE", InputName, InputType, InputValue);

        foreach (DataRow dr in dt1.Rows)
        {
            if (dr["exchangetrades_securityCode"] != DBNull.Value)
            {
                BulkImportPID(dr["exchangetrades_securityCode"].ToString());
            }
        }

    }
    /// <summary>
    /// Makes one SP_INSUP_BSESCRIPT call per security code, sending the scrip file path, user,
    /// segment, company and hdnDate. Exceptions, including a missing session value, are caught for
    /// each code and appended to the status label, so one failing code does not stop the loop in
    /// ImportBSEScrip.
    /// </summary>
    public void BulkImportPID(string strtickercode)
    {
        ClearArray();

        // The setting and file name are concatenated rather than combined, so SaveCSVsql must end
        // with a separator for this path to point inside that folder; GetFullPath resolves a
        // relative value against the process's current directory.
        path = System.IO.Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"].ToString() + "scrip.txt");


        try
        {
            InputName[0] = "Module";
            InputName[1] = "ModifyUser";
            InputName[2] = "ExcSegmt";
            InputName[3] = "FilePath";
            InputName[4] = "TickerCode";
            InputName[5] = "CompanyID";
            InputName[6] = "TradeDate";

            InputType[0] = "V";
            InputType[1] = "V";
            InputType[2] = "V";
            InputType[3] = "V";
            InputType[4] = "V";
            InputType[5] = "V";
            InputType[6] = "V";

            InputValue[0] = "InsertTradeDataBSE";
            InputValue[1] = Session["userid"].ToString();
            InputValue[2] = HttpContext.Current.Session["usersegid"].ToString();
            InputValue[3] = path.ToString().Trim();
            InputValue[4] = strtickercode.ToString().Trim();
            InputValue[5] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            InputValue[6] = hdnDate.Value;
            DataTable dtInsert = SQLProcedures.SelectProcedureArr("SP_INSUP_BSESCRIPT", InputName, InputType, InputValue);
        }

        catch (Exception ex)
        {
            importstatus.Text += HttpUtility.HtmlEncode(ex.Message) + "<br>";
        }
    }
    /// <summary>
    /// Deletes the trades for hdnDate's date and the session's company and segment that still have
    /// no customer ID. An empty or unparsable hdnDate makes Convert.ToDateTime throw, and nothing
    /// in this handler catches it.
    /// </summary>
    protected void btnRemove_Click(object sender, EventArgs e)
    {
        string tradeDate = Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd");
        // Each single quote is doubled, as SQL string literals require, because these values are
        // concatenated into the condition text passed to DeleteValue.
        string companyId = HttpContext.Current.Session["LastCompany"].ToString().Trim().Replace("'", "''");
        string segmentId = HttpContext.Current.Session["usersegid"].ToString().Trim().Replace("'", "''");

        oDBEngine.DeleteValue("trans_ExchangeTrades", "ExchangeTrades_Tradedate='" + tradeDate + "' AND ExchangeTrades_CompanyID='" + companyId + "' AND ExchangeTrades_Segment='" + segmentId + "'AND ExchangeTrades_CustomerID is null");
        this.Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Removed Successfully!');</script>");
    }
    /// <summary>
    /// Deletes the trades for the stored date, company and segment whose terminal ID is in the list
    /// ShowSummary put into hdnTerminalID.
    /// </summary>
    protected void btnTerminalYes_Click(object sender, EventArgs e)
    {
        string tradeDate = Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd");
        string companyId = HttpContext.Current.Session["LastCompany"].ToString().Trim().Replace("'", "''");
        string segmentId = HttpContext.Current.Session["usersegid"].ToString().Trim().Replace("'", "''");

        // For 'T1','T2' the split gives 'T1' and 'T2'; each is trimmed of spaces and outer quotes,
        // has inner quotes doubled and is re-quoted, so the rejoined IN list reads 'T1','T2'
        // again. An empty hidden field yields a single '' entry.
        string[] terminalIds = hdnTerminalID.Value.Split(',');
        for (int t = 0; t < terminalIds.Length; t++)
        {
            terminalIds[t] = "'" + terminalIds[t].Trim().Trim('\'').Replace("'", "''") + "'";
        }
        string terminalList = string.Join(",", terminalIds);

        oDBEngine.DeleteValue("trans_ExchangeTrades", "ExchangeTrades_Tradedate='" + tradeDate + "' AND ExchangeTrades_CompanyID='" + companyId + "' AND ExchangeTrades_Segment='" + segmentId + "'AND ExchangeTrades_TerminalID IN(" + terminalList + ")");
    }
    protected void btnTerminalNo_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Assigns the chosen client to that date's trades that have no customer, then fills in the
    /// branch for those trades from the client's contact record; nothing happens when the client
    /// text box is empty.
    /// </summary>
    protected void btnCust_Click(object sender, EventArgs e)
    {
        // The visible text box only gates the update; the ID that gets written comes from
        // txtClient_hidden.
        if (txtClient.Text != "")
        {
            string clientId = txtClient_hidden.Text.Replace("'", "''");
            string tradeDate = Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd");
            string companyId = HttpContext.Current.Session["LastCompany"].ToString().Trim().Replace("'", "''");
            string segmentId = HttpContext.Current.Session["usersegid"].ToString().Trim().Replace("'", "''");

            // Must run before the branch update, because that statement only matches rows whose
            // CustomerID already equals clientId.
            oDBEngine.SetFieldValue("trans_ExchangeTrades", "ExchangeTrades_CustomerID='" + clientId + "'", "ExchangeTrades_Tradedate='" + tradeDate + "' AND ExchangeTrades_CompanyID='" + companyId + "' AND ExchangeTrades_Segment='" + segmentId + "' and ExchangeTrades_CustomerID is null");

            // The SET text carries a FROM Tbl_master_Contact clause, and the condition joins on
            // ExchangeTrades_CustomerID=cnt_InternalID, so each matched trade takes Cnt_BranchID
            // from that contact; trades that already have a branch are left unchanged.
            oDBEngine.SetFieldValue("trans_ExchangeTrades", "ExchangeTrades_BranchID=Cnt_BranchID from Tbl_master_Contact", "ExchangeTrades_Tradedate='" + tradeDate + "' AND ExchangeTrades_CompanyID='" + companyId + "' AND ExchangeTrades_Segment='" + segmentId + "' and ExchangeTrades_BranchID is null and ExchangeTrades_CustomerID=cnt_InternalID and ExchangeTrades_CustomerID='" + clientId + "'");
            this.Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Updated Successfully!');</script>");
        }
    }

}
