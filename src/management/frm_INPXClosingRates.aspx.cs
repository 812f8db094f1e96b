/*
 * Uploads a closing-rates CSV and hands it to the Import_INPXClosingRates stored procedure, then
 * reports what the procedure returns. Page access is checked on every request, before
 * Page_Load queues the client scripts. On the button click the upload is written under a fresh
 * name, copied to a second folder whose path goes to the procedure, and both copies are deleted in
 * the finally block. The first result table supplies an alert message, and rows in the second
 * table fill the missing-products grid.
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
using BusinessLogicLayer;
using DevExpress.Web.ASPxGridView;
using CrystalDecisions.Shared;
using EntityLayer.CommonELS;
public partial class management_frm_INPXClosingRates : System.Web.UI.Page
{
    private GenericStoreProcedure oGenericStoreProcedure;
    private GenericMethod oGenericMethod;
    protected void Page_PreInit(object sender, EventArgs e)
    {
        string PageURL = System.Web.HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(PageURL);
    }
    private string FilePath = "";
    /// <summary>
    /// Built by the field initializer, so it already exists when Page_PreInit runs; the click
    /// handler replaces it with one built from the DBConnectionDefault setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty);
    protected void Page_Load(object sender, EventArgs e)
    {        
        // Without a userid in session the page still renders, but the browser is told to run
        // SignOff.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>PageLoad();</script>");
      
    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string path = string.Empty;
        string destinationFilePath = string.Empty;
        oGenericMethod = new GenericMethod();
        oGenericStoreProcedure = new GenericStoreProcedure();
        try
        {
            string extension = Path.GetExtension(OFDSelectFile.FileName);
            string Fullpath = Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            // GUID format "N" gives 32 hex digits with no hyphens, so each upload gets its own
            // name and parallel uploads cannot overwrite each other.
            string fileName = Guid.NewGuid().ToString("N") + ".csv";
            path = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + fileName);
            OFDSelectFile.PostedFile.SaveAs(path);

            // The second copy keeps the same file name, and this path, not the web folder path, is
            // the one the procedure receives.
            destinationFilePath = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], fileName);

            string[] ProcParams = new string[3];
            File.Copy(path, destinationFilePath, true);
            if (OFDSelectFile.HasFile)
            {
                oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
                oGenericStoreProcedure = new GenericStoreProcedure();
                oGenericMethod = new GenericMethod();
                if (Session["userid"] != null)
                {
                    // Each parameter is one pipe-separated string: name, database type code, size,
                    // value and parameter type code; the sizes used here are 100, 250 and 50.
                    ProcParams[0] = "Module|"
                        + (int)GenericStoreProcedure.ParamDBType.VARCHAR + "|100|INPXClosingRates|"
                        + (int)GenericStoreProcedure.ParamType.String;

                    ProcParams[1] = "FilePath|"
                        + (int)GenericStoreProcedure.ParamDBType.VARCHAR + "|250|" + destinationFilePath.ToString().Trim() + "|"
                        + (int)GenericStoreProcedure.ParamType.String;

                    ProcParams[2] = "ModifyUser|"
                        + (int)GenericStoreProcedure.ParamDBType.VARCHAR + "|50|" + Session["userid"].ToString() + "|"
                        + (int)GenericStoreProcedure.ParamType.String;


                    DataSet dsSucount = oGenericStoreProcedure.Procedure_DataSet(ProcParams, "Import_INPXClosingRates");


                    // Keeps the result in view state so it travels with the page on later
                    // postbacks.
                    ViewState["dataset"] = dsSucount;

                    // When GS_DEBUGSTATE for the user's segment equals 1, the text of the
                    // procedure call is written to a file whose name ends in a yyyyMMddHHmmss
                    // server timestamp.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                    {
                        string strDate = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string FilePath = @"../ExportFiles/ServerDebugging/Import_INPXClosingRates" + strDate + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(ProcParams, "Import_INPXClosingRates"), FilePath, false);
                    }

                    if (dsSucount.Tables.Count > 0)
                    {// for count


                        // Only the first column of the first row is shown, as a browser alert.
                        if (dsSucount.Tables[0].Rows.Count > 0)
                        {
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(dsSucount.Tables[0].Rows[0][0].ToString()) + "');</script>");
                        }
                        // Rows here are products the import could not match, and HideShowGrid('1')
                        // makes the grid visible.
                        if (dsSucount.Tables[1].Rows.Count > 0)
                        {
                            GvMissingProducts.DataSource = dsSucount.Tables[1];
                            GvMissingProducts.DataBind();
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript17", "<script language='javascript'>HideShowGrid('1');</script>");
                        }

                    }
                }
            }
        }

        catch (Exception ex)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript20", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }
        finally
        {
            // Runs whether the import succeeds or throws, so neither saved copy stays on disk
            // after the request.
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            if (System.IO.File.Exists(destinationFilePath))
            {
                System.IO.File.Delete(destinationFilePath);
            }
        }

    }
}
