/*
 * Lists the international duty rate records for the session's exchange segment in a DevExpress
 * grid and lets the user export, filter or delete them. Page_PreInit sets up page access through
 * GenericMethod, and Page_Load checks the session user and then rebinds the grid on every request.
 * The callback and delete handlers also rebuild the data through FillGridView, so the grid always
 * shows current table contents.
 */
#region NameSpaces

using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxTreeList;
#endregion

public partial class Management_DutyRatesMaster_Int : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Created in Page_PreInit, which runs before Page_Load and every grid event.
    /// </summary>
    GenericMethod OGM;
    DBEngine oDBEngine = new DBEngine(string.Empty);
    DataTable dt = new DataTable();
    DataSet ds = new DataSet();

    #region Page Events and Events

    protected void Page_PreInit(object sender, EventArgs e)
    {
        string[] PageAccessRights = new string[] { "null" };
        OGM = new GenericMethod();
        OGM.PageInitializer(GenericMethod.WhichCall.Page_PreInit, PageAccessRights);

    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Returning early skips FillGridView, which would otherwise read
        // Session["ExchangeSegmentID"] and throw if that value were missing.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
        FillGridView();
    }

    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Item values 1 to 4 select PDF, XLS, RTF or CSV. Any other number writes nothing, and a
        // non-numeric value makes int.Parse throw.
        int Filter = int.Parse(cmbExport.SelectedItem.Value.ToString());

        switch (Filter)
        {
            case 1:
                exporter.WritePdfToResponse();
                break;
            case 2:
                exporter.WriteXlsToResponse();
                break;
            case 3:
                exporter.WriteRtfToResponse();
                break;
            case 4:
                exporter.WriteCsvToResponse();
                break;
            default:

                break;
        }
    }

    public void FillGridView()
    {
        // Subqueries turn IDs into readable names; an asset shows as its name followed by its
        // trimmed short name in brackets. Single quotes in the segment ID are doubled before it is
        // embedded. Rows are sorted by newest date first, then by asset name.
        dt = oDBEngine.GetDataTable
            (@"
        Select IntDutyRates_ID,
        Convert(Varchar,IntDutyRates_Date,106) Date,
        (select (isnull(Products_Name,''))+' [ ' + ltrim(rtrim(Products_ShortName))+' ]' from Master_Products where Products_ID=IntDutyRates_AssetID) AssetName,
        (select Exchange_ShortName from Master_Exchange where Exchange_ID=IntDutyRates_ExchangeFrom) as ExchangeFromName,
        (select Exchange_ShortName from Master_Exchange where Exchange_ID=IntDutyRates_ExchangeTo) as ExchangeToName,
        IntDutyRates_Rate Rate
        from Trans_IntDutyRates
	where IntDutyRates_ExchangeSegmentID='" + Session["ExchangeSegmentID"].ToString().Replace("'", "''") + @"'
        order by IntDutyRates_Date Desc,AssetName Asc");

        grid.DataSource = dt.DefaultView;
        grid.DataBind();
    }

    protected void grid_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // The sort is cleared and the data rebound before the parameter is applied: "s" shows the
        // filter row and "All" clears the filter expression.
        grid.ClearSort();
        FillGridView();

        if (e.Parameters == "s")
        {
            grid.Settings.ShowFilterRow = true;
        }
        if (e.Parameters == "All")
        {
            grid.FilterExpression = string.Empty;
        }

    }

    protected void grid_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DBEngine oDBEngine = new DBEngine(string.Empty);
        string IntDutyRates_ID = e.Keys[0].ToString();
        // The row is removed directly in the table. Setting e.Cancel stops the grid's own delete,
        // and the rebind then shows the result.
        oDBEngine.DeleteValue("Trans_IntDutyRates", " IntDutyRates_ID='" + IntDutyRates_ID.Replace("'", "''") + "'");

        e.Cancel = true;
        FillGridView();
    }

    protected void grid_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        if (e.RowType != DevExpress.Web.ASPxGridView.GridViewRowType.Data)
            return;

        // This ID goes into the onclick script on cell 6; cells are chosen by position, so they
        // depend on the grid's column order.
        string IntDutyRates_ID = e.GetValue("IntDutyRates_ID").ToString();

        e.Row.Cells[6].Style.Add("cursor", "hand");
        e.Row.Cells[6].ToolTip = "Click here to Change !";
        e.Row.Cells[6].Attributes.Add("onclick", "javascript:Changestatus('" + IntDutyRates_ID + "');");
        e.Row.Cells[6].Style.Add("color", "Blue");

        e.Row.Cells[6].Enabled = true;
        e.Row.Cells[6].Style.Add("color", "Blue");

        e.Row.Cells[7].Enabled = true;
        e.Row.Cells[7].Style.Add("color", "Blue");
    }
    protected void grid_CommandButtonInitialize(object sender, ASPxGridViewCommandButtonEventArgs e)
    {
    } 
    #endregion
}
