/*
 * Builds a payout screen. On the first request it sets the date, the segment label and client
 * flags that say whether the company has FO segments or NSDL/CDSL memberships. On every request it
 * registers a CallServer callback that turns picked items into value lists. The Screen button
 * first runs two blocking checks, for live routines and for missing bills, and calls the
 * Report_PayOut procedure only when both return no rows; that result fills the grid, bank list and
 * balance labels and is kept in ViewState. The shared ds field carries each procedure result
 * between steps, and export reads the ViewState copy, so Screen must run before export. Processing
 * gathers the checked grid rows into a cash-bank DataTable, turns it into XML and passes it to one
 * stored procedure call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using ExcelClass;
using BusinessLogicLayer;

public partial class management_GeneratePayout_CM : System.Web.UI.Page,System.Web.UI.ICallbackEventHandler
{
    #region Page Load

    /// <summary>
    /// Shared helper used for date formats, amount formatting, date rearranging and
    /// DataTable-to-XML conversion across the handlers.
    /// </summary>
    Converter oconverter = new Converter();
    /// <summary>
    /// Holds the reply to the current client callback; RaiseCallbackEvent writes it and
    /// GetCallbackResult returns it within the same callback request.
    /// </summary>
    private string data;

    /// <summary>
    /// Runs before any control events and passes the full request URL to the page access check,
    /// before Page_Load builds anything.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        string url = System.Web.HttpContext.Current.Request.Url.ToString();
        // oDBEngine is a field initialised at construction, so it already exists when PreInit
        // fires.
        oDBEngine.Call_CheckPageaccessebility(url);
    }

    /// <summary>
    /// Created fresh for each bound data row in grdPayout_RowDataBound; null until a row is bound.
    /// </summary>
    GenericMethod oGenericMethod;
    /// <summary>
    /// Built from the DBConnectionDefault app setting; btnProcessing1_Click opens its own
    /// SqlConnection from the same setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Reused by FnChecking, DisPlay, Procedure and cmbExport_SelectedIndexChanged. Each assignment
    /// replaces the previous result, so after FnChecking it holds the missing-bills result until
    /// Procedure overwrites it.
    /// </summary>
    DataSet ds = new DataSet();

    /// <summary>
    /// Page index kept in ViewState so it survives postbacks; it reads 0 until first set, and the
    /// stored value is parsed back as a 16-bit integer.
    /// </summary>
    public int CurrentPage
    {
        get
        {
            if (this.ViewState["CurrentPage"] == null)
                return 0;
            else
                return Convert.ToInt16(this.ViewState["CurrentPage"].ToString());
        }

        set
        {
            this.ViewState["CurrentPage"] = value;
        }
    }
    /// <summary>
    /// Same ViewState pattern as CurrentPage: 0 when never set, otherwise the stored value parsed
    /// as a 16-bit integer.
    /// </summary>
    public int LastPage
    {
        get
        {
            if (this.ViewState["LastPage"] == null)
                return 0;
            else
                return Convert.ToInt16(this.ViewState["LastPage"].ToString());
        }

        set
        {
            this.ViewState["LastPage"] = value;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing userid only queues the client SignOff script; the rest of Page_Load still runs
        // in this request.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // The date, segment label and FO/DP flags are set only on the first request; postbacks
        // keep the control values through ViewState.
        if (!IsPostBack)
        {

            // Queues the client Page_Load function on the first request only.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");

            // Date also fills the segment label, so this one call sets both.
            Date();
            ChkFO();
            ChkDP();

        }
        // Registered on every request, postbacks included, so the client CallServer function
        // always exists. CallServer sends arg to RaiseCallbackEvent, and the reply from
        // GetCallbackResult goes to the client ReceiveServerData function.
        String cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);

    }
    /// <summary>
    /// Sets the picker's edit format from the converter and its value from the database date, then
    /// sets the segment label.
    /// </summary>
    private void Date()
    {
        DtFor.EditFormatString = oconverter.GetDateFormat("Date");
        DtFor.Date = Convert.ToDateTime(oDBEngine.GetDate(111));
        SegmentnameFetch();
    }
    /// <summary>
    /// Maps the session ExchangeSegmentID to a label: "1" gives NSE-CM, "4" gives BSE-CM and "15"
    /// gives CSE-CM. Any other value leaves the label as it was, and a missing session entry throws
    /// on ToString.
    /// </summary>
    private void SegmentnameFetch()
    {

         if (System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "1")
        {
            litSegmentMain.InnerText = "NSE-CM";
        }
        if (System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "4")
        {
            litSegmentMain.InnerText = "BSE-CM";
        }
        if (System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "15")
        {
            litSegmentMain.InnerText = "CSE-CM";
        }

    }
    /// <summary>
    /// Looks for any exchange row of the last-selected company whose segment id starts with FO. It
    /// tells the client through FoDpExists('FO') when one exists and FoDpExists('NOFO') when none
    /// does.
    /// </summary>
    private void ChkFO()
    {
        DataTable dt = new DataTable();

        // The company filter comes from Session["LastCompany"], which must be present or ToString
        // throws.
        dt = oDBEngine.GetDataTable("tbl_master_companyExchange", "exch_internalid", "exch_compId='" + Session["LastCompany"].ToString() + "' and exch_segmentid like 'FO%'");
        if (dt.Rows.Count > 0)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript1", "<script language='javascript'>FoDpExists('FO');</script>");
        }
        else
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script language='javascript'>FoDpExists('NOFO');</script>");
        }
    }
    /// <summary>
    /// Same pattern as ChkFO, but matches membership types starting with NSDL or CDSL and reports
    /// DP or NODP.
    /// </summary>
    private void ChkDP()
    {
        DataTable dt = new DataTable();

        dt = oDBEngine.GetDataTable("tbl_master_companyExchange", "exch_internalid", "exch_compId='" + Session["LastCompany"].ToString() + "' and (exch_membershiptype like 'NSDL%' or exch_membershiptype like 'CDSL%')");
        if (dt.Rows.Count > 0)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript3", "<script language='javascript'>FoDpExists('DP');</script>");
        }
        else
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript4", "<script language='javascript'>FoDpExists('NODP');</script>");
        }
    }

    /// <summary>
    /// Returns whatever RaiseCallbackEvent left in data; when the argument was ComboChange nothing
    /// is written, so the field's initial null on this page instance is returned.
    /// </summary>
    string ICallbackEventHandler.GetCallbackResult() { return data; }

    /// <summary>
    /// Expects "Kind~item,item,..." where each item is "value;extra". For Kind "Clients" the part
    /// of value before the first '-' is quoted, so "Clients~C01-Ann;5,C02-Bob;6" yields
    /// "Clients~'C01','C02'". Any other kind keeps value as it is, so "Branch~12;A,15;B" yields
    /// "Branch~12,15".
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {

        string value = eventArgument.ToString();

        string[] strCntrlVal = value.Split('~');
        string strVal = "";
        string strdt = "";
        // ComboChange needs no reply, so the method returns before data is set.
        if (strCntrlVal[0] == "ComboChange")
        {
            return;
        }
        else
        {

            // An argument with no '~' has no second element and throws here; an item with no ';'
            // throws when index 1 is read below.
            string[] StrCntrl = strCntrlVal[1].Split(',');

            for (int jj = 0; jj < StrCntrl.Length; jj++)
            {

                if (strCntrlVal[0].ToString().Trim() == "Clients")
                {
                    string[] StrcntrlName = StrCntrl[jj].Split(';');

                    string[] StrAccntname = StrcntrlName[0].Split('-');

                    // An empty strVal marks the first item, which gets no leading comma.
                    if (strVal == "")
                    {
                        strVal = "'" + StrAccntname[0] + "'";
                        strdt = StrcntrlName[1];

                    }
                    else
                    {
                        strVal = strVal + ",'" + StrAccntname[0] + "'";
                        strdt = strdt + "," + StrcntrlName[1];
                    }
                }
                else
                {

                    string[] StrcntrlName = StrCntrl[jj].Split(';');
                    if (strVal == "")
                    {
                        strVal = StrcntrlName[0];
                        strdt = StrcntrlName[1];
                    }
                    else
                    {
                        strVal = strVal + "," + StrcntrlName[0];
                        strdt = strdt + "," + StrcntrlName[1];
                    }

                }
            }
        }
        // The reply starts with the kind, then '~', then the joined list.
        data = strCntrlVal[0] + '~' + strVal;

    }
    /// <summary>
    /// Fills ddlGroup with each distinct gpm_Type from the group master, used as both text and
    /// value; with no rows the dropdown keeps its current items.
    /// </summary>
    public void BindGroup()
    {
        DataTable dt = oDBEngine.GetDataTable("tbl_master_groupmaster", "distinct gpm_Type", null);

        if (dt.Rows.Count > 0)
        {
            ddlGroup.DataSource = dt;
            ddlGroup.DataTextField = "gpm_Type";
            ddlGroup.DataValueField = "gpm_Type";
            ddlGroup.DataBind();
            dt.Dispose();
        }
    }

    /// <summary>
    /// Binds the group types only when grouping by Group and no group has yet been picked into
    /// HiddenField_Group.
    /// </summary>
    protected void BtnGroup_Click(object sender, EventArgs e)
    {
        if (ddlGroupBy.SelectedItem.Value.ToString().Trim() == "Group" && HiddenField_Group.Value.ToString().Trim() == "")
        { BindGroup(); }
    }
    /// <summary>
    /// Asks Report_CheckCurrentActivity for routines now running for this company, segment and
    /// user; any row returned blocks the Screen run. Key, Value and DataType are parallel, so entry
    /// i of each describes the same parameter, and the actual values sit in DataType.
    /// </summary>
    private DataSet CheckCurrentActivity()
    {
        string[] Key = new string[4];
        string[] Value = new string[4];
        string[] DataType = new string[4];
        Key[0] = "Companyid";
        Key[1] = "Segment";
        Key[2] = "Param";
        Key[3] = "CreateUser";

        Value[0] = "V";
        Value[1] = "V";
        Value[2] = "V";
        Value[3] = "V";


        DataType[0] = Session["LastCompany"].ToString().Trim();

        // Segment is "ALL~CM" for all segments, the hidden selected list plus "~CM" for a
        // selection, and otherwise the user's session segment plus "~CM"; for example, usersegid
        // "1" gives "1~CM".
        if (rdbSegmentAll.Checked == true)
        {
            DataType[1] = "ALL~CM";
        }
        else if (rdSegmentSelected.Checked == true)
        {
            DataType[1] = HiddenField_Segment.Value.ToString().Trim() + "~CM";
        }
        else
        {
            DataType[1] =  Session["usersegid"].ToString().Trim() + "~CM";
        }

        // Fixed Param string, sent unchanged on every call.
        DataType[2] = "N~Y~Y~Y~Y~Y~Y~Y~Y~Y~Y~Y";
        DataType[3] = Session["userid"].ToString().Trim();

        DataSet dts = SQLProcedures.SelectProcedureArrDS("Report_CheckCurrentActivity", Key, Value, DataType);
        return dts;
    }
    /// <summary>
    /// Asks Report_MissingBills for settlements whose bills are not generated for the chosen date
    /// and current financial year; any row blocks the Screen run. Segment is built the same way as
    /// in CheckCurrentActivity.
    /// </summary>
    private DataSet CheckBill()
    {
        string[] Key = new string[4];
        string[] Value = new string[4];
        string[] DataType = new string[4];
        Key[0] = "Companyid";
        Key[1] = "Segment";
        Key[2] = "ForDate";
        Key[3] = "FinYear";

        Value[0] = "V";
        Value[1] = "V";
        Value[2] = "V";
        Value[3] = "V";


        DataType[0] = Session["LastCompany"].ToString().Trim();

        if (rdbSegmentAll.Checked == true)
        {
            DataType[1] = "ALL~CM";
        }
        else if (rdSegmentSelected.Checked == true)
        {

            DataType[1] = HiddenField_Segment.Value.ToString().Trim() + "~CM";
        }
        else
        {

            DataType[1] =  Session["usersegid"].ToString().Trim() + "~CM";
        }
        DataType[2] = DtFor.Value.ToString().Trim();
        DataType[3] = Session["LastFinYear"].ToString().Trim();

        DataSet dts = SQLProcedures.SelectProcedureArrDS("Report_MissingBills", Key, Value, DataType);
        return dts;
    }
    /// <summary>
    /// Fills 15 parallel parameter entries for Report_PayOut from the page filters and session,
    /// runs the procedure and stores the DataSet in ViewState. Callers read table 0 for detail
    /// export, table 1 for banks, table 2 for the grid and summary export, and table 3 for the
    /// payable total.
    /// </summary>
    private DataSet Procedure()
    {

        string[] Key = new string[15];
        string[] Value = new string[15];
        string[] DataType = new string[15];

        Key[0] = "Companyid";
        Key[1] = "Segment";
        Key[2] = "ForDate";
        Key[3] = "Clients";
        Key[4] = "Finyear";
        Key[5] = "GrpType";
        Key[6] = "GrpId";
        Key[7] = "BranchHierchy";
        Key[8] = "Obligation";
        Key[9] = "ChkFo";
        Key[10] = "ChkDP";
        Key[11] = "ChkAppMargin";
        Key[12] = "ChkCashMargin";
        Key[13] = "ReportType";
        Key[14] = "AmntGreaterThan";

        Value[0] = "V";
        Value[1] = "V";
        Value[2] = "V";
        Value[3] = "V";
        Value[4] = "V";
        Value[5] = "V";
        Value[6] = "V";
        Value[7] = "V";
        Value[8] = "V";
        Value[9] = "V";
        Value[10] = "V";
        Value[11] = "V";
        Value[12] = "V";
        Value[13] = "V";
        // Only the last parameter, the amount threshold, carries "DE" instead of "V".
        Value[14] = "DE";

        DataType[0] = Session["LastCompany"].ToString().Trim();

        // Unlike in the two check procedures, the segment here has no "~CM" suffix.
        if (rdbSegmentAll.Checked == true)
        {

            DataType[1] = "ALL";
        }
        else if (rdSegmentSelected.Checked == true)
        {

            DataType[1] = HiddenField_Segment.Value.ToString().Trim();
        }
        else
        {

            DataType[1] =  Session["usersegid"].ToString().Trim();
        }
        DataType[2] = DtFor.Value.ToString().Trim();
        // Clients are filtered only when grouping by Clients with the specific-selection radio
        // chosen; every other case sends ALL for Clients.
        if (ddlGroupBy.SelectedItem.Value.ToString().Trim() == "Clients")
        {
            if (RadioBtnOtherGroupByAll.Checked == true)
            {
                DataType[3] = "ALL";
            }
            else
            {
                DataType[3] = HiddenField_Client.Value.ToString().Trim();
            }
        }
        else
        {
            DataType[3] = "ALL";
        }
        DataType[4] = Session["LastFinYear"].ToString().Trim();
        // GrpType and GrpId follow the group-by choice. Branch and BranchGroup send fixed type
        // names with ALL or the matching hidden list. Group sends the chosen ddlGroup text as the
        // type and reads RadioBtnGroupAll rather than RadioBtnOtherGroupByAll. Any other choice
        // falls back to BRANCH with ALL.
        if (ddlGroupBy.SelectedItem.Value.ToString().Trim() == "Branch")
        {
            DataType[5] = "BRANCH";
            if (RadioBtnOtherGroupByAll.Checked == true)
            {
                DataType[6] = "ALL";
            }
            else
            {
                DataType[6] = HiddenField_Branch.Value.ToString().Trim();
            }
        }
        else if (ddlGroupBy.SelectedItem.Value.ToString().Trim() == "BranchGroup")
        {
            DataType[5] = "BRANCHGROUP";
            if (RadioBtnOtherGroupByAll.Checked == true)
            {
                DataType[6] = "ALL";
            }
            else
            {
                DataType[6] = HiddenField_BranchGroup.Value.ToString().Trim();
            }
        }
        else if (ddlGroupBy.SelectedItem.Value.ToString().Trim() == "Group")
        {
            DataType[5] = ddlGroup.SelectedItem.Text.ToString().Trim();
            if (RadioBtnGroupAll.Checked == true)
            {
                DataType[6] = "ALL";
            }
            else
            {
                DataType[6] = HiddenField_Group.Value.ToString().Trim();
            }
        }
        else
        {
            DataType[5] = "BRANCH";
            DataType[6] = "ALL";
        }
        // Branch hierarchy comes from the session, not from the page filters.
        DataType[7] = Session["userbranchHierarchy"].ToString().Trim();

        DataType[8] ="Payable  Only";
        // Check box states go as bool text, "True" or "False".
        DataType[9] = ChkFODr.Checked.ToString().Trim();
        DataType[10] = ChkDPDr.Checked.ToString().Trim();
        DataType[11] = ChkAppMrgn.Checked.ToString().Trim();
        DataType[12] = ChkCashMrgn.Checked.ToString().Trim();

            DataType[13] = "JV";
        // The amount threshold is sent as typed, so an empty box sends an empty string.
        DataType[14] = txtAmntGreaterThan.Text.ToString().Trim();


        ds = SQLProcedures.SelectProcedureArrDS("[Report_PayOut]", Key, Value, DataType);


        // The DataSet must be serialisable to sit in ViewState; this copy is what
        // cmbExport_SelectedIndexChanged reads on a later postback.
        ViewState["dataset"] = ds;

        return ds;

    }
    protected void btnScreen_Click(object sender, EventArgs e)
    {
        DisPlay();
    }
    /// <summary>
    /// Runs both checks in turn and returns "Y" if either returned rows, else "N". The bill check
    /// runs even when live routines were found, so both warning tables can show at once, and ds
    /// ends up holding the bill check result.
    /// </summary>
    private string FnChecking()
    {
        string strflag = "N";
        ds = CheckCurrentActivity();
        if (ds.Tables[0].Rows.Count > 0)
        {                
            FnCheckCurrentActivity(ds); 
            strflag = "Y"; 
        }
        ds = CheckBill();
        if (ds.Tables[0].Rows.Count > 0)
        {
            FnBillsCheck(ds);
            strflag = "Y";
        }
        return strflag;
        
    }
    /// <summary>
    /// The payout procedure runs only when FnChecking reports "N"; otherwise the warning tables are
    /// the only output.
    /// </summary>
    private void DisPlay()
    {
        string strflag=FnChecking();
        if (strflag.ToString().Trim() == "N")
        {
            ds = Procedure();

            // An empty grid table queues fnRecord('1') instead of binding; the result must have at
            // least three tables or this index throws.
            if (ds.Tables[2].Rows.Count > 0)
            {
                GridBind(ds);
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "fnNoRecord", "fnRecord('1');", true);

            }
        }
    }
    /// <summary>
    /// Table 2 fills the grid. Table 1's rows fill the bank dropdown, and its first row gives the
    /// shown balance from column 2. Table 3's first cell gives the payable total. fnRecord('2') is
    /// queued after binding even when tables 1 and 3 are empty.
    /// </summary>
    private void GridBind(DataSet ds)
    {
        grdPayout.DataSource = ds.Tables[2];
        grdPayout.DataBind();

        if (ds.Tables[1].Rows.Count > 0)
        {
            ddlBankName.DataSource = ds.Tables[1];
            ddlBankName.DataTextField = "MainAcName";
            ddlBankName.DataValueField = "Id";
            ddlBankName.DataBind();
            lblBankBalance.Text = ds.Tables[1].Rows[0][2].ToString().Trim();
            // Column 0 of the first bank row is a '~'-separated value; a third part of "0" paints
            // the balance red and anything else paints it green, so "12~X~0" gives red. The value
            // needs at least three parts or the index throws.
            string hidden = ds.Tables[1].Rows[0][0].ToString().Trim();
            string[] hiddenParts = hidden.Split('~');
            if (hiddenParts[2].ToString().Trim() == "0")
            {
                lblBankBalance.ForeColor = System.Drawing.Color.Red;
            }
            else
            {
                lblBankBalance.ForeColor = System.Drawing.Color.Green;
            }
        }
        if (ds.Tables[3].Rows.Count > 0)
        {
            lblPayableBalance.Text = ds.Tables[3].Rows[0][0].ToString().Trim();
        }
        ScriptManager.RegisterStartupScript(this, this.GetType(), "fnNoRecord", "fnRecord('2');", true);
    }
    /// <summary>
    /// Renders table 0 of the activity check as an HTML table in Div_Activity. It holds a red
    /// message row spanning every column, a header row of column names, then one row per record
    /// with alternating colours and &amp;nbsp; for database nulls. fnRecord('5') is then queued.
    /// </summary>
    private void FnCheckCurrentActivity(DataSet ds)
    {

        string strHtml = string.Empty;
        strHtml = "<table width=\"100%\" border=" + Convert.ToChar(34) + 1 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
        strHtml += "<tr>";
        strHtml +=
            "<td style=\"color:Red;\" colspan=" + ds.Tables[0].Columns.Count +
            "><b>You Cannot Proceed With This Routine as The Following Routines are live at this Moment......</b>" + "</td></tr>";
        strHtml += "<tr style=\"background-color: #DBEEF3;\">";


        for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
        {
            strHtml = strHtml + "<td align=\"center\" style=\"font-size:smaller;\" nowrap=nowrap;><b>" + ds.Tables[0].Columns[k].ColumnName + "</b></td>";
        }
        strHtml += "</tr>";
        int i1 = 0;

        foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
        {
            // Counting from 1 makes the first record White and the second #fff0f5 through
            // GetRowColor.
            i1++;

            strHtml = strHtml + "<tr style=\"background-color: " + GetRowColor(i1) + " ;text-align:center\">";
            for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
            {
                if (dr[j] != DBNull.Value)
                {
                    strHtml = strHtml + "<td align=\"left\" style=\"font-size:smaller;\"  nowrap=nowrap; title=\"" + ds.Tables[0].Columns[j].ColumnName + "\">" + dr[j] + "</td>";
                }
                else
                {
                    strHtml += "<td>&nbsp;</td>";
                }

            }
            strHtml += "</tr>";
        }

        strHtml += "</table>";
        Div_Activity.InnerHtml =  strHtml;
        ScriptManager.RegisterStartupScript(this, this.GetType(), "fnNoRecord", "fnRecord('5');", true);
    }
    /// <summary>
    /// Same layout as FnCheckCurrentActivity, with the missing-bills message, written into
    /// Div_bill.
    /// </summary>
    private void FnBillsCheck(DataSet ds)
    {

        string strHtml = string.Empty;
        strHtml = "<table width=\"100%\" border=" + Convert.ToChar(34) + 1 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
        strHtml += "<tr>";
        strHtml +=
            "<td style=\"color:Red;\" colspan=" + ds.Tables[0].Columns.Count +
            "><b>Bills for following Settlements not generated.Please Generate These Bills to continue with the current routine....</b>" + "</td></tr>";
        strHtml += "<tr style=\"background-color: #DBEEF3;\">";


        for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
        {
            strHtml = strHtml + "<td align=\"center\" style=\"font-size:smaller;\" nowrap=nowrap;><b>" + ds.Tables[0].Columns[k].ColumnName + "</b></td>";
        }
        strHtml += "</tr>";
        int i1 = 0;

        foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
        {
            i1++;

            strHtml = strHtml + "<tr style=\"background-color: " + GetRowColor(i1) + " ;text-align:center\">";
            for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
            {
                if (dr[j] != DBNull.Value)
                {
                    strHtml = strHtml + "<td align=\"left\" style=\"font-size:smaller;\"  nowrap=nowrap; title=\"" + ds.Tables[0].Columns[j].ColumnName + "\">" + dr[j] + "</td>";
                }
                else
                {
                    strHtml += "<td>&nbsp;</td>";
                }

            }
            strHtml += "</tr>";
        }

        strHtml += "</table>";
        Div_bill.InnerHtml = strHtml;
        ScriptManager.RegisterStartupScript(this, this.GetType(), "fnNoRecord", "fnRecord('5');", true);
    }
    /// <summary>
    /// Even numbers give "#fff0f5" and odd numbers give "White"; for example, 1 gives White and 2
    /// gives #fff0f5.
    /// </summary>
    protected string GetRowColor(int i)
    {
        if (i++ % 2 == 0)
        {
            return "#fff0f5";
        }
        return "White";
    }
    /// <summary>
    /// For each data row, wires the payable box's focus-out to fn_Amnt and fills the settlement box
    /// from Session["LastSettNo"]. The hidden settlement box gets the first seven characters, '~',
    /// then the eighth, so "ABCDEFGH" becomes "ABCDEFG~H", which btnProcessing1_Click splits back.
    /// A value shorter than eight characters throws. The keyup lookup query uses the first
    /// comma-separated date in StartdateFundsPayindate.
    /// </summary>
    protected void grdPayout_RowDataBound(Object sender, GridViewRowEventArgs e)
    {

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Label lblPayableFormatOriginal = (Label)e.Row.FindControl("lblPayableFormatOriginal");
            TextBox txtPayableAmnt = (TextBox)e.Row.FindControl("txtPayableAmnt");
            // The original formatted amount is written into the script text at bind time, so
            // fn_Amnt receives the bound value, not a later edit.
            txtPayableAmnt.Attributes.Add("onfocusout", "javascript:fn_Amnt(this,'" + lblPayableFormatOriginal.Text.ToString().Trim() + "',this.value)");

            oGenericMethod = new GenericMethod();
            ((TextBox)e.Row.FindControl("txtSettNoType")).Text = Convert.ToString(Session["LastSettNo"]);
            ((TextBox)e.Row.FindControl("txtSettNoType_hidden")).Text = Convert.ToString(Session["LastSettNo"]).Substring(0, 7) + "~" + Convert.ToString(Session["LastSettNo"]).Substring(7, 1);

            ((TextBox)e.Row.FindControl("txtSettNoType")).Attributes.Add("onkeyup", 
                "CallAjax(this,'GenericAjaxList',event,'" + oGenericMethod.GetSettlementsAQuery("S", Convert.ToDateTime(Convert.ToString(Session["StartdateFundsPayindate"]).Split(',')[0]), 1) + "')");
        }

    }
    /// <summary>
    /// Sums the payable text of every grid row, checked or not, and shows the total through the
    /// converter's formatting; for example, 100.50 and 200 give 300.50 before formatting. An empty
    /// or non-numeric box throws in Convert.ToDecimal.
    /// </summary>
    protected void BtnReCalculate_Click(object sender, EventArgs e)
    {
        decimal amntprofit = 0;
        foreach (GridViewRow gridr in grdPayout.Rows)
        {
            TextBox txtPayableAmnt = (TextBox)gridr.FindControl("txtPayableAmnt");
            amntprofit = amntprofit + Convert.ToDecimal(txtPayableAmnt.Text.ToString().Trim());
        }
        lblPayableBalance.Text = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(amntprofit.ToString().Trim()));
    }

    /// <summary>
    /// "D" exports the detail table 0 and "S" exports the summary table 2 of the ViewState DataSet
    /// saved by Procedure. Without an earlier Screen run the ViewState entry is absent and the
    /// table access throws.
    /// </summary>
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        ds = (DataSet)ViewState["dataset"];
        if (cmbExport.SelectedItem.Value.ToString().Trim() == "D")
        {
            ExportToDetail(ds.Tables[0]);
        }
        if (cmbExport.SelectedItem.Value.ToString().Trim() == "S")
        {
            ExportToSummary(ds.Tables[2]);
        }

    }
    /// <summary>
    /// Inside the export methods, the parameter of the same name hides the dtExport field.
    /// </summary>
    ExcelFile objExcel = new ExcelFile();
    DataTable dtExport = new DataTable();
    /// <summary>
    /// Drops internal columns and turns "&lt;/BR&gt;" in headers into "/", so "Net&lt;/BR&gt;Pay"
    /// becomes "Net/Pay". It then writes the sheet through ExcelFile with a header of company name,
    /// report date and two blank rows, and a footer of two blank rows and an end marker. Removing a
    /// column that is not present throws.
    /// </summary>
    private void ExportToDetail(DataTable dtExport)
    {
        dtExport.Columns.Remove("ClientName");
        dtExport.Columns.Remove("GrpName");
        dtExport.Columns.Remove("StOrder");
        dtExport.Columns.Remove("GrpId");
        dtExport.Columns.Remove("GrpEmail");
        dtExport.Columns.Remove("Clientid");
        dtExport.Columns.Remove("NetPayCal");




        // Renaming keeps the column count and order, so the loop visits every column once.
        for (int i = 0; i < dtExport.Columns.Count; i++)
        {

            if (dtExport.Columns[i].ColumnName.Contains("</BR>"))
            {
                dtExport.Columns[i].ColumnName = dtExport.Columns[i].ColumnName.Replace("</BR>", "/");
            }
        }


        string ReportFor = null;
        ReportFor = "Report For " + oconverter.ArrangeDate2(DtFor.Value.ToString());
        DataTable dtHeader = new DataTable();
        DataTable dtFooter = new DataTable();
        // The company name comes from the first matching company row; no match throws at Rows[0].
        DataTable dtCompany = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString() + "'");
        dtHeader.Columns.Add(new DataColumn("Header", typeof(string)));
        DataRow drw1 = dtHeader.NewRow();
        drw1[0] = dtCompany.Rows[0][0].ToString();
        dtHeader.Rows.Add(drw1);
        DataRow drw = dtHeader.NewRow();
        drw[0] = ReportFor.ToString().Trim();
        dtHeader.Rows.Add(drw);
        DataRow drw2 = dtHeader.NewRow();
        dtHeader.Rows.Add(drw2);
        DataRow drw21 = dtHeader.NewRow();
        dtHeader.Rows.Add(drw21);
        dtFooter.Columns.Add(new DataColumn("Footer", typeof(string)));
        DataRow drw3 = dtFooter.NewRow();
        dtFooter.Rows.Add(drw3);
        DataRow drw4 = dtFooter.NewRow();
        dtFooter.Rows.Add(drw4);
        DataRow drw5 = dtFooter.NewRow();
        drw5[0] = "* * *  End Of Report * * *   ";
        dtFooter.Rows.Add(drw5);
        objExcel.ExportToExcelforExcel(dtExport, "PayOut Position", "Total:", dtHeader, dtFooter);

    }
    private void ExportToSummary(DataTable dtExport)
    {
        dtExport.Columns.Remove("Clientid");
        dtExport.Columns.Remove("PayableAmnt");
        // Same sheet layout as ExportToDetail, applied to table 2; PayableFormat appears under the
        // heading "Net Pay" after Clientid and PayableAmnt are dropped.
        dtExport.Columns["PayableFormat"].ColumnName = "Net Pay";

        string ReportFor = null;
        ReportFor = "Report For " + oconverter.ArrangeDate2(DtFor.Value.ToString());
        DataTable dtHeader = new DataTable();
        DataTable dtFooter = new DataTable();
        DataTable dtCompany = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString() + "'");
        dtHeader.Columns.Add(new DataColumn("Header", typeof(string)));
        DataRow drw1 = dtHeader.NewRow();
        drw1[0] = dtCompany.Rows[0][0].ToString();
        dtHeader.Rows.Add(drw1);
        DataRow drw = dtHeader.NewRow();
        drw[0] = ReportFor.ToString().Trim();
        dtHeader.Rows.Add(drw);
        DataRow drw2 = dtHeader.NewRow();
        dtHeader.Rows.Add(drw2);
        DataRow drw21 = dtHeader.NewRow();
        dtHeader.Rows.Add(drw21);
        dtFooter.Columns.Add(new DataColumn("Footer", typeof(string)));
        DataRow drw3 = dtFooter.NewRow();
        dtFooter.Rows.Add(drw3);
        DataRow drw4 = dtFooter.NewRow();
        dtFooter.Rows.Add(drw4);
        DataRow drw5 = dtFooter.NewRow();
        drw5[0] = "* * *  End Of Report * * *   ";
        dtFooter.Rows.Add(drw5);
        objExcel.ExportToExcelforExcel(dtExport, "PayOut Position", "Total:", dtHeader, dtFooter);


    }

    /// <summary>
    /// Builds one cash-bank row per checked grid row, turns the table into XML and sends it with
    /// company, year, bank and mode to xmlCashBankInsertPayout in one call, then queues
    /// fnRecord('4'). Rows are filled by column index, so the numbered column comments must stay in
    /// step with the column order.
    /// </summary>
    protected void btnProcessing1_Click(object sender, EventArgs e)
    {
        int cnt = 0;
        string MainAccountReferenceID = null;
        // The main account comes from the first Master_MainAccount row with the fixed system
        // account code; no match throws at Rows[0].
        DataTable dt2 = oDBEngine.GetDataTable("Master_MainAccount", "MainAccount_ReferenceID", " MainAccount_AccountCode='SYSTM00001'");
        MainAccountReferenceID = dt2.Rows[0][0].ToString();

        #region ExcelRecords

        DataTable DTCashBank = new DataTable();

        DTCashBank.Columns.Add(new DataColumn("CashReportID", typeof(int)))/*0*/;
        DTCashBank.Columns.Add(new DataColumn("CashBank_PayeeAccountID", typeof(String)))/*1*/;
        DTCashBank.Columns.Add(new DataColumn("CashBank_ID", typeof(String)))/*2*/;
        DTCashBank.Columns.Add(new DataColumn("CashBank_InstrumentDate1", typeof(String)))/*3*/;
        DTCashBank.Columns.Add(new DataColumn("CashBank_MainAccountID", typeof(String)))/*4*/;
        DTCashBank.Columns.Add(new DataColumn("SubAccountID", typeof(String)))/*5*/;
        DTCashBank.Columns.Add(new DataColumn("CashBank_InstrumentType", typeof(String)))/*6*/;
        DTCashBank.Columns.Add(new DataColumn("CashBank_InstrumentNumber", typeof(String)))/*7*/;
        DTCashBank.Columns.Add(new DataColumn("CashBank_InstrumentDate", typeof(DateTime)))/*8*/;
        DTCashBank.Columns.Add(new DataColumn("CashBank_AmountWithdrawl", typeof(Decimal)))/*9*/;
        DTCashBank.Columns.Add(new DataColumn("CashBank_AmountDeposit", typeof(Decimal)))/*10*/;
        DTCashBank.Columns.Add(new DataColumn("LineNarration", typeof(String)))/*11*/;
        DTCashBank.Columns.Add(new DataColumn("IssuingBank", typeof(String)))/*12*/;
        DTCashBank.Columns.Add(new DataColumn("CustomerBank", typeof(String)))/*13*/;
        DTCashBank.Columns.Add(new DataColumn("AuthLetterRef", typeof(String)))/*14*/;
        DTCashBank.Columns.Add(new DataColumn("SubAccount1", typeof(String)))/*15*/;
        DTCashBank.Columns.Add(new DataColumn("MainAccount1", typeof(String)))/*16*/;
        DTCashBank.Columns.Add(new DataColumn("InstType1", typeof(String)))/*17*/;
        DTCashBank.Columns.Add(new DataColumn("Payee1", typeof(String)))/*18*/;
        DTCashBank.Columns.Add(new DataColumn("Bank", typeof(String)))/*19*/;
        DTCashBank.Columns.Add(new DataColumn("WithDrawl", typeof(String)))/*20*/;
        DTCashBank.Columns.Add(new DataColumn("Receipt", typeof(String)))/*21*/;
        DTCashBank.Columns.Add(new DataColumn("DraftYes", typeof(String)))/*22*/;
        DTCashBank.Columns.Add(new DataColumn("Type", typeof(Char)))/*23*/;
        DTCashBank.Columns.Add(new DataColumn("Date", typeof(String)))/*24*/;
        DTCashBank.Columns.Add(new DataColumn("Segement", typeof(String)))/*25*/;
        DTCashBank.Columns.Add(new DataColumn("Branch", typeof(String)))/*26*/;
        DTCashBank.Columns.Add(new DataColumn("CashBankAccount", typeof(String)))/*27*/;
        DTCashBank.Columns.Add(new DataColumn("SettlementNo", typeof(String)))/*28*/;
        DTCashBank.Columns.Add(new DataColumn("SettlementType", typeof(String)))/*29*/;
        DTCashBank.Columns.Add(new DataColumn("Narration", typeof(String)))/*30*/;
        DTCashBank.Columns.Add(new DataColumn("UserID", typeof(String)))/*31*/;
        DTCashBank.Columns.Add(new DataColumn("BankValueDate", typeof(String)))/*32*/;
        DTCashBank.Columns.Add(new DataColumn("ValueDate", typeof(String)))/*33*/;

        #endregion
        //separates the bank id from the dropdown value
        string hiddenBank = ddlBankName.SelectedItem.Value;
        string[] bankParts = hiddenBank.Split('~');

        foreach (GridViewRow grdr in grdPayout.Rows)
        {
            Label lblClientId = (Label)grdr.FindControl("lblClientId");
            TextBox txtPayableAmnt = (TextBox)grdr.FindControl("txtPayableAmnt");
            CheckBox chkSelected = (CheckBox)grdr.FindControl("chkSelected");
            TextBox SetAutoId = (TextBox)grdr.FindControl("txtSettNoType_hidden");
            // Both parts come from the hidden "number~type" text set in grdPayout_RowDataBound. An
            // empty box gives two empty strings, while text without '~' throws when part 1 is
            // read.
            string SettNo = SetAutoId.Text == "" ? "" : SetAutoId.Text.Split('~')[0];
            string SettNoType = SetAutoId.Text == "" ? "" : SetAutoId.Text.Split('~')[1];
            // Only an exact "0" after trimming skips a checked row, so "0.00" still adds one.
            if (chkSelected.Checked && txtPayableAmnt.Text.ToString().Trim() != "0")
            {
                DataRow dr;
                dr = DTCashBank.NewRow();
                // cnt gives each added row a 1-based sequence in CashReportID, so the third
                // checked row gets 3.
                cnt = cnt + 1;
                dr[0] = cnt.ToString();//1
                dr[1] = "0";//PayeeAccountID
                dr[2] = "0";//CashBank_ID
                dr[3] = oconverter.ArrangeDate(Convert.ToDateTime(DtFor.Value.ToString()).ToShortDateString());
                dr[4] = MainAccountReferenceID.ToString().Trim();
                dr[5] = lblClientId.Text.ToString().Trim();//SubAccountID
                dr[6] = "0";//InstrumentType
                dr[7] = System.DBNull.Value;//InstrumentNo
                // The DataTable converts this date text to the DateTime column type, and the
                // payable text below to Decimal; text that cannot be converted throws.
                dr[8] = DtFor.Value.ToString();
                dr[9] = txtPayableAmnt.Text;
                dr[10] = "0.00";//Payout
                dr[11] = txtMainNarration.Text;//txtMainNarration
                dr[12] = "0";//IssuingBank
                dr[13] = "0";//CustomerBank
                dr[14] = "";//Auth Letter
                dr[15] = "";//SubAccount
                dr[16] = "";//Main Account
                dr[17] = "";//Instrument Type
                dr[18] = "";//Payee
                dr[19] = "";//Bank 
                dr[20] = "";//Withdrawal
                dr[21] = "";//Deposit
                dr[22] = "";//Draft
                // Type is the char 'P' on every row this routine builds.
                dr[23] = 'P';
                dr[24] = DtFor.Value.ToString();
                // Segment and user come from the session, not from the segment radios used when
                // screening.
                dr[25] = Session["usersegid"].ToString().Trim();
                dr[26] = "1";
                // The cash-bank account is the first '~' part of the selected bank value.
                dr[27] = bankParts[0].ToString().Trim();
                dr[28] = SettNo;
                dr[29] = SettNoType;
                dr[30] = txtLineNarration.Text;//txtLineNarration
                dr[31] = Session["userid"].ToString();
                dr[32] = "NA";
                dr[33] = "1900-01-01";
                DTCashBank.Rows.Add(dr);
            }
            


        }
        // With no rows checked, the XML of an empty table is still sent.
        string BuildxmlCashBank = oconverter.ConvertDataTableToXML(DTCashBank); ;
        using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {

            DataSet dts = new DataSet();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = myConnection;
            cmd.CommandText = "xmlCashBankInsertPayout";
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue("@cashBankData", BuildxmlCashBank);
            cmd.Parameters.AddWithValue("@createuser", Session["userid"].ToString());
            cmd.Parameters.AddWithValue("@finyear", HttpContext.Current.Session["LastFinYear"]);
            cmd.Parameters.AddWithValue("@compID", Session["LastCompany"].ToString());
            // The bank's display text goes as CashBankName, while its value part went into each
            // row's CashBankAccount.
            cmd.Parameters.AddWithValue("@CashBankName", ddlBankName.SelectedItem.Text);
            cmd.Parameters.AddWithValue("@TDate", Convert.ToDateTime(DtFor.Value));
            cmd.Parameters.AddWithValue("@BRS", "0");
            cmd.Parameters.AddWithValue("@Mode", ddlPaymentMode.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@Purpose", "Payout");

            // A timeout of 0 lets the command run with no time limit.
            cmd.CommandTimeout = 0;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            // Fill opens and closes myConnection itself, so no explicit Open is needed.
            da.Fill(dts);
            ScriptManager.RegisterStartupScript(this, this.GetType(), "JS", "fnRecord('4');", true);
        }
        
    }
    #endregion
}
