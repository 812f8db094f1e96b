/*
 * Shows the insurance commission payable setup grid for the current company. PreInit checks access
 * for the request URL, and the first request fills the company name and wires the insurer lookup
 * script. Each postback or grid callback rebinds the grid, filtered by the insurer held in
 * txtInsuranceCompany_hidden.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DevExpress.Web.ASPxGridView;
using System.Data.OleDb;

public partial class management_frm_insurancecommission_PayableSetup : System.Web.UI.Page
{

    DBEngine oDBEngine = new DBEngine("");

    #region Page Methods

    protected void Page_PreInit(object sender, EventArgs e)
    {
        String sURLPath = HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(sURLPath);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }

        if (!IsPostBack)
        {

            // GetFieldValue returns a two-dimensional array, and [0, 0] is the first value: the
            // name of the session's LastCompany.
            txtCompany.Text = oDBEngine.GetFieldValue(" tbl_master_company ", " cmp_Name ", " cmp_internalid='" + HttpContext.Current.Session["LastCompany"].ToString() + "'", 1)[0, 0];

            txtInsuranceCompany.Attributes.Add("onkeyup", "ShowInsurerCompany(this,'GetAllGroup',event,'Relationship Partner')");

            Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>PageLoad();</script>");

        }
        else
        {            
            bindGrid();
        }
    }
    #endregion Page Methods

    #region Grid Event

    protected void grdInsRecSetup_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {

        bindGrid();        
    }
    private void bindGrid()
    {
        // The data source's second select parameter takes the hidden insurer value before the grid
        // binds.
        DgrdInsRecSetup.SelectParameters[1].DefaultValue = txtInsuranceCompany_hidden.Text;

        grdInsRecSetup.DataBind();
    }   
    protected void grdInsRecSetup_CustomJSProperties(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    {
        // cpHeight becomes a client-side property of the grid that its scripts can read.
        e.Properties["cpHeight"] = "q";
    }
   
   
    #endregion Grid Event

}
