/*
 * Lists shortage reporting export batches for the picked pay-out date in a DevExpress grid and
 * builds new export files. A grid callback runs Export_ShortageReportingToNSE and parks its
 * DataSet in session. Success is signalled to the client through cpBatchData, and a later
 * hidden-button postback writes that DataSet out as a CSV download. Deleting a row only marks the
 * batch canceled and removes its file.
 */
using System;
using System.Data;
using System.Transactions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using System.Web.Services;
using DevExpress.Web.Data;

public partial class Management_ShortageReportingToNSE : System.Web.UI.Page
{
    #region Initialize Variables
    DBEngine oDBEngine;
    GenericMethod oGenericMethod;
    DataSet dsFetch;
    DataTable dtFetch;
    GenericStoreProcedure oGenericStoreProcedure;
    #endregion

    #region Export
    /// <summary>
    /// Creates the folder if it is missing and deletes any file with the same name before writing
    /// dt as comma-delimited text. The download is sent only when WriteFile returns true.
    /// </summary>
    void Export_Execution(DataTable dt, String FileName)
    {
        String FilePath = "../ExportFiles/ShortageReporting/";
        oGenericMethod = new GenericMethod();
        oGenericMethod.IsDirectoryExist(FilePath, true);
        GenericCsvExport oGenericCsvExport = new GenericCsvExport();
        oGenericMethod.DeleteExistingFile(FilePath + FileName);
        Boolean flg = oGenericMethod.WriteFile(dt, Server.MapPath(FilePath + FileName), ",", true);
        if (flg == true)
        {
            oGenericCsvExport.DownloadFile(Server.MapPath(FilePath + FileName), FileName);
        }
    }
    /// <summary>
    /// Runs on every page load and after a cancel, and relies on the oGenericMethod created in
    /// Page_Load.
    /// </summary>
    protected void BindGrid()
    {
        // Batches are matched by name: characters 20 to 27 of ExportFiles_Name must equal the
        // pay-out date in style 103 (dd/mm/yyyy) with the slashes removed, which gives eight
        // ddmmyyyy digits. A null status reads as Exported and 'C' reads as Canceled.
        dtFetch = oGenericMethod.GetDataTable("Select ExportFiles_ID,Exportfiles_Segment,ExportFiles_Type,ExportFiles_Name,"
                                     + "ExportFiles_BatchNumber,ExportFiles_Path,"
                                     + "(Select Ltrim(Rtrim(User_Name))+'[ '+Ltrim(Rtrim(User_LoginId))+' ]' from tbl_master_user "
                                     +"Where User_Id=Exportfiles_CreateUser) ExportFiles_CreateUser,"
                                     + "(convert(varchar(10),ExportFiles_CreateDateTime, 103) + ' '+right(convert(varchar(32),ExportFiles_CreateDateTime,108),8)) ExportFiles_CreateDateTime,"
                                     + "Case "
                                     + "When isnull(ExportFiles_BatchStatus,'E')='E' Then 'Exported'  "
                                     + "When isnull(ExportFiles_BatchStatus,'E')='C' Then 'Canceled'"
                                     + "End ExportFiles_BatchStatus,"
                                     + "(Select Ltrim(Rtrim(User_Name))+'[ '+Ltrim(Rtrim(User_LoginId))+' ]' from tbl_master_user "
                                     +" Where User_Id=ExportFiles_ModifyUser) ExportFiles_ModifyUser,"
                                     + "(convert(varchar(10),ExportFiles_ModifyDateTime, 103) + ' '+right(convert(varchar(32),ExportFiles_ModifyDateTime,108),8)) ExportFiles_ModifyDateTime"
                                     + " from Trans_Exportfiles Where ExportFiles_Type='ShortageReporting' and "
                                     + "SubString(ExportFiles_Name,20,8)=REPLACE(CONVERT(CHAR(10), Cast('" + DtPayOut.Date.ToString("yyyy-MM-dd") + "' as DateTime), 103), '/', '')"
                                     +"");
        if (!oGenericMethod.isObjNull("DT", dtFetch, 1))
        {
            gridBatch.DataSource = dtFetch;
            gridBatch.DataBind();
        }
        else
        {
            // Rebinding with a null source clears rows left over from an earlier date.
            gridBatch.DataSource = null;
            gridBatch.DataBind();
        }
    }
    /// <summary>
    /// Runs the export procedure with the session's financial year, company, segment and user plus
    /// the picked date. The result goes to session for the button postback rather than back to the
    /// caller.
    /// </summary>
    protected void FetchExportData()
    {
        try
        {
            DataSet dsFetch = new DataSet();
            oGenericStoreProcedure = new GenericStoreProcedure();
            String ProcDName = "Export_ShortageReportingToNSE";
            // Each entry has the form Name|DbType|Size|Value|ParamType, and the int and date
            // parameters use None as their size.
            String[] Data ={
                                 "FinYear|"+GenericStoreProcedure.ParamDBType.NVarchar + "|" + "10" + "|" + Session["LastFinYear"] + "|" + GenericStoreProcedure.ParamType.Normal,
                                 "Companyid|"+GenericStoreProcedure.ParamDBType.NVarchar + "|" + "10" + "|" + Session["LastCompany"] + "|" + GenericStoreProcedure.ParamType.Normal,
                                  "Segment|"+GenericStoreProcedure.ParamDBType.Int + "|" + "None" + "|" + Convert.ToInt32(Session["UserSegID"]) + "|" + GenericStoreProcedure.ParamType.Normal,
                                   "sDate|"+GenericStoreProcedure.ParamDBType.Date + "|" + "None" + "|" + DtPayOut.Date + "|" + GenericStoreProcedure.ParamType.Normal,
                                   "UserID|"+GenericStoreProcedure.ParamDBType.Int + "|" + "None" + "|" + Convert.ToInt32(Session["UserID"]) + "|" + GenericStoreProcedure.ParamType.Normal

                             };

            dsFetch = oGenericStoreProcedure.Procedure_DataSet(Data, ProcDName);
            // Cleared first so that an empty or failed fetch leaves no older DataSet for
            // btnHideExport_Click to export. ClickBtn tells the client to press that button.
            Session["dsFetch"] = null;
            if (!oGenericMethod.isObjNull("DS", dsFetch, 1))
            {
                Session["dsFetch"] = dsFetch;
                gridBatch.JSProperties["cpBatchData"] = "ClickBtn";
            }
        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode with true quotes the message, so it fits straight into the
            // alert call.
            this.Page.ClientScript.RegisterStartupScript(GetType(), "ExportFetchError", "<script language='javascript'>alert(" + HttpUtility.JavaScriptStringEncode(ex.Message, true) + ");</script>");
        }
    }
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {

        oDBEngine = new DBEngine(string.Empty);
        oGenericMethod = new GenericMethod();

        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");

        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>Page_Load();</script>");
        if (!IsPostBack)
        {
            // The date starts at the financial year start on the first request only, and postbacks
            // keep the user's pick.
            DtPayOut.Date = Convert.ToDateTime(Session["FinYearStart"]);
        }
        BindGrid();
    }
    protected void gridBatch_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        // The row is canceled rather than deleted: its status becomes 'C' and the modify user and
        // time are set. The third entry of e.Values is then removed as a file path, but only if
        // the update touched a row.
        String whereCondition = "Exportfiles_Id=" + e.Keys["ExportFiles_ID"].ToString();

