/*
 * Takes an uploaded closing-rates CSV and runs the Import_INKXClosingRates stored procedure on it,
 * passing the module name INKXClosingRates. Page_PreInit checks access on every request, and
 * Page_Load always queues PageLoad, adding SignOff when the session has no user. The click handler
 * stores the upload, copies it to the folder named by SaveCSVsql, and removes both files in the
 * finally block. The procedure's first table gives the alert text, and its second table fills the
 * missing-products grid when it has rows.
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


public partial class management_frm_KGIClosingRates : System.Web.UI.Page
{
    private GenericStoreProcedure oGenericStoreProcedure;
    private GenericMethod oGenericMethod;


    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Runs on every request, postbacks such as the upload click included.
        string PageURL = System.Web.HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(PageURL);
    }
    protected void Page_Load(object sender, EventArgs e)
    {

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
            // A new GUID in "N" format, 32 hex digits without hyphens, names the file, so
            // concurrent uploads never share a path.
            string fileName = Guid.NewGuid().ToString("N") + ".csv";

            path = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + fileName);
            OFDSelectFile.PostedFile.SaveAs(path);
            destinationFilePath = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], fileName);

            string[] ProcParams = new string[3];

            // The third argument lets the copy replace a file of the same name in the destination
            // folder.
            File.Copy(path, destinationFilePath, true);


            if (OFDSelectFile.HasFile)
            {
                oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
                oGenericStoreProcedure = new GenericStoreProcedure();
                oGenericMethod = new GenericMethod();
                // Without a signed-in user no parameters are built and the procedure is not
                // called, though the finally block still deletes both copies.
                if (Session["userid"] != null)
                {
                    // Parameters are encoded as name|type code|size|value|parameter type code; the
                    // value here is INKXClosingRates with size 100.
                    ProcParams[0] = "Module|"
                        + (int)GenericStoreProcedure.ParamDBType.VARCHAR + "|100|INKXClosingRates|"
                        + (int)GenericStoreProcedure.ParamType.String;

                    // The procedure reads the file from the SaveCSVsql copy, not from the web
                    // folder path.
                    ProcParams[1] = "FilePath|"
                        + (int)GenericStoreProcedure.ParamDBType.VARCHAR + "|250|" + destinationFilePath.ToString().Trim() + "|"
                        + (int)GenericStoreProcedure.ParamType.String;

                    ProcParams[2] = "ModifyUser|"
                        + (int)GenericStoreProcedure.ParamDBType.VARCHAR + "|50|" + Session["userid"].ToString() + "|"
                        + (int)GenericStoreProcedure.ParamType.String;


                    DataSet dsSucount = oGenericStoreProcedure.Procedure_DataSet(ProcParams, "Import_INKXClosingRates");


                    ViewState["dataset"] = dsSucount;

                    // The global setting is read per user segment, and the value 1 turns on
                    // writing the procedure call text to a timestamped debug file.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                    {
                        string strDate = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string FilePath = @"../ExportFiles/ServerDebugging/Import_INKXClosingRates" + strDate + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(ProcParams, "Import_INKXClosingRates"), FilePath, false);
                    }

                    if (dsSucount.Tables.Count > 0)
                    {// for count


                        if (dsSucount.Tables[0].Rows.Count > 0)
                        {
                            // The message is the first column of the first row of the first table.
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(dsSucount.Tables[0].Rows[0][0].ToString()) + "');</script>");
                        }
                        // A second table with rows lists unmatched products; HideShowGrid('1')
                        // shows the grid.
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
            // Executes after success or failure so neither uploaded copy is left on disk.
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
    private string FilePath = "";

    /// <summary>
    /// Constructed with the object, so Page_PreInit can use it before the click handler swaps in a
    /// connection from DBConnectionDefault.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty);
}
