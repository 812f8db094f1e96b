/*
 * Loads one client's pledged-stock rows through a stored procedure, shows them in a grid, deletes
 * rows or passes them to client script for editing, and exports them with a company header and an
 * end-of-report footer. Procedure fills the shared DataSet and caches it in ViewState, and
 * BindGrid and BtnExcel_Click then read it back, so Procedure must always run first. An empty
 * result goes to NoRecord, which binds one hidden placeholder row. The client key comes from the
 * hidden text box, the export title uses the visible client text, and the company and financial
 * year come from session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Configuration.Provider;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DevExpress.Web.ASPxTreeList;
using DevExpress.Web.ASPxGridView;
using ClsDropDownlistNameSpace;
using EntityLayer;

public partial class management_PledgeEntry : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// These fields are rebuilt on every request, so only what is put in ViewState outlives a
    /// postback.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    DataSet ds = new DataSet();
    ExcelFile objExcel = new ExcelFile();
    DataTable DtTable = new DataTable();

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The access check runs on every request, postbacks included.
        String path = HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(path);
    }
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // A missing userid only queues the SignOff script, and server processing still goes on.
        if (HttpContext.Current.Session["userid"] == null)
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");

        Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");
    }
    /// <summary>
    /// Runs Report_PledgedStocks for the session company, the financial year and the chosen client,
    /// always with "All" as the pledge ID, then caches the set for BindGrid and the export.
    /// </summary>
    private void Procedure()
    {
        String strCon = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
        SqlConnection CON = new SqlConnection(strCon);
        CON.Open();
        try
        {
            SqlCommand cmd = new SqlCommand("[Report_PledgedStocks]", CON);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString().Trim());
            cmd.Parameters.AddWithValue("@Finyear", HttpContext.Current.Session["LastFinYear"].ToString().Trim());
            cmd.Parameters.AddWithValue("@Client", txtClient_hidden.Text.ToString().Trim());
            cmd.Parameters.AddWithValue("@PledgedStocksID", "All");
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            // In ADO.NET a timeout of 0 means the command waits with no limit.
            cmd.CommandTimeout = 0;
            // Reset clears earlier tables, so Tables[0] is always this call's result.
            ds.Reset();
            da.Fill(ds);
        }
        finally
        {
            CON.Close();
        }
        ViewState["dataset"] = ds;
    }
    protected void BtnScreen_Click(object sender, EventArgs e)
    {
        // An empty hidden key means no client was picked, so the alert is shown and no query runs.
        if (txtClient_hidden.Text.ToString().Trim() == "")
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "AlertRecord", "AlertRecord('2');", true);
            return;
        }
        BindGrid();
    }
    /// <summary>
    /// Gives the grid one bound row of the expected columns so it still renders, then hides that
    /// row; the zeros are stored as "0" in the string columns.
    /// </summary>
    private void NoRecord()
    {
        
        DtTable.Dispose();
        DtTable = new DataTable();
        DtTable.Columns.Add(new DataColumn("PledgedStocks_ID", typeof(string)));
        DtTable.Columns.Add(new DataColumn("SegmentName", typeof(string)));
        DtTable.Columns.Add(new DataColumn("ClientName", typeof(string)));
        DtTable.Columns.Add(new DataColumn("ProductName", typeof(string)));
        DtTable.Columns.Add(new DataColumn("PurchaseDate", typeof(string)));
        DtTable.Columns.Add(new DataColumn("Quantity", typeof(string)));
        DtTable.Columns.Add(new DataColumn("PledgeDate", typeof(string)));
        DtTable.Columns.Add(new DataColumn("UnPledgeDate", typeof(string)));
        DtTable.Columns.Add(new DataColumn("Pledgee", typeof(string)));

        DataRow dr = DtTable.NewRow();
        dr[0] = "";
        dr[1] = "";
        dr[2] = 0;
        dr[3] = 0;
        dr[4] = 0;
        dr[5] = 0;
        dr[6] = 0;

        DtTable.Rows.Add(dr);
        GrdPledgedStocks.DataSource = DtTable.DefaultView;
        GrdPledgedStocks.DataBind();
        GrdPledgedStocks.Rows[0].Visible = false;
    }
    private void BindGrid()
    {
        Procedure();
        ds = (DataSet)ViewState["dataset"];
        if (ds.Tables[0].Rows.Count > 0)
        {
            GrdPledgedStocks.DataSource = ds.Tables[0];
            GrdPledgedStocks.DataBind();
        }
        else
        {
            NoRecord();
        }
    }
    protected void BtnExcel_Click(object sender, EventArgs e)
    {
        Procedure();
        ds = (DataSet)ViewState["dataset"];
        if (ds.Tables[0].Rows.Count > 0)
        {

            DataTable dt = new DataTable();
            // The work is done on a copy, so removing the ID column leaves the table cached in
            // ViewState whole.
            dt = ds.Tables[0].Copy();
            dt.Columns.Remove("PledgedStocks_ID");

            DataTable dtHeader = new DataTable();
            DataTable dtFooter = new DataTable();

            // Single quotes are doubled so the company ID stays inside the SQL literal.
            DataTable dtCompany = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString().Replace("'", "''") + "'");

            dtHeader.Columns.Add(new DataColumn("Header", typeof(string)));

            // Header layout: company name, the title with the visible client text, then three
            // blank rows before the data.
            DataRow dr = dtHeader.NewRow();
            dr[0] = dtCompany.Rows[0][0].ToString();
            dtHeader.Rows.Add(dr);
            dr = dtHeader.NewRow();
            String clientName = txtClient.Text.ToString().Trim();
            dr[0] = "Pledged Portfolio Stocks For " + clientName;
            dtHeader.Rows.Add(dr);
            dr = dtHeader.NewRow();
            dtHeader.Rows.Add(dr);
            dr = dtHeader.NewRow();
            dtHeader.Rows.Add(dr);
            dr = dtHeader.NewRow();
            dtHeader.Rows.Add(dr);


            // Footer layout: two blank rows, then the end marker.
            dtFooter.Columns.Add(new DataColumn("Footer", typeof(string)));
            dr = dtFooter.NewRow();
            dtFooter.Rows.Add(dr);
            dr = dtFooter.NewRow();
            dtFooter.Rows.Add(dr);
            dr = dtFooter.NewRow();
            dr[0] = "* * *  End Of Report * * *   ";
            dtFooter.Rows.Add(dr);

            objExcel.ExportToExcelforExcel(dt, "Pledged Portfolio Stocks", "Total", dtHeader, dtFooter);
        }
        else
        {
            // With no rows, nothing is exported and the grid shows the hidden placeholder.
            NoRecord();
        }
    }
    protected void GrdPledgedStocks_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName == "Delete")
        {
            string str = e.CommandArgument.ToString();
            // The delete matches both the row ID and the session company, and the rebind then
            // queries again for the current rows.
            oDBEngine.DeleteValue("Trans_PledgedStocks", " PledgedStocks_ID='" + str.Replace("'", "''") + "' and  PledgedStocks_CompanyID='" + Session["LastCompany"].ToString().Trim().Replace("'", "''") + "'");
            BindGrid();
        }

        if (e.CommandName == "Edit")
        {
            string str1 = e.CommandArgument.ToString();
            // Passes the row key to client script, and the server does no edit work.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "OnAddButtonClickMoreInfo", "OnAddButtonClickMoreInfo('" + str1 + "');", true);
        }
    }
    /// <summary>
    /// GridView throws on built-in Edit and Delete commands unless RowEditing and RowDeleting are
    /// handled, so these empty handlers let RowCommand do the work.
    /// </summary>
    protected void GrdPledgedStocks_RowEditing(object sender, GridViewEditEventArgs e)
    {

    }
    protected void GrdPledgedStocks_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {

    }
}