        String SetCondition = "ExportFiles_BatchStatus='C'"
                                          + ",ExportFiles_ModifyUser=" + Session["UserID"]
                                          + ",ExportFiles_ModifyDateTime='" + DateTime.Now + "'";

        if (oDBEngine.SetFieldValue("Trans_Exportfiles", SetCondition, whereCondition) > 0)
        {
            oGenericMethod.DeleteExistingFile(e.Values[2].ToString());
        }
        // Cancel stops the grid's own delete, after which the grid leaves edit mode and reloads to
        // show the Canceled status.
        e.Cancel = true;
        gridBatch.CancelEdit();
        BindGrid();
    }
    protected void gridBatch_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Reset on each callback, so only a successful ExportFetch sends ClickBtn.
        gridBatch.JSProperties["cpBatchData"] = null;
        // Only the first '~'-separated token picks the action, and any other call type does
        // nothing.
        string[] spParam = e.Parameters.Split('~');
        string strCallType = spParam[0];
        if (strCallType == "ExportFetch")
        {
            FetchExportData();
        }
        else if (strCallType == "BindGrid")
        {
            BindGrid();
        }
    }
    protected void gridBatch_CommandButtonInitialize(object sender, ASPxGridViewCommandButtonEventArgs e)
    {
        // Canceled rows get no command buttons, so a batch cannot be canceled twice.
        String strExpType = gridBatch.GetRowValues(e.VisibleIndex, "ExportFiles_BatchStatus").ToString();
        if (strExpType == "Canceled")
        {
            e.Visible = false;
        }
        else
        {
            e.Visible = true;
        }
    }
    protected void btnHideExport_Click(object sender, EventArgs e)
    {
        dsFetch = (DataSet)Session["dsFetch"];
        // Exactly two tables are expected: table 0 is written out, and row 0, column 0 of table 1
        // is the file name.
        if (!oGenericMethod.isObjNull("DS", dsFetch, 1) && dsFetch.Tables.Count == 2)
        {
            string filename = string.Empty;
            filename = dsFetch.Tables[1].Rows[0][0].ToString();
            Export_Execution(dsFetch.Tables[0], filename);
        }
    }
}
