/*
 * Imports an uploaded CSV of margin data through a stored procedure. On save, the posted file is
 * stored under a random name in one configured folder and copied to a second configured folder.
 * The copy's path goes to Import_NMass_Margin along with the company, segment and user taken from
 * session. The first result cell is shown as an alert, and a second result table with rows fills
 * the grid. Page_PreInit runs the access check before Page_Load registers the client startup
 * scripts, and the finally block removes both file copies if they exist.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using BusinessLogicLayer;
using System.IO;
using System.Web.Script.Serialization;
public partial class management_frm_ImportNMassMargin : System.Web.UI.Page, IRequiresSessionState
{
    GenericStoreProcedure oGenericStoreProcedure;
    GenericMethod oGenericMethod;
    string FilePath = "";
    /// <summary>
    /// Built with an empty connection string for the page-access check; BtnSave_Click replaces it
    /// with one on the DBConnectionDefault setting before any data calls.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty);
    protected void Page_PreInit(object sender, EventArgs e)
    {
        string qs1 = HttpContext.Current.Request.Url.ToString();
        // The full request URL, query string included, is what the access check receives.
        oDBEngine.Call_CheckPageaccessebility(qs1);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // With no user id in session the client SignOff script is registered; PageLoad is
        // registered in either case.
        if (HttpContext.Current.Session["userid"] == null)
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");        
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>PageLoad();</script>");        
    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string fullFileName = string.Empty;
        string sqlFileName = string.Empty;
        oGenericMethod = new GenericMethod();
        oGenericStoreProcedure = new GenericStoreProcedure();
        try
        {
            string fileExtension = Path.GetExtension(OFDSelectFile.FileName);
            string FileLocation = Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            // The stored name is a new GUID in "N" form (32 hex digits, no hyphens) plus ".csv",
            // whatever the uploaded name was, so uploads at the same time do not overwrite each
            // other.
            string FileName = Guid.NewGuid().ToString("N") + ".csv";
            fullFileName = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            OFDSelectFile.PostedFile.SaveAs(fullFileName);
            // The procedure receives this second path, the one under SaveCSVsql, not the
            // web-folder path.
            sqlFileName = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            String[] strData = new String[4];
            File.Copy(fullFileName, sqlFileName, true);
            if (OFDSelectFile.HasFile)
            {
                oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
                oGenericStoreProcedure = new GenericStoreProcedure();
                oGenericMethod = new GenericMethod();
                if (Session["userid"] != null)
                {

                    // Each parameter is a pipe-joined string: name, database type, size, value and
                    // parameter type, for example COMPANY_ID|NVarChar|15|<company>|Varchar.
                    strData[0] = "COMPANY_ID|" + GenericStoreProcedure.ParamDBType.NVarChar + "|15|" + HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|"
                        + GenericStoreProcedure.ParamType.Varchar;
                    strData[1] = "SegmentID|" + GenericStoreProcedure.ParamDBType.Int + "|250|" + HttpContext.Current.Session["usersegid"].ToString() + "|"
                        + GenericStoreProcedure.ParamType.Varchar;
                    strData[2] = "ModifyUser|" + GenericStoreProcedure.ParamDBType.NVarChar + "|50|" + Session["userid"].ToString() + "|"
                        + GenericStoreProcedure.ParamType.Varchar;
                    strData[3] = "FilePath|" + GenericStoreProcedure.ParamDBType.NVarChar + "|250|" + sqlFileName.ToString().Trim() + "|"
                        + GenericStoreProcedure.ParamType.Varchar;

                    DataSet dsimport = new DataSet();
                    dsimport = oGenericStoreProcedure.Procedure_DataSet(strData, "Import_NMass_Margin");
                    // The result set is kept in ViewState so it survives later postbacks of the
                    // page.
                    this.ViewState["dataset"] = dsimport;
                    // The setting key is the segment id joined to "~GS_DEBUGSTATE"; when it
                    // returns 1, the text of the procedure call is written to a file stamped
                    // yyyyMMddHHmmss.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", (Session["UserSegID"].ToString() + "~GS_DEBUGSTATE")) == 1)
                    {
                        string localPath = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string FilePath = "../ExportFiles/ServerDebugging/Import_NMass_Margin" + localPath + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(strData, "Import_NMass_Margin"), FilePath, false);
                    }
                    if (dsimport.Tables.Count > 0)
                    {

                        if (dsimport.Tables[0].Rows.Count > 0)
                        {
                            // JavaScriptStringEncode with true adds the surrounding quotes, so the
                            // message becomes a JavaScript string literal.
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert("
                               + HttpUtility.JavaScriptStringEncode(dsimport.Tables[0].Rows[0][0].ToString(), true) + ");</script>");

                        }
                        // When the second table has rows, it is bound to the grid and
                        // HideShowGrid('1') shows the grid on the client.
                        if (dsimport.Tables[1].Rows.Count > 0)
                        {
                            GvMissingProducts.DataSource = dsimport.Tables[1];
                            GvMissingProducts.DataBind();
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript17", "<script language='javascript'>HideShowGrid('1');</script>");
                        }
                    }
                }
            }
        }
        catch (Exception e1)
        {
            // An exception from any step, including saving, copying or the procedure, is shown to
            // the user as an alert holding its message.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript20", "<script language='javascript'>alert("
               + HttpUtility.JavaScriptStringEncode(e1.Message, true) + ");</script>");
        }
        finally
        {
            // Runs whether the import succeeded or failed; the Exists checks cover a file that was
            // never created.
            if (System.IO.File.Exists(fullFileName))
            {
                System.IO.File.Delete(fullFileName);
            }
            if (System.IO.File.Exists(sqlFileName))
            {
                System.IO.File.Delete(sqlFileName);
            }
        }
    }
}
