<%@ WebHandler Language="C#" Class="Lookup" %>
// Answers the type-ahead look-ups of js/lookup.js: one "id|text" line for each match of the typed text.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;

public class Lookup : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable
    {
        get { return false; }
    }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        if (context.Session["userid"] == null)
        {
            context.Response.StatusCode = 403;
            return;
        }
        string sQuery;
        switch (context.Request.QueryString["kind"])
        {
            case "SearchForTradeRegister":
                sQuery = "select top 20 cnt_internalId, isnull(cnt_firstName,'') + ' ' + isnull(cnt_lastName,'') + ' [' + isnull(cnt_ucc,'') + ']' "
                    + "from tbl_master_contact where cnt_internalId like 'CL%' and (cnt_firstName like @q or cnt_lastName like @q or cnt_ucc like @q) order by cnt_firstName";
                break;
            case "GroupHrchyCH":
                // the charge groups (type 2) that ClearingTax reads back from Master_ChargeGroup
                sQuery = "select top 20 ChargeGroup_Code, isnull(ChargeGroup_Name,'') + '[' + ChargeGroup_Code + ']' from Master_ChargeGroup "
                    + "where ChargeGroup_Type = '2' and (ChargeGroup_Name like @q or ChargeGroup_Code like @q) order by ChargeGroup_Name";
                break;
            case "GetAllGroup":
                sQuery = "select top 20 cnt_internalId, isnull(cnt_firstName,'') + ' ' + isnull(cnt_lastName,'') from tbl_master_contact "
                    + "where cnt_contactType = @type and (cnt_firstName like @q or cnt_lastName like @q) order by cnt_firstName";
                break;
            case "GenericAjaxList":
                // the page hands in the query (GenericMethod.GetSettlementsAQuery); its columns are Id and Name
                sQuery = "select top 20 Id, Name from (" + context.Request.QueryString["query"] + ") as list where Name like @q";
                break;
            default:
                context.Response.StatusCode = 400;
                return;
        }
        SqlCommand cmd = new SqlCommand(sQuery);
        cmd.Parameters.AddWithValue("@q", "%" + (context.Request.QueryString["q"] ?? "") + "%");
        cmd.Parameters.AddWithValue("@type", context.Request.QueryString["type"] ?? "");
        DataTable dt = new DBEngine(string.Empty).FillTable(cmd);
        foreach (DataRow row in dt.Rows)
        {
            context.Response.Write(row[0].ToString().Trim() + "|" + row[1].ToString().Trim() + "\n");
        }
    }
}
