/*
 * Builds an F&O obligation statement from the ObligationStatementCOMM_Int stored procedure and
 * either streams it to the browser as PDF or Excel, or writes per-recipient PDFs, zips them and
 * queues them as emails. On every request Page_Load registers the client callback function, and on
 * first load it seeds the date editors and the segment hidden field; the selection callback turns
 * picked items into comma lists for the browser. The show, print and Excel buttons run procedure,
 * which calls ProcCommonSection and then Print, while the email button runs ProcCommonSection
 * before SendEmail, which calls CreateReport for each recipient. ProcCommonSection must come first
 * in every path, because it fills the shared ds field and the ViewState entries "dataset",
 * "VCompanyDetails" and "VCustomHeader" that the report code reads back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using CrystalDecisions.CrystalReports.Engine;
using System.Net.Mail;
using CrystalDecisions.Shared ;
using BusinessLogicLayer;
using System.Linq;
using ENXT;
public partial class ObligationStatementFO_Int : System.Web.UI.Page,ICallbackEventHandler
{
   
    /// <summary>
    /// Supplies the date edit format, the ArrangeDate2 date text used in titles and subjects, and
    /// the logo bytes through getLogoImage.
    /// </summary>
    Converter oconverter = new Converter();
    /// <summary>
    /// Built from the same DBConnectionDefault setting that ProcCommonSection and
    /// GetCompany_CustomHeader open directly and that Print and CreateReport split for the report
    /// logon.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Filled by ProcCommonSection, which calls Reset before each fill; SendEmail's per-client
    /// branch reads its first table directly, and Print replaces it with the copy kept in
    /// ViewState.
    /// </summary>
    DataSet ds = new DataSet();
    DataTable dtgroupcontactid = new DataTable();
    DataTable Distinctclient = new DataTable();
    ExcelFile objExcel = new ExcelFile();
    DataTable Distinctproduct = new DataTable();
    DataTable dtExport = new DataTable();
    /// <summary>
    /// Holds the reply built by RaiseCallbackEvent until GetCallbackResult returns it; a category
    /// outside the seven handled prefixes leaves it unset, so the reply is null because each
    /// request gets a new page object.
    /// </summary>
    string data;
    /// <summary>
    /// Reassigned to a new GenericMethod in date, fn_Segment and ProcCommonSection; SendEmail and
    /// CreateReport create their own local instances instead.
    /// </summary>
    GenericMethod oGenericMethod;
    /// <summary>
    /// One instance per request collects the email records added by CreateReport; SaveEmailXML is
    /// called on it at the end of every CreateReport call.
    /// </summary>
    GenericEmail genericEmail = new GenericEmail();

    int pageindex;
    protected void Page_Load(object sender, EventArgs e)
    {
        // With no user id in session the client SignOff script is registered, but the rest of
        // Page_Load still runs.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // Registers the client function CallServer(arg, context), which sends arg to
        // RaiseCallbackEvent and hands the reply to ReceiveServerData; it is registered on
        // postbacks too so the function exists after every render.
        string cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        string callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");
            // date sets HiddenField_Segment from the session first, and fn_Segment may then
            // overwrite it with every segment, so this order decides the final value.
            date();

            fn_Segment();  
        }
        ddldate.Focus();
    }
    #region Call Back
    /// <summary>
    /// The argument has the form "Category~item,item" and each item the form "text;id"; the reply
    /// is "Category~" followed by a comma list built from the text parts. Example:
    /// "Clients~C1-Smith;17,C2-Jones;18" gives "Clients~'C1','C2'", while "Group~G1;5,G2;6" gives
    /// "Group~G1,G2". The argument must contain '~' and every item must contain ';', because
    /// split[1] and field[1] are read and a missing part throws IndexOutOfRangeException.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string strArgument = eventArgument.ToString();
        string[] split = strArgument.Split('~');
        string[] NewRelationShipID = split[1].Split(',');
        string strSubGroups = "";
        string strSubGroupsId = "";
        for (int index = 0; index < NewRelationShipID.Length; index++)
        {
            // For every category except Clients and Broker, the text before ';' is kept unquoted.
            if (split[0] != "Clients" && split[0] != "Broker")
            {
                string[] field = NewRelationShipID[index].Split(';');
                if (strSubGroups == "")
                {
                    strSubGroups = field[0];
                    strSubGroupsId = field[0] + ";" + field[1];
                }
                else
                {
                    strSubGroups = strSubGroups + "," + field[0];
                    strSubGroupsId = strSubGroupsId + "," + field[0] + ";" + field[1];
                }
            }
            else
            {
                // For Clients and Broker only the text before the first '-' is kept, and it is
                // wrapped in single quotes.
                string[] field = NewRelationShipID[index].Split(';');
                string[] field1 = field[0].Split('-');
                if (strSubGroups == "")
                {
                    if (split[0] == "MAILEMPLOYEE")
                    {
                        strSubGroups = field1[0];
                    }
                    else
                    {
                        strSubGroups = "'" + field1[0] + "'";
                        strSubGroupsId = "'" + field1[0] + "';" + field[1];
                    }
                }
                else
                {
                    if (split[0] == "MAILEMPLOYEE")
                    {
                        strSubGroups = strSubGroups + "," + field1[0];
                    }
                    else
                    {
                        strSubGroups = strSubGroups + ",'" + field1[0] + "'";
                        strSubGroupsId = strSubGroupsId + ",'" + field1[0] + "';" + field[1];
                    }
                }
            }
        }

        // The reply repeats the category prefix so the client can tell which selection list the
        // values belong to.
        if (split[0] == "Clients")
        {
            data = "Clients~" + strSubGroups;
        }
        else if (split[0] == "Broker")
        {
            data = "Broker~" + strSubGroups;
        }
        else if (split[0] == "BranchGroup")
        {
            data = "BranchGroup~" + strSubGroups;
        }
        else if (split[0] == "Group")
        {
            data = "Group~" + strSubGroups;
        }
        else if (split[0] == "Branch")
        {
            data = "Branch~" + strSubGroups;
        }
        else if (split[0] == "MAILEMPLOYEE")
        {
            data = "MAILEMPLOYEE~" + strSubGroups;
        }
        else if (split[0] == "Segment")
        {
            data = "Segment~" + strSubGroups;
        }
    }

    string ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }
    #endregion Call Back

    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, so
    /// "O'Neil" becomes "O''Neil"; null is returned unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        if (value == null)
        {
            return value;
        }
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Keeps only the comma-separated parts that parse as a long and rejoins them with commas, so "
    /// 12, x,7" becomes "12,7". Input with no numeric part gives an empty string, and null is
    /// returned unchanged.
    /// </summary>
    private static string SqlIdList(string value)
    {
        if (value == null)
        {
            return value;
        }
        string result = string.Empty;
        foreach (string item in value.Split(','))
        {
            long id;
            if (long.TryParse(item.Trim(), out id))
            {
                result = result == string.Empty ? id.ToString() : result + "," + id.ToString();
            }
        }
        return result;
    }

    /// <summary>
    /// Gives all four date editors the converter's date format and today's database date, shows the
    /// exchange and segment name, and seeds the segment hidden field from the session.
    /// </summary>
    private void date()
    {
        oGenericMethod = new GenericMethod();
        dtfor.EditFormatString = oconverter.GetDateFormat("Date");
        dtfrom.EditFormatString = oconverter.GetDateFormat("Date");
        dtto.EditFormatString = oconverter.GetDateFormat("Date");

        // Formatting the database date with ToShortDateString and parsing it back drops the time
        // of day, which relies on both steps using the same culture.
        dtfor.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
        dtfrom.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
        dtto.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());

        dtColleterate.EditFormatString = oconverter.GetDateFormat("Date");

        dtColleterate.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());

        litSegmentMain.InnerText = oGenericMethod.GetExchangeName() + " [ " + oGenericMethod.GetSegmentName() + " ]";
        HiddenField_Segment.Value = Convert.ToString(Session["UserSegID"]);
    }
    /// <summary>
    /// With the all-segments radio checked, joins column 3 of every row from GetSegments for the
    /// last company into a comma list; otherwise it takes the UserSegId session value.
    /// Convert.ToString turns a missing session value into an empty string, so the hidden field is
    /// left unchanged only when the all-segments query returns no rows.
    /// </summary>
    private void fn_Segment()
    {
        string str = null;
        oGenericMethod = new GenericMethod();
        System.Data.DataTable dttab = new System.Data.DataTable();
        if (rdbSegmentAll.Checked)
        {
            dttab = oGenericMethod.GetSegments(Convert.ToString(Session["LastCompany"]));
            if (dttab.Rows.Count > 0)
            {
                for (int i = 0; i < dttab.Rows.Count; i++)
                {
                    if (str == null)
                    {
                        str = dttab.Rows[i][3].ToString();
                    }
                    else
                    {
                        str = str + "," + dttab.Rows[i][3].ToString();
                    }
                }
            }
        }
        else
        {
            str = Convert.ToString(Session["UserSegId"]);
        }
        if (str != null)
        {
            HiddenField_Segment.Value = str;
        }
    }
    /// <summary>
    /// Loads the group types only when group mode "1" is selected and no group has been picked yet.
    /// </summary>
    protected void btnhide_Click(object sender, EventArgs e)
    {
        if (ddlGroup.SelectedItem.Value.ToString() == "1" && HiddenField_Group.Value.ToString().Trim() == "")
        {
            BindGroup();
        }
    }

    /// <summary>
    /// Fills ddlgrouptype with the distinct gpm_Type values; in both branches the placeholder
    /// "Select GroupType" with value "0" ends up at index 0.
    /// </summary>
    public void BindGroup()
    {
        ddlgrouptype.Items.Clear();
        DataTable ds = oDBEngine.GetDataTable("tbl_master_groupmaster", "distinct gpm_Type", null);
       
        if (ds.Rows.Count > 0)
        {
            ddlgrouptype.DataSource = ds;
            ddlgrouptype.DataTextField = "gpm_Type";
            ddlgrouptype.DataValueField = "gpm_Type";            
            ddlgrouptype.DataBind();
            ddlgrouptype.Items.Insert(0, new ListItem("Select GroupType", "0"));
            ds.Dispose();
        }
        else
        {
            ddlgrouptype.Items.Insert(0, new ListItem("Select GroupType", "0"));
        }
    }
    private void fn_grpbranch()
    {
        if (ddlGroup.SelectedItem.Text == "Branch Group")
        {
            DataTable dt = new DataTable();
            string strgrp = null;
            if (rdbranchAll.Checked)
            {
                dt = oDBEngine.GetDataTable("tbl_master_branch", "branch_id", "branch_id in(" + Session["userbranchHierarchy"].ToString() + ") and branch_id in (select distinct branchgroupmembers_branchid from trans_branchgroupmembers)");
            }
            else
            {
                // SqlIdList drops any group id that is not numeric before the list is placed in
                // the query text.
                dt = oDBEngine.GetDataTable("tbl_master_branch", "branch_id", "branch_id in(" + Session["userbranchHierarchy"].ToString() + ") and branch_id in (select distinct branchgroupmembers_branchid from trans_branchgroupmembers where branchgroupmembers_branchgroupid in(" + SqlIdList(HiddenField_BranchGroup.Value) + "))");
            }
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (strgrp == null)
                    {
                        strgrp = dt.Rows[i][0].ToString();
                    }
                    else
                    {
                        strgrp = strgrp + "," + dt.Rows[i][0].ToString();
                    }
                }
            }
            if (strgrp != null)
            {
                HiddenField_Branch.Value = strgrp;
            }            
        }
    }
    protected void btnshow_Click(object sender, EventArgs e)
    {
        // The branch list has to be resolved before procedure reads HiddenField_Branch for the
        // stored procedure parameters.
        fn_grpbranch();      
        procedure();
    }
    #region Common Section
    /// <summary>
    /// Loads the company and header details into ViewState, then builds two parallel comma lists:
    /// the selected segment ids and, for each one, column 2 of the first GetCompanyDetail row. It
    /// passes these with the date, client or broker, and group filters to
    /// ObligationStatementCOMM_Int. When the first result table has rows, the DataSet is stored in
    /// ViewState["dataset"] and returned; otherwise it returns null.
    /// </summary>
    protected DataSet ProcCommonSection()
    {
        GetCompany_CustomHeader();
        oGenericMethod = new GenericMethod();
        string MasterSegment = string.Empty;
        string MasterSegmentCmp = string.Empty;
        if (rdbSegmentAll.Checked)
        {
            System.Data.DataTable MasterSegmentDt = oGenericMethod.GetSegments(Convert.ToString(Session["LastCompany"]));
            string MasterDtVal = string.Empty;

            foreach (DataRow dr in MasterSegmentDt.Rows)
            {
                // Column 2 of each segment row is the id passed to GetCompanyDetail; a segment
                // with no company detail row makes Rows[0] throw. Example: ids 4 and 7 with
                // details A and B give MasterSegmentCmp "4,7" and MasterSegment "A,B".
                MasterDtVal = dr[2].ToString();
                if (MasterSegment == string.Empty)
                {
                    MasterSegmentCmp = MasterDtVal;
                    MasterSegment = Convert.ToString(oGenericMethod.GetCompanyDetail(Convert.ToString(Session["LastCompany"]), MasterDtVal).Rows[0][2]);
                }
                else
                {
                    MasterSegmentCmp = MasterSegmentCmp + "," + MasterDtVal;
                    MasterSegment = MasterSegment + "," + Convert.ToString(oGenericMethod.GetCompanyDetail(Convert.ToString(Session["LastCompany"]), MasterDtVal).Rows[0][2]);
                }
            }
            if (MasterSegmentDt.Rows.Count > 1)
            {
                MasterSegment = MasterSegment.Substring(0, MasterSegment.Length);
                MasterSegmentCmp = MasterSegmentCmp.Substring(0, MasterSegmentCmp.Length);
            }
        }
        else
        {
            // The ids come from the hidden field here, and an empty field still gives one empty
            // item that is passed to GetCompanyDetail.
            string[] MasterDtVal = HiddenField_Segment.Value.Split(',');
            foreach (var stringValue in MasterDtVal)
            {
                if (MasterSegment == string.Empty)
                {
                    MasterSegmentCmp = stringValue;
                    MasterSegment = Convert.ToString(oGenericMethod.GetCompanyDetail(Convert.ToString(Session["LastCompany"]), stringValue).Rows[0][2]);
                }
                else
                {
                    MasterSegmentCmp = MasterSegmentCmp + "," + stringValue;
                    MasterSegment = MasterSegment + "," + Convert.ToString(oGenericMethod.GetCompanyDetail(Convert.ToString(Session["LastCompany"]), stringValue).Rows[0][2]);
                }
            }
            if (MasterDtVal.Length > 1)
            {
                MasterSegment = MasterSegment.Substring(0, MasterSegment.Length);
                MasterSegmentCmp = MasterSegmentCmp.Substring(0, MasterSegmentCmp.Length);
            }
        }



        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.CommandText = "[ObligationStatementCOMM_Int]";
                cmd.CommandType = CommandType.StoredProcedure;
                // Date mode "0" is a single date and sends the literal "NA" as @todate; any other
                // mode sends the from and to editors.
                if (ddldate.SelectedItem.Value.ToString() == "0")
                {
                    cmd.Parameters.AddWithValue("@fromdate", dtfor.Value);
                    cmd.Parameters.AddWithValue("@todate", "NA");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@fromdate", dtfrom.Value);
                    cmd.Parameters.AddWithValue("@todate", dtto.Value);
                }

                // View-by "2" sends broker "BO" and view-by "1" sends "NA"; any other value adds
                // neither @Broker nor @ClientsID. In both cases "ALL" replaces the id list when
                // the matching all-radio is checked.
                if (ddlviewby.SelectedItem.Value == "2")
                {
                    cmd.Parameters.AddWithValue("@Broker", "BO");
                    if (rdbbrokerall.Checked)
                    {
                        cmd.Parameters.AddWithValue("@ClientsID", "ALL");
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ClientsID", HiddenField_Broker.Value);
                    }
                }
                if (ddlviewby.SelectedItem.Value == "1")
                {
                    cmd.Parameters.AddWithValue("@Broker", "NA");
                    if (rdbClientALL.Checked)
                    {
                        cmd.Parameters.AddWithValue("@ClientsID", "ALL");
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ClientsID", HiddenField_Client.Value);
                    }
                }
                // The usersegid and ExchangeSegmentID session values must be integer text, or
                // Convert.ToInt32 throws before the query runs.
                cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
                cmd.Parameters.AddWithValue("@selectedsegment", MasterSegmentCmp);
                cmd.Parameters.AddWithValue("@MasterSegment", Convert.ToInt32(Session["ExchangeSegmentID"].ToString()));
                cmd.Parameters.AddWithValue("@SelectedMasterSeg", MasterSegment);
                cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());

                cmd.Parameters.AddWithValue("@Finyear", HttpContext.Current.Session["LastFinYear"]);

                // Group mode "0" sends BRANCH with the branch radio deciding "ALL", and mode "1"
                // sends the chosen group type text with HiddenField_Group. Any other mode also
                // sends BRANCH, but lets the group-type all-radio decide "ALL" and otherwise sends
                // the branch list.
                if (ddlGroup.SelectedItem.Value.ToString() == "0")
                {
                    cmd.Parameters.AddWithValue("@grptype", "BRANCH");
                    if (rdbranchAll.Checked)
                    {
                        cmd.Parameters.AddWithValue("@grpid", "ALL");
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@grpid", HiddenField_Branch.Value);
                    }
                }
                else if (ddlGroup.SelectedItem.Value.ToString() == "1")
                {
                    cmd.Parameters.AddWithValue("@grptype", ddlgrouptype.SelectedItem.Text.ToString().Trim());
                    if (rdddlgrouptypeAll.Checked)
                    {
                        cmd.Parameters.AddWithValue("@grpid", "ALL");
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@grpid", HiddenField_Group.Value);
                    }
                }
                else
                {
                    cmd.Parameters.AddWithValue("@grptype", "BRANCH");
                    if (rdddlgrouptypeAll.Checked)
                    {
                        cmd.Parameters.AddWithValue("@grpid", "ALL");
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@grpid", HiddenField_Branch.Value);
                    }
                }
                // @RESULTMODE is "Excel" when the Excel radio is checked and "PRINT" otherwise,
                // matching the export format Print later uses.
                cmd.Parameters.AddWithValue("@RESULTMODE", rbExcel.Checked == true ? "Excel" : "PRINT");

                cmd.Parameters.AddWithValue("@userbranchHierarchy", Session["userbranchHierarchy"].ToString());
                cmd.Parameters.AddWithValue("@ChkCollateralDeposit", ChkCollateralDeposit.Checked.ToString().Trim());
                cmd.Parameters.AddWithValue("@Header", txtHeader_hidden.Value);
                cmd.Parameters.AddWithValue("@Footer", txtFooter_hidden.Value);
                cmd.Parameters.AddWithValue("@colleteraldate", dtColleterate.Value);
                // ActiveCurrency holds '~'-separated text, and only the part before the first '~'
                // is sent.
                cmd.Parameters.AddWithValue("@ACurrency", Session["ActiveCurrency"].ToString().Split('~')[0]);
                cmd.Parameters.AddWithValue("@ShowSummary", chkShowSummary.Checked == true ? "1" : "0");
                cmd.Parameters.AddWithValue("@ConsiderConvertBalance", chkConvBal.Checked == true ? "1" : "0");

                SqlDataAdapter adap = new SqlDataAdapter();
                adap.SelectCommand = cmd;
                // A timeout of 0 lets the procedure run with no time limit.
                cmd.CommandTimeout = 0;
                // Reset clears the tables and schema from any earlier fill of this shared field,
                // so the result holds only this run's tables.
                ds.Reset();
                adap.Fill(ds);
                adap.Dispose();

                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Print and the email paths read the DataSet back from ViewState, so it is
                    // stored only when there is data to report.
                    this.ViewState["dataset"] = ds;
                    return ds;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                if (con != null)
                    con.Dispose();
            }
        }
    }
    #endregion
    #region Procedure
    /// <summary>
    /// Shows the client NORECORD message when ProcCommonSection finds no rows; otherwise it prints
    /// from the dataset just stored in ViewState.
    /// </summary>
    private void procedure()
    {
        if (ProcCommonSection() == null)
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "NORECORD3", "NORECORD(1);", true);
        }
        else
        {
            Print();
        }
    }
    #endregion
    protected void btnprint_Click(object sender, EventArgs e)
    {
        // Print and Excel run the same path, and Print chooses the export format from the rbExcel
        // radio.
        procedure();
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        procedure();
    }
    #region Print Section
    /// <summary>
    /// Reads the dataset stored by ProcCommonSection and adds an Image byte array column to its
    /// first table, then fills every row with the logo unless CHKLOGOPRINT is checked. It loads
    /// ObligationFoReport_Int.rpt, binds table 0 to the main report and tables 1 to 3 to three
    /// subreports, so the procedure must return at least four tables. It then sets the parameters
    /// and streams the result to the response.
    /// </summary>
    private void Print()
    {
        ds = (DataSet)this.ViewState["dataset"];
        ds.Tables[0].Columns.Add("Image", System.Type.GetType("System.Byte[]"));
        byte[] bytes = null;
        if (CHKLOGOPRINT.Checked == false)
        {
            // getLogoImage returns 1 when the logo file was read into bytes; any other value shows
            // a client alert and leaves the Image column empty.
            if (oconverter.getLogoImage(System.Web.HttpContext.Current.Server.MapPath("..\\images\\logo.bmp"), ref bytes) != 1)
            {
                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "logo", "alert('Logo not Found.');", true);
            }
            else
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ds.Tables[0].Rows[i]["Image"] = bytes;
                }
            }
        }
        ReportDocument crystalReport = new ReportDocument();
        try
        {
            // Writes the schema of the dataset, including the added Image column, to
            // foobligation_Int.xsd under the SaveCSVsql folder on every run.
            ds.WriteXmlSchema(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"] + "\\reports\\foobligation_Int.xsd");

            string constr = ConfigurationManager.AppSettings["DBConnectionDefault"];
            string[] strcon;
            strcon = constr.Split(';');

            string ReportFile = Server.MapPath("..\\management\\ObligationFoReport_Int.rpt");

            crystalReport.Load(ReportFile);

            // The connection string is split on ';', and the text after the first '=' of parts 3,
            // 4, 1 and 2 is passed as user name, password, server and database. This only works
            // when the setting lists server, database, user and password first, in that order.
            crystalReport.SetDatabaseLogon(strcon[2].Substring(strcon[2].IndexOf("=") + 1).Trim(), strcon[3].Substring(strcon[3].IndexOf("=") + 1).Trim(), strcon[0].Substring(strcon[0].IndexOf("=") + 1).Trim(), strcon[1].Substring(strcon[1].IndexOf("=") + 1).Trim(), false);
            crystalReport.SetDataSource(ds);
            // The subreport names must match those defined in the report file, or the indexer
            // throws.
            crystalReport.Subreports["CurrencyConversion"].SetDataSource(ds.Tables[1]);
            crystalReport.Subreports["OpenPosition"].SetDataSource(ds.Tables[2]);
            crystalReport.Subreports["OpenPositionTotal"].SetDataSource(ds.Tables[3]);

            if (ChkDISTRIBUTION.Checked)
            {
                crystalReport.SetParameterValue("@distribution", "CHK");
            }
            else
            {
                crystalReport.SetParameterValue("@distribution", "UNCHK");
            }
            if (chkBothPrint.Checked)
            {
                crystalReport.SetParameterValue("@bothsideprint", "CHK");
            }
            else
            {
                crystalReport.SetParameterValue("@bothsideprint", "UNCHK");
            }
            if (ddldate.SelectedItem.Value.ToString() == "0")
            {
                // The title becomes "F&O Obligation Statment " plus one date or a "from - to"
                // range; it is kept in ViewState and used as the download file name.
                this.ViewState["billprintdate"] = "F&O Obligation Statment " + oconverter.ArrangeDate2(dtfor.Value.ToString());
            }
            else
            {
                this.ViewState["billprintdate"] = "F&O Obligation Statment " + oconverter.ArrangeDate2(dtfrom.Value.ToString()) + " - " + oconverter.ArrangeDate2(dtto.Value.ToString());
            }
            DataTable dtVCompanyDetails = new DataTable();
            dtVCompanyDetails = (DataTable)this.ViewState["VCompanyDetails"];
            // Reads columns 0, 2, 3 and 4 of the first Get_CIN_Comlience_Grivinence row as CIN
            // number and compliance name, mobile and email; with no rows these parameters stay
            // unset.
            if (dtVCompanyDetails.Rows.Count > 0)
            {
                crystalReport.SetParameterValue("Comp_CINNo", Convert.ToString(dtVCompanyDetails.Rows[0][0]));
                crystalReport.SetParameterValue("Complience_Name", Convert.ToString(dtVCompanyDetails.Rows[0][2]));
                crystalReport.SetParameterValue("Complience_Mobile", Convert.ToString(dtVCompanyDetails.Rows[0][3]));
                crystalReport.SetParameterValue("Complience_Email", Convert.ToString(dtVCompanyDetails.Rows[0][4]));
            }
            DataTable dtCustomHeader = new DataTable();
            dtCustomHeader = (DataTable)this.ViewState["VCustomHeader"];
            if (dtCustomHeader.Rows.Count > 0)
            {
                crystalReport.SetParameterValue("Header", dtCustomHeader.Rows[0][0].ToString());
                crystalReport.SetParameterValue("Footer", dtCustomHeader.Rows[0][1].ToString());
            }
            if (rbExcel.Checked == true)
            {
                // The Excel file name adds DateTime.Now.Ticks to the title, while the PDF uses the
                // trimmed title alone; passing true sends the file as an attachment download.
                string FILE_NAME = this.ViewState["billprintdate"] + "_" + DateTime.Now.Ticks + ".xls";
                crystalReport.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.Excel, System.Web.HttpContext.Current.Response, true, FILE_NAME);
            }
            else
            {
                crystalReport.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, System.Web.HttpContext.Current.Response, true, this.ViewState["billprintdate"].ToString().Trim());
            }
        }
        finally
        {
            // The finally block closes and disposes the report even when loading or exporting
            // throws.
            crystalReport.Close();
            crystalReport.Dispose();
        }
    }

    #endregion

    /// <summary>
    /// Runs two stored procedures and keeps their results in ViewState as "VCompanyDetails" and
    /// "VCustomHeader" so that Print and CreateReport can set the company and header or footer
    /// parameters. It is called from ProcCommonSection, so both entries exist before any report is
    /// built.
    /// </summary>
    private void GetCompany_CustomHeader()
    {
        DataTable dt = new DataTable();

        using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand sqlCmd = new SqlCommand("Get_CIN_Comlience_Grivinence", sqlCon);
            sqlCmd.CommandType = CommandType.StoredProcedure;

            sqlCmd.Parameters.AddWithValue("@Companyid", HttpContext.Current.Session["LastCompany"].ToString());
            // Sends an empty @Segment and passes the user's segment as @OtherSegment instead.
            sqlCmd.Parameters.AddWithValue("@Segment", "");
            sqlCmd.Parameters.AddWithValue("@CompRequired", "Y");

            sqlCmd.Parameters.AddWithValue("@OtherSegment", Session["usersegid"].ToString());

            sqlCmd.CommandTimeout = 0;
            SqlDataAdapter sqlComd = new SqlDataAdapter();
            sqlComd.SelectCommand = sqlCmd;
            sqlComd.Fill(dt);
            this.ViewState["VCompanyDetails"] = dt;
        }
        DataTable dt1 = new DataTable();

        using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand sqlCmd = new SqlCommand("Custom_Header_Footer", sqlCon);
            sqlCmd.CommandType = CommandType.StoredProcedure;
            // An empty visible header or footer box sends "NA"; otherwise the id from the matching
            // hidden field is sent.
            if (txtHeader.Text.ToString().Trim() == "")
            {
                sqlCmd.Parameters.AddWithValue("@HeaderId", "NA");
            }
            else
            {
                sqlCmd.Parameters.AddWithValue("@HeaderId", txtHeader_hidden.Value.ToString().Trim());
            }
            if (txtFooter.Text.ToString().Trim() == "")
            {
                sqlCmd.Parameters.AddWithValue("@FooterId", "NA");
            }
            else
            {
                sqlCmd.Parameters.AddWithValue("@FooterId", txtFooter_hidden.Value.ToString().Trim());
            }

            sqlCmd.CommandTimeout = 0;
            SqlDataAdapter sqlComd = new SqlDataAdapter();
            sqlComd.SelectCommand = sqlCmd;
            sqlComd.Fill(dt1);
            this.ViewState["VCustomHeader"] = dt1;
        }
    }

    protected void btnSendEmail_Click(object sender, EventArgs e)
    {
        // ProcCommonSection runs first so ds and the ViewState entries are filled before SendEmail
        // reads them; with no data only an alert is shown.
        if (ProcCommonSection() != null)
        {
            SendEmail();
        }
        else
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JS", "<script language='JavaScript'>alert('No Data Found!!!');Page_Load();</script>");
        }
    }

    /// <summary>
    /// Prepares the temporary ZipFile folder, builds the subject from the exchange name and the
    /// date or date range, then picks recipients by ddloptionformail. Option "1" covers group or
    /// branch contacts, "2" a single chosen contact, and "0" every customer in the dataset, and
    /// each recipient goes through CreateReport, which writes, zips and queues the PDF.
    /// </summary>
    private void SendEmail()
    {
        GenericMethod oGenericMethod = new GenericMethod();
        DataTable dt = new DataTable();
        string TempPath = HttpContext.Current.Server.MapPath("..\\Documents\\TempPdfLocation\\ZipFile\\");

        oGenericMethod.IsDirectoryExist("..\\Documents\\TempPdfLocation\\ZipFile\\", true);
        // Delete_DirectoryFiles is called only when IsDirectoryEmpty reports the folder is not
        // empty.
        if (oGenericMethod.IsDirectoryEmpty(TempPath) == false)
        {
            oGenericMethod.Delete_DirectoryFiles("..\\Documents\\TempPdfLocation\\ZipFile\\");
        }

        string ExportPath = string.Empty;
        string ExportPathAttach = string.Empty;
        string ContactID = string.Empty;
        string CustomerId = string.Empty;
        string MailSubject = oGenericMethod.GetExchangeName();
        // Example subject: "Obligation Cum Margin Statement [exchange] For : " followed by one
        // date or "from - to".
        string EmailSubject = "Obligation Cum Margin Statement [" + MailSubject + "] For : ";

        if (ddldate.SelectedItem.Value.ToString() == "0")
        {
            EmailSubject = EmailSubject + oconverter.ArrangeDate2(dtfor.Value.ToString());
        }
        else
        {
            EmailSubject = EmailSubject + oconverter.ArrangeDate2(dtfrom.Value.ToString()) + " - " + oconverter.ArrangeDate2(dtto.Value.ToString());
        }

        if (ddloptionformail.SelectedValue == "1")
        {
            DataSet dsgroup = new DataSet();
            string GroupType = ddlGroup.SelectedItem.Text;
            string GroupTypeValue = string.Empty;
            string GrpTyp_Val_Type = string.Empty;

            // For groups the selector is "ALL~type" or "Spec~type~id", where the id is the part of
            // HiddenField_Group before its first '~'.
            if (GroupType == "Group")
            {
                GroupTypeValue = ddlgrouptype.SelectedItem.Text;
                if (GroupTypeValue != string.Empty)
                {
                    if (rdddlgrouptypeAll.Checked)
                    {
                        GrpTyp_Val_Type = "ALL~" + GroupTypeValue;
                    }
                    else
                    {
                        GrpTyp_Val_Type = "Spec~" + GroupTypeValue + "~" + HiddenField_Group.Value.Split('~')[0];
                    }
                }

                // When no selector was built, only an alert is registered and dt stays the empty
                // table, so the loop below does nothing.
                if (GrpTyp_Val_Type == string.Empty)
                {
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JS", "<script language='JavaScript'>alert('InValid Group Selection.Please Select Group Properly!!!');Page_Load();</script>");
                }
                else
                {
                    dt = oGenericMethod.CallGeneric_StoreProcedure(GroupType, GrpTyp_Val_Type);
                }

                if (dt.Rows.Count > 0)
                {
                    // Each group row with an email address runs GetReportData, which calls the
                    // stored procedure again, and CreateReport then keeps only the rows whose
                    // GRPID equals the group's gpm_id.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[i]["gpm_emailid"])))
                        {
                            dsgroup = new DataSet();
                            dsgroup = GetReportData();
                            if (dsgroup != null)
                            {
                                CustomerId = Convert.ToString(dt.Rows[i]["gpm_code"]);
                                ContactID = Convert.ToString(dt.Rows[i]["gpm_id"]);
                                // Attachment names follow
                                // ObligationCumMargin_segment_user_code_ticks.pdf, and the tick
                                // count keeps names apart within one run.
                                ExportPathAttach = "ObligationCumMargin_" + Session["usersegid"] + "_" + Session["userid"] + "_" + CustomerId + "_" + DateTime.Now.Ticks + ".pdf";
                                ExportPath = TempPath + ExportPathAttach;
                                CreateReport("GRPID", dsgroup, ExportPath, ExportPathAttach, Convert.ToString(dt.Rows[i]["gpm_emailid"]), ContactID, Convert.ToString(dt.Rows[i]["gpm_description"]), ContactID, EmailSubject);
                            }
                        }
                    }
                }
            }
            else if (GroupType == "Branch")
            {
                // For branches the selector is "ALL~" or "Spec~" plus the part of
                // HiddenField_Branch before its first '~'.
                if (rdbranchAll.Checked)
                {
                    GrpTyp_Val_Type = "ALL~";
                }
                else
                {
                    GrpTyp_Val_Type = "Spec~" + HiddenField_Branch.Value.Split('~')[0];
                }
                if (GrpTyp_Val_Type == string.Empty)
                {
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JS", "<script language='JavaScript'>alert('InValid Branch Selection.Please Select Branch Properly!!!');Page_Load();</script>");
                }
                else
                {
                    dt = oGenericMethod.CallGeneric_StoreProcedure(GroupType, GrpTyp_Val_Type);
                }

                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Each branch with a contact email gets a report filtered on CntBranchID
                        // equal to its branch_id.
                        if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[i]["branch_cpEmail"])))
                        {
                            DataSet dsGenDetail = new DataSet();
                            dsGenDetail = GetReportData();
                            CustomerId = Convert.ToString(dt.Rows[i]["branch_code"]);
                            ContactID = Convert.ToString(dt.Rows[i]["branch_id"]);
                            ExportPathAttach = "ObligationCumMargin_" + Session["usersegid"] + "_" + Session["userid"] + "_" + CustomerId.Trim() + "_" + DateTime.Now.Ticks + ".pdf";
                            ExportPath = TempPath + ExportPathAttach;
                            CreateReport("CntBranchID", dsGenDetail, ExportPath, ExportPathAttach, Convert.ToString(dt.Rows[i]["branch_cpEmail"]), ContactID, Convert.ToString(dt.Rows[i]["branch_description"]), ContactID, EmailSubject);
                        }
                    }
                }
            }
        }
        else if (ddloptionformail.SelectedValue == "2")
        {
            // Option "2" sends the whole stored dataset, using an empty filter, to the contact id
            // held in HiddenField_emmail. The internal id and display name come from the logged-in
            // user's contact record, while the address comes from the chosen contact.
            ExportPathAttach = "ObligationCumMargin_" + Session["usersegid"] + "_" + Session["userid"] + "_" + Convert.ToString(Session["userid"]).Trim() + "_" + DateTime.Now.Ticks + ".pdf";
            ExportPath = TempPath + ExportPathAttach;
            String[,] cnt_id = oDBEngine.GetFieldValue("tbl_master_user", "user_contactid ", "user_id='" + Convert.ToString(Session["userid"]).Trim() + "'", 1);
            String[,] email = oDBEngine.GetFieldValue("tbl_master_email", "eml_email,eml_cntId ", "isnull(eml_status,'Y')<>'N' and eml_cntId='" + SqlText(HiddenField_emmail.Value) + "'", 2);
            // The email is skipped when the first returned cell is empty or "n".
            if (email[0, 0] != "" && email[0, 0] != "n")
            {

                String[,] userName = oDBEngine.GetFieldValue("tbl_master_Contact", "Ltrim(Rtrim(isnull(cnt_firstName,'')))+' '+Ltrim(Rtrim(isnull(cnt_middleName,'')))+' '+ Ltrim(Rtrim(isnull(cnt_lastName,''))) ", "Cnt_InternalID='" + cnt_id[0, 0] + "'", 1);
                CreateReport(string.Empty, (DataSet)this.ViewState["dataset"], ExportPath, ExportPathAttach, email[0, 0], cnt_id[0, 0], userName[0, 0], cnt_id[0, 0], EmailSubject);
            }
        }
        else if (ddloptionformail.SelectedValue == "0")
        {
            string ClientsCode = string.Empty;
            DataTable dtClients = new DataTable();

            // Option "0" takes the distinct CUSTOMERID values from the first table of the dataset
            // filled in this request and handles each customer in turn.
            DataView dtClientsview = new DataView(ds.Tables[0]);
            DataTable dtViewCustomerId = dtClientsview.ToTable(true, "CUSTOMERID");

            hdnEmailNotFound.Value = string.Empty;            

            for (int i = 0; i < dtViewCustomerId.Rows.Count; i++)
            {
                ClientsCode = dtViewCustomerId.Rows[i]["CUSTOMERID"].ToString();
                // The contact's trimmed cnt_ucc is used in the file name and the not-found list,
                // and a customer with no contact row makes Rows[0] throw.
                dtClients = oDBEngine.GetDataTable("tbl_master_contact ", "ltrim(rtrim(cnt_ucc))", "cnt_internalid='" + ClientsCode + "'");
                CustomerId = Convert.ToString(dtClients.Rows[0][0]);
                ExportPathAttach = "ObligationCumMargin_" + Session["usersegid"] + "_" + Session["userid"] + "_" + CustomerId.Trim() + "_" + DateTime.Now.Ticks + ".pdf";                
                ExportPath = TempPath + ExportPathAttach;

                String[,] email;
                email = oDBEngine.GetFieldValue("tbl_master_email", "eml_email,eml_cntId,eml_ccemail ", "isnull(eml_status,'Y')<>'N' and eml_cntId='" + ClientsCode + "'", 3);                
                if (email[0, 0] != "" && email[0, 0] != "n")
                {
                    string RecipientEmailId = email[0, 0];
                    // A non-empty third column, the cc address, is appended after a comma, so
                    // CreateReport queues one email for each address.
                    if (email[0, 2] != null && email[0, 2] != "")
                    {
                        RecipientEmailId = RecipientEmailId + "," + email[0, 2];
                    }
                    String[,] userName = oDBEngine.GetFieldValue("tbl_master_Contact", "Ltrim(Rtrim(isnull(cnt_firstName,'')))+' '+Ltrim(Rtrim(isnull(cnt_middleName,'')))+' '+ Ltrim(Rtrim(isnull(cnt_lastName,''))) ", "Cnt_InternalID='" + ClientsCode + "'", 1);
                    CreateReport("CUSTOMERID", (DataSet)this.ViewState["dataset"], ExportPath, ExportPathAttach, RecipientEmailId, ClientsCode, userName[0, 0], ClientsCode, EmailSubject);
                }
                else
                {
                    // Customers without an active email are collected as a comma list in
                    // hdnEmailNotFound, and the client EmailNotFound script is registered once
                    // after the loop.
                    if (hdnEmailNotFound.Value == string.Empty)
                    {
                        hdnEmailNotFound.Value = CustomerId;
                    }
                    else
                    {
                        hdnEmailNotFound.Value = hdnEmailNotFound.Value + "," + CustomerId;
                    }
                }
                
            }
            if (hdnEmailNotFound.Value != string.Empty)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Email", "<script language='javascript'>EmailNotFound();</script>");
            }
        }
    }

    /// <summary>
    /// Calls ProcCommonSection again and prepares its result the way Print does: it adds the Image
    /// column and fills every row with the logo unless CHKLOGOPRINT is checked. It returns null
    /// when there are no rows.
    /// </summary>
    private DataSet GetReportData()
    {
        DataSet DsgenLedDet = new DataSet();
        DsgenLedDet = ProcCommonSection();
        byte[] bytes = null;

        if (DsgenLedDet != null && DsgenLedDet.Tables.Count > 0 && DsgenLedDet.Tables[0].Rows.Count > 0)
        {
            DsgenLedDet.Tables[0].Columns.Add("Image", System.Type.GetType("System.Byte[]"));
            if (CHKLOGOPRINT.Checked == false)
            {
                if (oconverter.getLogoImage(System.Web.HttpContext.Current.Server.MapPath("..\\images\\logo.bmp"), ref bytes) != 1)
                {
                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "logo", "alert('Logo not Found.');", true);
                }
                else
                {
                    for (int i = 0; i < DsgenLedDet.Tables[0].Rows.Count; i++)
                    {
                        DsgenLedDet.Tables[0].Rows[i]["Image"] = bytes;
                    }
                }
            }
            return DsgenLedDet;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Loads the same report and binds a dataset made of a schema clone of table 0 that holds only
    /// the rows where column WhichFilter equals KeyVal, or every row when WhichFilter is empty,
    /// plus full copies of tables 1 to 3. It exports that dataset to PDFPath, zips the file, and
    /// adds one email record per comma-separated address to the shared genericEmail. It then saves
    /// the records and registers a success or failure alert.
    /// </summary>
    private void CreateReport(string WhichFilter, DataSet ds, string PDFPath, string FileName, string RecipientEmailID, string InternalID, string RecipientName, string KeyVal, string EmailSubject)
    {
        DataView dvWhichCustomer = new DataView(ds.Tables[0]);
        GenericMethod oGenericMethod = new GenericMethod();

        string fileName = string.Empty;
        string zipfilName = string.Empty;
        int CNT = 0;

        ReportDocument crystalReport = new ReportDocument();

        ds.WriteXmlSchema(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"] + "\\reports\\foobligation_Int.xsd");

        string constr = ConfigurationManager.AppSettings["DBConnectionDefault"];
        string[] strcon;
        strcon = constr.Split(';');

        string ReportFile = Server.MapPath("..\\management\\ObligationFoReport_Int.rpt");

        crystalReport.Load(ReportFile);

        crystalReport.SetDatabaseLogon(strcon[2].Substring(strcon[2].IndexOf("=") + 1).Trim(), strcon[3].Substring(strcon[3].IndexOf("=") + 1).Trim(), strcon[0].Substring(strcon[0].IndexOf("=") + 1).Trim(), strcon[1].Substring(strcon[1].IndexOf("=") + 1).Trim(), false);
        // This first binding to the full dataset is replaced below by the filtered dataset when
        // matching rows exist.
        crystalReport.SetDataSource(ds);
        crystalReport.Subreports["CurrencyConversion"].SetDataSource(ds.Tables[1]);
        crystalReport.Subreports["OpenPosition"].SetDataSource(ds.Tables[2]);
        crystalReport.Subreports["OpenPositionTotal"].SetDataSource(ds.Tables[3]);

        DataRow[] foundRow = null;
        if (WhichFilter == string.Empty)
        {
            foundRow = ds.Tables[0].Select();
        }
        else
        {
            // Example: WhichFilter "CUSTOMERID" and KeyVal "C001" give the filter expression
            // "CUSTOMERID='C001'".
            foundRow = ds.Tables[0].Select(WhichFilter + "='" + KeyVal + "'");
        }

        if (foundRow.GetLength(0) > 0)
        {
            DataSet dsvcustomerdetail2 = new DataSet();
            // Clone copies only the schema, so ImportRow adds just the matching rows, while the
            // three subreport tables are copied whole and keep every row.
            DataTable dtvcustomer2 = ds.Tables[0].Clone();
            dsvcustomerdetail2.Tables.Add(dtvcustomer2);

            DataTable dtNewLedgerClosing = ds.Tables[1].Copy();
            dsvcustomerdetail2.Tables.Add(dtNewLedgerClosing);


            DataTable dtopenposition = ds.Tables[2].Copy();
            dsvcustomerdetail2.Tables.Add(dtopenposition);

            DataTable dtopenpositiontotal = ds.Tables[3].Copy();
            dsvcustomerdetail2.Tables.Add(dtopenpositiontotal);

            foreach (DataRow row in foundRow)
            {
                dsvcustomerdetail2.Tables[0].ImportRow(row);
            }

            if (dsvcustomerdetail2.Tables.Count > 0 && dsvcustomerdetail2.Tables[0].Rows.Count > 0)
            {
                crystalReport.SetDataSource(dsvcustomerdetail2);
                crystalReport.Subreports["CurrencyConversion"].SetDataSource(dsvcustomerdetail2.Tables[1]);
                crystalReport.Subreports["OpenPosition"].SetDataSource(dsvcustomerdetail2.Tables[2]);
                crystalReport.Subreports["OpenPositionTotal"].SetDataSource(dsvcustomerdetail2.Tables[3]);

                if (ChkDISTRIBUTION.Checked)
                {
                    crystalReport.SetParameterValue("@distribution", "CHK");
                }
                else
                {
                    crystalReport.SetParameterValue("@distribution", "UNCHK");
                }
                if (chkBothPrint.Checked)
                {
                    crystalReport.SetParameterValue("@bothsideprint", "CHK");
                }
                else
                {
                    crystalReport.SetParameterValue("@bothsideprint", "UNCHK");
                }
                if (ddldate.SelectedItem.Value.ToString() == "0")
                {
                    this.ViewState["billprintdate"] = "F&O Obligation Statment " + oconverter.ArrangeDate2(dtfor.Value.ToString());
                }
                else
                {
                    this.ViewState["billprintdate"] = "F&O Obligation Statment " + oconverter.ArrangeDate2(dtfrom.Value.ToString()) + " - " + oconverter.ArrangeDate2(dtto.Value.ToString());
                }
                DataTable dtVCompanyDetails = new DataTable();
                dtVCompanyDetails = (DataTable)this.ViewState["VCompanyDetails"];
                if (dtVCompanyDetails.Rows.Count > 0)
                {
                    crystalReport.SetParameterValue("Comp_CINNo", Convert.ToString(dtVCompanyDetails.Rows[0][0]));
                    crystalReport.SetParameterValue("Complience_Name", Convert.ToString(dtVCompanyDetails.Rows[0][2]));
                    crystalReport.SetParameterValue("Complience_Mobile", Convert.ToString(dtVCompanyDetails.Rows[0][3]));
                    crystalReport.SetParameterValue("Complience_Email", Convert.ToString(dtVCompanyDetails.Rows[0][4]));
                }
                DataTable dtCustomHeader = new DataTable();
                dtCustomHeader = (DataTable)this.ViewState["VCustomHeader"];
                if (dtCustomHeader.Rows.Count > 0)
                {
                    crystalReport.SetParameterValue("Header", dtCustomHeader.Rows[0][0].ToString());
                    crystalReport.SetParameterValue("Footer", dtCustomHeader.Rows[0][1].ToString());
                }

                crystalReport.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, PDFPath);
                GenericEmail oGenericEmail = genericEmail;
                // The zip base name is the file name up to its first '.', which for the generated
                // names is the PDF name without ".pdf".
                fileName = FileName.Split('.')[0];
                oGenericMethod.ZipFiles("..\\Documents\\TempPdfLocation\\ZipFile\\", fileName, fileName, false, "pdf");
                zipfilName = "Documents\\TempPdfLocation\\" + fileName + ".zip";

                if (RecipientEmailID.Split(',').Length > 1)
                {
                    foreach (string MailId in RecipientEmailID.Split(','))
                    {
                        oGenericEmail.CreateEmailXML(InternalID, Convert.ToString(++CNT), EmailSubject, "Y", new string[1] { zipfilName }, true, "", "../management/ObligationStatementFO_Int.aspx", MailId, RecipientName);
                    }
                }
                else
                {
                    oGenericEmail.CreateEmailXML(InternalID, Convert.ToString(++CNT), EmailSubject, "Y", new string[1] { zipfilName }, true, "", "../management/ObligationStatementFO_Int.aspx", RecipientEmailID, RecipientName);
                }

            }
        }

        crystalReport.Close();
        crystalReport.Dispose();
        System.GC.Collect();
        // SaveEmailXML runs after every call, even when no rows matched. Because
        // RegisterStartupScript registers only once per type and key, only the first alert
        // registered under "JS" in a request is shown.
        string dataStatus = genericEmail.SaveEmailXML();
        if (dataStatus == "Success")
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JS", "<script language='JavaScript'>alert('Email Created Successfully!!!');Page_Load();</script>");
        }
        else
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JS", "<script language='JavaScript'>alert('Email Creation Failed!!!');Page_Load();</script>");
        }
    }

}
