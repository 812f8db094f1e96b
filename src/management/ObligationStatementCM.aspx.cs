using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using EntityLayer.CommonELS;
using BusinessLogicLayer;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;
using CrystalDecisions.CrystalReports.Engine;

public partial class management_ObligationStatementCM : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Database helper built from the DBConnectionDefault app setting. It serves the page-access
    /// check, the settlement and SEBI fee lookups, the ledger access query and SendReport. The
    /// stored-procedure calls open their own SqlConnection from the same setting instead.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Formatting helper. Every number and date written into the HTML, the PDF data and the email
    /// subjects goes through one of its methods, and it also loads the logo image used for
    /// printing.
    /// </summary>
    Converter oconverter = new Converter();
    /// <summary>
    /// Client list from Sp_ObligationStatementCMCLIENT, one row per client with Name and
    /// CustomerTrades_CustomerID. It is saved in ViewState after a successful fill and restored in
    /// Page_Load on postbacks; the navigation buttons and LinkButton1_Click depend on that. On a
    /// request without that ViewState entry it stays an empty table.
    /// </summary>
    DataTable dtClients = new DataTable();
    /// <summary>
    /// Shared result set for the detail procedures. procedure, procedureEmail, procedurefromLedger
    /// and bind_Print each Reset and refill it, so only the latest call's tables exist. HtmlDisplay
    /// and HtmlDisplayEmail read Tables[0] to Tables[3] by position.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Holds the last HTML built by HtmlDisplay or HtmlDisplayEmail in this request. The email
    /// loops read it right after procedureEmail and use it as the message body. It is not kept
    /// between requests.
    /// </summary>
    string EmailTbl = "";
    /// <summary>
    /// Points to the same DataTable object as dtClients (not a copy) whenever that table is filled
    /// for display or restored from ViewState. LinkButton1_Click therefore iterates the list
    /// currently on screen.
    /// </summary>
    DataTable ClientTableEmail = new DataTable();

    /// <summary>
    /// Runs before controls are built. It passes the full request URL, query string included, to
    /// Call_CheckPageaccessebility. It then calls PageInitializer twice with the same one-element
    /// array, first for AppearanceForAll and then for AppearanceForPermission.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        GenericMethod gn = new GenericMethod();
        String filename = HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(filename);
        String[] PageAccessRights = new string[1];
        gn.PageInitializer(GenericMethod.WhichCall.AppearanceForAll, PageAccessRights);
        gn.PageInitializer(GenericMethod.WhichCall.AppearanceForPermission, PageAccessRights);
    }

    /// <summary>
    /// Used for Pagging
    /// </summary>
    public int CurrentPage
    {
        // Zero-based index into dtClients of the client shown on screen, kept in ViewState so it
        // survives postbacks. It reads 0 when nothing has been stored. The stored text is parsed
        // with Convert.ToInt16, so the value must fit in -32768..32767 or the read throws.
        get
        {
            object obj = this.ViewState["CurrentPage"];
            if (obj == null)
                return 0;
            else
                return Convert.ToInt16(ViewState["CurrentPage"].ToString());
        }
        // Set to 0 after each fresh client fill and moved by the four navigation handlers.
        // bind_ClientDetails uses it directly as a row index, so it must stay between 0 and
        // LastPage.
        set
        {
            this.ViewState["CurrentPage"] = value;
        }
    }

    /// <summary>
    /// Index of the last row of dtClients, that is, row count minus one: 5 clients give 4 and a
    /// single client gives 0. It is also ViewState-backed, read through Convert.ToInt16, and 0 when
    /// unset.
    /// </summary>
    public int LastPage
    {
        get
        {
            object obj = this.ViewState["LastPage"];
            if (obj == null)
                return 0;
            else
                return Convert.ToInt16(ViewState["LastPage"].ToString());
        }
        // Assigned only in displayCMClient. ShowHidePreviousNext_of_Clients hides the navigation
        // buttons whenever this value is 0 or -1.
        set
        {
            this.ViewState["LastPage"] = value;
        }
    }

    /// <summary>
    /// Entry point for every request, and the order of its steps matters. The session check can end
    /// processing, the client list is restored before any button handler runs, and the SEBI fee
    /// flag is computed before any display code reads ViewState["SEBIFEE"].
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a logged-in user, only the SignOff client script is registered and the method
        // returns, so nothing below runs for this request.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }
        // Restores the list saved by displayCMClient, so paging and emailing work on postbacks
        // without querying again. ClientTableEmail is pointed at the same table.
        if (IsPostBack && ViewState["dtClients"] != null)
        {
            dtClients = (DataTable)ViewState["dtClients"];
            ClientTableEmail = dtClients;
        }
        // Recomputed on every request from the date currently in dtfor. On a first request it runs
        // before date() or procedurefromLedger set that editor. procedurefromLedger calls it again
        // once the settlement date is known.
        SEBIFEE();
        if (!IsPostBack)
        {
            // A date query string means the page was opened from a ledger for one client. The
            // detail is loaded straight from the query-string values, and the search-form setup
            // below is skipped.
            if (Request.QueryString["date"] != null)
            {
                procedurefromLedger();
            }
            else
            {
                // Normal first load. The date editor is defaulted to the start date of the
                // session's last settlement, the client search box is wired to the CallAjax lookup
                // on key-up, and the client-side Page_Load script is run.
                date();
                txtClient.Attributes.Add("onkeyup", "CallAjax(this,'SearchForTradeRegister',event)");
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");
            }
        }
    }

    /// <summary>
    /// Sets the editor's display format from the converter, then looks up the settlement named by
    /// Session["LastSettNo"] in the session's exchange segment. That value is split into a
    /// seven-character settlement number (characters 0-6) and a one-character type suffix
    /// (character 7). A value shorter than eight characters makes Substring throw.
    /// </summary>
    private void date()
    {
        dtfor.EditFormatString = (oconverter.GetDateFormat("Date"));
        string[,] result;
        result = oDBEngine.GetFieldValue("Master_Settlements", "cast(Settlements_StartDateTime as varchar)", "settlements_Number='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and settlements_TypeSuffix='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and Settlements_ExchangeSegmentID='" + HttpContext.Current.Session["ExchangeSegmentID"] + "'", 1);
        // GetFieldValue puts the text n in the first cell when nothing matched, and in that case
        // the editor keeps its previous value. Otherwise the datetime, cast to varchar by SQL, is
        // split on commas and the first piece is parsed back with Convert.ToDateTime.
        if (result[0, 0] != "n")
        {
            string[] arr = result[0, 0].ToString().Split(',');
            dtfor.Value = Convert.ToDateTime(arr[0]);
        }
    }

    /// <summary>
    /// Screen mode only: with rbScreen selected, it loads the client list and shows the first
    /// client. displayCMClient reads the same radio button to choose between screen output and
    /// printing.
    /// </summary>
    protected void btnScreen_Click(object sender, EventArgs e)
    {
        if (rbScreen.Checked)
        {
            displayCMClient();
        }
    }

    private void SEBIFEE()
    {
        // Both ends of the range are cut to the day through CONVERT style 106 and then cast back
        // to datetime, so any time on the first or last day still matches. A null sebifee_DateTo
        // is replaced by a far-future literal, so open-ended rows match. The segment comes from
        // the SegID query string when present, otherwise from Session["usersegid"], and either
        // must parse as an integer.
        DataTable dtSEBI = oDBEngine.GetDataTable("config_sebifee", "distinct sebifee_id", "cast('" + dtfor.Value + "' as datetime) between cast(CONVERT(VARCHAR(11),sebifee_DateFrom,106) as datetime) and cast(CONVERT(VARCHAR(11),isnull(sebifee_DateTo,'2100-01-01 00:00:00.000'),106) as datetime) and sebifee_ExchangeSegmentID='" + Convert.ToInt32(Request.QueryString["SegID"] ?? Session["usersegid"].ToString()) + "' and sebifee_CompanyID='" + Session["LastCompany"].ToString() + "' and sebifee_Applicablefor not in('None','NA')");
        if (dtSEBI.Rows.Count > 0)
        {
            ViewState["SEBIFEE"] = "YES";
        }
        else
        {
            ViewState["SEBIFEE"] = "NO";
        }
    }

    /// <summary>
    /// Loads the client list for the chosen date and settlement through
    /// Sp_ObligationStatementCMCLIENT, limited by the user's branch hierarchy and optionally by one
    /// selected client. It then either shows the first client on screen or prints all of them,
    /// depending on rbScreen.
    /// </summary>
    private void displayCMClient()
    {

        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {

            SqlCommand sqlcmd = new SqlCommand();
            sqlcmd.Connection = con;
            sqlcmd.CommandText = "[Sp_ObligationStatementCMCLIENT]";
            sqlcmd.CommandType = CommandType.StoredProcedure;
            // The date is passed exactly as the editor holds it; the same value is what SEBIFEE()
            // used for this request.
            sqlcmd.Parameters.AddWithValue("@fordate", dtfor.Value);
            sqlcmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            sqlcmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
            // The branch hierarchy goes to the procedure as the raw session object, while the
            // other session values are converted to string or int first.
            sqlcmd.Parameters.AddWithValue("@BranchId", Session["userbranchHierarchy"]);
            sqlcmd.Parameters.AddWithValue("@SettNo", Session["LastSettNo"].ToString().Substring(0, 7));
            sqlcmd.Parameters.AddWithValue("@SettType", Session["LastSettNo"].ToString().Substring(7, 1));
            // With rbUser set to A, the hidden client selection is cleared first. An earlier
            // single-client choice therefore cannot narrow a request for all clients.
            if (rbUser.Value.ToString() == "A")
            {
                clientid.Value = "";
            }
            // An empty selection is sent as the marker value NA rather than as an empty string.
            // Otherwise the hidden field's value is passed unchanged as @ClientsID.
            if (clientid.Value == "")
            {

                sqlcmd.Parameters.AddWithValue("@ClientsID", "NA");
            }
            else { sqlcmd.Parameters.AddWithValue("@ClientsID", clientid.Value); }

            SqlDataAdapter sqladp = new SqlDataAdapter(sqlcmd);
            // CommandTimeout 0 lets the procedure run with no client-side time limit. The adapter
            // was built around this same command object, so setting the timeout after creating the
            // adapter still applies.
            sqlcmd.CommandTimeout = 0;
            // Reset drops both the rows and the columns of an earlier fill, so the table matches
            // this result's schema. Fill opens and closes the connection itself.
            dtClients.Reset();
            sqladp.Fill(dtClients);

        }
        // With no clients, the list is not saved and LastPage and CurrentPage keep their previous
        // values; only the client-side norecord(1) message is raised.
        if (dtClients.Rows.Count > 0)
        {
            // Paging starts over at the first client: 5 rows give LastPage 4 and CurrentPage 0.
            LastPage = dtClients.Rows.Count - 1;
            CurrentPage = 0;
            if (rbScreen.Checked)
            {
                bind_ClientDetails();
            }
            else
            {
                bind_Print();

            }
            // Storing the table in ViewState is what lets later postbacks, such as paging and
            // LinkButton1_Click, find the list again in Page_Load.
            ClientTableEmail = dtClients;
            ViewState["dtClients"] = dtClients;
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "norecord(1);", true);
        }

    }

    /// <summary>
    /// Shows the client at CurrentPage. The name goes into CName and the customer ID into the
    /// hidden CID field, and a position label is written, for example "3 of 5 Record." for
    /// CurrentPage 2 of five rows. It then fetches and renders that client's detail and refreshes
    /// the navigation buttons. The caller must keep CurrentPage within 0..LastPage, because rows
    /// are indexed directly.
    /// </summary>
    private void bind_ClientDetails()
    {
        if (LastPage > -1)
        {
            #region Getting all reords in Arr
            CName.Text = dtClients.Rows[CurrentPage]["Name"].ToString();
            CID.Value = dtClients.Rows[CurrentPage]["CustomerTrades_CustomerID"].ToString();
            listRecord.Text = (CurrentPage + 1) + " of " + dtClients.Rows.Count.ToString() + " Record.";
            // procedure() reads the client from CID.Value, so CID must be assigned before this
            // call.
            procedure();
        }
        ShowHidePreviousNext_of_Clients();
        #endregion

    }

    /// <summary>
    /// Fetches one client's statement for the chosen date and settlement through
    /// Sp_ObligationStatementCM, with the client taken from CID.Value, then renders it through
    /// HtmlDisplay. The procedure's result sets land in ds in order, and HtmlDisplay needs at least
    /// four of them.
    /// </summary>
    private void procedure()
    {
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {

            SqlCommand sqlcmd = new SqlCommand();
            sqlcmd.Connection = con;
            sqlcmd.CommandText = "[Sp_ObligationStatementCM]";
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            sqlcmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
            // The master segment comes from Session["ExchangeSegmentID"], while @segment is the
            // user's segment ID parsed to int.
            sqlcmd.Parameters.AddWithValue("@MasterSegment", HttpContext.Current.Session["ExchangeSegmentID"].ToString());
            sqlcmd.Parameters.AddWithValue("@ClientsID", CID.Value);
            sqlcmd.Parameters.AddWithValue("@fordate", dtfor.Value);
            sqlcmd.Parameters.AddWithValue("@SettNo", Session["LastSettNo"].ToString().Substring(0, 7));
            sqlcmd.Parameters.AddWithValue("@SettType", Session["LastSettNo"].ToString().Substring(7, 1));
            SqlDataAdapter sqladp = new SqlDataAdapter();
            sqladp.SelectCommand = sqlcmd;

            sqlcmd.CommandTimeout = 0;
            // Reset empties the DataSet so each call starts clean and Tables[0] is the first
            // result of this call rather than leftover data.
            ds.Reset();
            sqladp.Fill(ds);
            sqladp.Dispose();
            HtmlDisplay();
        }
    }

    /// <summary>
    /// Print mode: with rbPrint selected, it loads the client list, and displayCMClient then hands
    /// the whole list to bind_Print in one call.
    /// </summary>
    protected void btnPrint_Click(object sender, EventArgs e)
    {
        if (rbPrint.Checked)
        {
            displayCMClient();
        }
    }

    /// <summary>
    /// Builds the on-screen statement as an 11-column HTML table from ds and writes it to the
    /// display element. Tables[0] holds trade rows that must arrive ordered by ProductSeriesID,
    /// because a scrip's subtotal block is written only when that ID changes. Tables[1] row 0 holds
    /// the charges, Tables[2] row 0 the round-off and net amount, and Tables[3] the delivery
    /// position per scrip. Tables[1] to Tables[3] are indexed without checks, so ds needs at least
    /// four result sets. With no trade rows, only norecord(1) is raised.
    /// </summary>
    private void HtmlDisplay()
    {
        string html = string.Empty;
        if (ds.Tables[0].Rows.Count != 0)
        {
            // Outer table. Every data and summary row below must fill 11 cells, counting colspans,
            // to line up with the header.
            html = "<table width=\"100%\" border=" + Convert.ToChar(34) + 0 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
            //Bind Header
            html = html + "<tr style=\"background-color: #DBEEF3;\">";
            html = html + "<td align=\"center\"><b>Scrip Name</b></td>";
            html = html + "<td align=\"center\"><b>Trade Date</b></td>";
            html = html + "<td align=\"center\"><b>Trade No</b></td>";
            html = html + "<td align=\"center\"><b>Buy Qty</b></td>";
            html = html + "<td align=\"center\"><b>Sell Qty</b></td>";
            html = html + "<td align=\"center\"><b>Trade Type</b></td>";
            html = html + "<td align=\"center\"><b>Mkt. Price</b></td>";
            html = html + "<td align=\"center\"><b>Unit Brkg</b></td>";
            html = html + "<td align=\"center\"><b>Net Rate</b></td>";
            html = html + "<td align=\"center\"><b>Amount Dr.</b></td>";
            html = html + "<td align=\"center\"><b>Amount Cr.</b></td></tr>";

            // Row counter for GetRowColor. It goes up for each trade row and each subtotal line,
            // so colours alternate across the whole table, while Scrip Net rows use a fixed
            // lavender and are not counted.
            int i = 0;
            // ProductSeriesID of the previous row. It is null before the first row, which both
            // avoids a subtotal block before the first scrip and makes the first row show its
            // instrument name.
            string contracts = null;
            // Per-scrip figures taken from the trade rows rather than summed. Each non-null
            // SqrPrLosQty, SqrPrLosQtyAmount, SecSqr, DelobligationQty, DelobligationAmount or
            // SecDlv replaces the previous value, so the last non-null value within a scrip is
            // what its subtotal lines show.
            decimal sqroffqty = 0; decimal sqroffamt = 0; decimal sectrans = 0; decimal dellevery = 0; decimal delleveryamt = 0; decimal seltrans = 0; decimal contractsum = 0;
            // Running totals. Buy quantity, sell quantity and totalsellamt (signed AmountDr plus
            // AmountCr) are kept per scrip and reset after each subtotal block. grandamt adds up
            // every Scrip Net amount for the client and feeds Gross Bill Amount.
            decimal totalbuyqty = 0, totalsellqty = 0, totalsellamt = 0, grandamt = 0;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // A new ProductSeriesID closes the previous scrip, whose subtotal lines are
                // written before the first trade row of the next one.
                if (contracts != null && contracts != dr["ProductSeriesID"].ToString())
                {
                    //bind Sqroffqty
                    if (sqroffqty != 0 || sqroffamt != 0)
                    {
                        // Square-off line layout: a label over 4 columns, the quantity in the Sell
                        // Qty column, 4 blank columns, then the amount. The amount goes under
                        // Amount Dr. when negative and Amount Cr. when positive, shown without its
                        // sign; for example, -250 appears as 250 under Amount Dr.
                        i++;
                        html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=4 align=\"left\">Sqr Off Profit/Loss</td>";
                        //bind Sqroffqty
                        if (sqroffqty != 0)
                        {
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(sqroffqty) + "</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                        }
                        html = html + "<td colspan=4>&nbsp;</td>";
                        if (sqroffamt != 0)
                        {
                            if (sqroffamt < 0)
                            {
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sqroffamt)) + "</td>";
                                html = html + "<td>&nbsp;</td>";
                            }
                            else
                            {
                                html = html + "<td>&nbsp;</td>";
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sqroffamt)) + "</td>";
                            }
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td>&nbsp;</td>";
                        }

                        html = html + "</tr>";
                    }
                    //bind sectrans
                    if (sectrans != 0)
                    {
                        // Securities transaction tax on the square-off always sits in the Amount
                        // Dr. column as an absolute value, after a 9-column label, whatever its
                        // sign.
                        i++;
                        html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=9 align=\"left\">Sec. Trans. Tax On Sqr-Off</td>";
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sectrans)) + "</td>";
                        html = html + "<td>&nbsp;</td>";
                        html = html + "</tr>";
                    }
                    //bind dellevery
                    if (dellevery != 0 || delleveryamt != 0)
                    {
                        // Delivery line: a negative delivery quantity goes in the Buy Qty column
                        // and a positive one in Sell Qty. The amount follows the same rule as the
                        // square-off line: debit if negative, credit if positive.
                        i++;
                        html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=3 align=\"left\">Delivery Obligation</td>";
                        if (dellevery != 0)
                        {
                            if (dellevery < 0)
                            {
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(dellevery)) + "</td>";
                                html = html + "<td>&nbsp;</td>";
                            }
                            else
                            {
                                html = html + "<td>&nbsp;</td>";
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(dellevery) + "</td>";
                            }
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        html = html + "<td colspan=4>&nbsp;</td>";
                        if (delleveryamt != 0)
                        {
                            if (delleveryamt < 0)
                            {
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(delleveryamt)) + "</td>";
                                html = html + "<td>&nbsp;</td>";
                            }
                            else
                            {
                                html = html + "<td>&nbsp;</td>";
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(delleveryamt)) + "</td>";
                            }
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        html = html + "</tr>";
                    }
                    //bind seltrans
                    if (seltrans != 0)
                    {
                        // Tax on delivery, like the square-off tax, is always printed as an
                        // unsigned debit.
                        i++;
                        html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=9 align=\"left\">Sec. Trans. Tax On Delivery</td>";
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(seltrans)) + "</td>";
                        html = html + "<td>&nbsp;</td>";
                        html = html + "</tr>";
                    }
                    // Scrip net is the signed trade amounts minus both taxes. For example,
                    // AmountDr -10,000 and AmountCr 12,000 give totalsellamt 2,000; with seltrans
                    // 5 and sectrans 3 the net is 1,992, which is positive and so goes under
                    // Amount Cr. The per-scrip figures are cleared next so the coming scrip starts
                    // from zero.
                    contractsum = (totalsellamt - seltrans) - sectrans;
                    totalsellamt = 0;
                    //Make Zero
                    sqroffqty = 0;
                    sqroffamt = 0;
                    sectrans = 0;
                    dellevery = 0;
                    delleveryamt = 0;
                    seltrans = 0;
                    //bind contractsum
                    if (contractsum != 0 || totalbuyqty != 0 || totalsellqty != 0)
                    {
                        // This row is skipped only when the net and both quantity totals are all
                        // zero, and then grandamt does not change. The quantity totals are cleared
                        // as they are printed; a total that is already zero needs no reset.
                        html = html + "<tr style=\"background-color:lavender;\"><td colspan=3 align=\"left\">Scrip Net</td>";
                        if (totalbuyqty != 0)
                        {
                            html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(totalbuyqty)) + "</td>";
                            totalbuyqty = 0;
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                        }
                        if (totalsellqty != 0)
                        {
                            html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(totalsellqty)) + "</td>";
                            totalsellqty = 0;
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                        }

                        html = html + "<td colspan=4>&nbsp;</td>";

                        // Negative nets go under Amount Dr., zero or positive nets under Amount
                        // Cr., both without sign.
                        if (contractsum < 0)
                        {

                            html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(contractsum)) + "</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td align=\"right\"  style=\"color:maroon;\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(contractsum)) + "</td>";
                        }
                        grandamt = grandamt + contractsum;

                        contractsum = 0;
                        html = html + "</tr>";
                    }
                }
                // Every trade row gets its own alternating colour, regardless of scrip.
                i++;
                html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\">";

                // The instrument name appears only on a scrip's first row; later rows with the
                // same ProductSeriesID leave the cell blank.
                if (contracts != dr["ProductSeriesID"].ToString())
                {
                    html = html + "<td align=\"left\"><b>" + dr["Instrument"] + "</b></td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }

                if (dr["Tradedate"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + dr["Tradedate"] + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["Tradeno"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + dr["Tradeno"] + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                // Buy and sell quantities are added to the scrip totals only when present; null
                // cells print blank and add nothing.
                if (dr["BuyQuantity"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal(dr["BuyQuantity"].ToString())) + "</td>";
                    totalbuyqty += Convert.ToDecimal((dr["BuyQuantity"]));
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }

                if (dr["SellQuantity"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal(dr["SellQuantity"].ToString())) + "</td>";
                    totalsellqty += Convert.ToDecimal((dr["SellQuantity"]));
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }

                if (dr["BrokerageType"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"center\">" + dr["BrokerageType"] + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["UnitPrice"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(dr["UnitPrice"].ToString())) + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["UnitBrokerage"] != System.DBNull.Value)
                {
                    // Unit brokerage and net rate are written as plain decimal text here, not
                    // through the converter as in HtmlDisplayEmail.
                    html = html + "<td align=\"right\">" + Convert.ToDecimal(dr["UnitBrokerage"].ToString()) + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["NetRatePerUnit"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + Convert.ToDecimal(dr["NetRatePerUnit"].ToString()) + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                // Amount Dr. is shown without its sign, but its signed value is what enters
                // totalsellamt, so debits lower the scrip net.
                if (dr["AmountDr"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(Convert.ToDecimal(dr["AmountDr"].ToString()))) + "</td>";
                    totalsellamt += Convert.ToDecimal((dr["AmountDr"]));
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                // Amount Cr. is shown with its sign and added, signed, to totalsellamt.
                if (dr["AmountCr"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal(dr["AmountCr"].ToString())) + "</td>";
                    totalsellamt += Convert.ToDecimal((dr["AmountCr"]));
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                html = html + "</tr>";
                // Recorded after the row is written, so the next iteration can detect a change of
                // scrip.
                contracts = dr["ProductSeriesID"].ToString();
                // These per-scrip figures are read after the row is printed. They describe the
                // scrip whose subtotals are written at the next change of scrip or after the loop.
                if (dr["SqrPrLosQty"] != System.DBNull.Value)
                {
                    sqroffqty = Convert.ToDecimal(dr["SqrPrLosQty"]);
                }
                if (dr["SqrPrLosQtyAmount"] != System.DBNull.Value)
                {
                    sqroffamt = Convert.ToDecimal(dr["SqrPrLosQtyAmount"]);
                }
                if (dr["SecSqr"] != System.DBNull.Value)
                {
                    sectrans = Convert.ToDecimal(dr["SecSqr"]);
                }
                if (dr["SecSqr"] != System.DBNull.Value)
                {
                    sectrans = Convert.ToDecimal(dr["SecSqr"]);
                }
                if (dr["DelobligationQty"] != System.DBNull.Value)
                {
                    dellevery = Convert.ToDecimal(dr["DelobligationQty"]);
                }
                if (dr["DelobligationAmount"] != System.DBNull.Value)
                {
                    delleveryamt = Convert.ToDecimal(dr["DelobligationAmount"]);
                }
                if (dr["SecDlv"] != System.DBNull.Value)
                {
                    seltrans = Convert.ToDecimal(dr["SecDlv"]);
                }

            }
            // After the last row, the final scrip has not been closed yet, so this repeats the
            // subtotal block for it. Because the table has rows, contracts is always set by this
            // point.
            if (contracts != null)
            {
                //bind Sqroffqty
                if (sqroffqty != 0 || sqroffamt != 0)
                {
                    i++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=4 align=\"left\">Sqr Off Profit/Loss</td>";
                    //bind Sqroffqty
                    if (sqroffqty != 0)
                    {
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(sqroffqty) + "</td>";
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                    }
                    html = html + "<td colspan=4>&nbsp;</td>";
                    if (sqroffamt != 0)
                    {
                        if (sqroffamt < 0)
                        {
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sqroffamt)) + "</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sqroffamt)) + "</td>";
                        }
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                        html = html + "<td>&nbsp;</td>";
                    }

                    html = html + "</tr>";
                }
                //bind sectrans
                if (sectrans != 0)
                {
                    i++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=9 align=\"left\">Sec. Trans. Tax On Sqr-Off</td>";
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sectrans)) + "</td>";
                    html = html + "<td>&nbsp;</td>";
                    html = html + "</tr>";
                }
                //bind dellevery
                if (dellevery != 0 || delleveryamt != 0)
                {
                    i++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=3 align=\"left\">Delivery Obligation</td>";
                    if (dellevery != 0)
                    {
                        if (dellevery < 0)
                        {
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(dellevery)) + "</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(dellevery) + "</td>";
                        }
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                        html = html + "<td>&nbsp;</td>";
                    }
                    html = html + "<td colspan=4>&nbsp;</td>";
                    if (delleveryamt != 0)
                    {
                        if (delleveryamt < 0)
                        {
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(delleveryamt)) + "</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(delleveryamt)) + "</td>";
                        }
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                        html = html + "<td>&nbsp;</td>";
                    }
                    html = html + "</tr>";
                }
                //bind seltrans
                if (seltrans != 0)
                {
                    i++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=9 align=\"left\">Sec. Trans. Tax On Delivery</td>";
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(seltrans)) + "</td>";
                    html = html + "<td>&nbsp;</td>";
                    html = html + "</tr>";
                }
                // Same net formula as inside the loop; the amount total needs no reset because
                // nothing follows.
                contractsum = (totalsellamt - seltrans) - sectrans;
                //bind contractsum
                if (contractsum != 0 || totalbuyqty != 0 || totalsellqty != 0)
                {
                    html = html + "<tr style=\"background-color:lavender;\"><td colspan=3 align=\"left\">Scrip Net</td>";
                    if (totalbuyqty != 0)
                    {
                        html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(totalbuyqty)) + "</td>";
                        totalbuyqty = 0;
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                    }
                    if (totalsellqty != 0)
                    {
                        html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(totalsellqty)) + "</td>";
                        totalsellqty = 0;
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                    }

                    html = html + "<td colspan=4>&nbsp;</td>";

                    if (contractsum < 0)
                    {

                        html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(contractsum)) + "</td>";
                        html = html + "<td>&nbsp;</td>";
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                        html = html + "<td align=\"right\"  style=\"color:maroon;\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(contractsum)) + "</td>";
                    }
                    grandamt = grandamt + contractsum;

                    contractsum = 0;
                    html = html + "</tr>";
                }
            }

            // Charges summary, placed in a right-aligned box 35% wide inside a full-width cell.
            decimal charges = 0;
            html = html + "<tr style=\"height:1px;background-color:White;\"><td colspan=11>&nbsp;</td></tr><tr style=\"background-color:White;\">";
            html = html + "<td align=right colspan=11><div style=\"border: solid 1px balck;width:35%;\">";

            html = html + "<table width=\"100%\" border=" + Convert.ToChar(34) + 1 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
            // Each charge present in Tables[1] row 0 adds its signed value to charges. The line
            // shows the absolute value, except the STT round-off and SEBI lines, which keep their
            // sign. With no row in the table, charges stays 0.
            if (ds.Tables[1].Rows.Count > 0)
            {


                if (ds.Tables[1].Rows[0]["Servicetaxonbrkg"] != System.DBNull.Value)
                {
                    html = html + "<tr><td align=left style=\"width:30%;\">Serv Tax & Cess on Brokerage :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Servicetaxonbrkg"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Servicetaxonbrkg"]));
                }

                if (ds.Tables[1].Rows[0]["Temp_TranCharge"] != System.DBNull.Value)
                {
                    html = html + "<tr><td align=left style=\"width:30%;\">Transaction Charges :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_TranCharge"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_TranCharge"]));
                }

                if (ds.Tables[1].Rows[0]["charges"] != System.DBNull.Value)
                {

                    html = html + "<tr><td align=left style=\"width:30%;\">Serv Tax & Cess on Tran Charge:</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["charges"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["charges"]));
                }
                if (ds.Tables[1].Rows[0]["Temp_TotalStamduty"] != System.DBNull.Value)
                {

                    html = html + "<tr><td align=left style=\"width:30%;\">Stamp Duty:</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_TotalStamduty"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_TotalStamduty"]));
                }

                if (ds.Tables[1].Rows[0]["Temp_SBCAmount"] != System.DBNull.Value)
                {

                    html = html + "<tr><td align=left style=\"width:30%;\">Swachh Bharat Cess:</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_SBCAmount"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_SBCAmount"]));
                }

                if (ds.Tables[1].Rows[0]["Temp_KKCAmount"] != System.DBNull.Value)
                {

                    html = html + "<tr><td align=left style=\"width:30%;\">Krishi Kalyan Cess:</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_KKCAmount"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_KKCAmount"]));
                }

                if (ds.Tables[1].Rows[0]["SttaxSummary_RoundOffAmount"] != System.DBNull.Value)
                {
                    html = html + "<tr><td align=left style=\"width:30%;\">STT Round Off :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[1].Rows[0]["SttaxSummary_RoundOffAmount"].ToString())) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["SttaxSummary_RoundOffAmount"]));
                }
                // The SEBI fee and its service tax are shown and counted only when SEBIFEE() found
                // an applicable fee setting for the date; otherwise they are ignored even if the
                // columns hold values.
                if (ViewState["SEBIFEE"].ToString() == "YES")
                {
                    if (ds.Tables[1].Rows[0]["sebifee"] != System.DBNull.Value)
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">SEBI Fee :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[1].Rows[0]["sebifee"].ToString())) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                        charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["sebifee"]));
                    }

                    if (ds.Tables[1].Rows[0]["Temp_ServicTaxSebi"] != System.DBNull.Value)
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">Service Tax On Sebi :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_ServicTaxSebi"].ToString())) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                        charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_ServicTaxSebi"]));
                    }
                }
            }
            // Total Charges is always shown without sign, and it is printed even when the charges
            // sum to 0.
            html = html + "<tr><td align=left style=\"width:30%;\">Total Charges :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(charges)) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
            // Gross bill is grandamt minus charges. Negative results sit in the first amount
            // column and the rest in the last one; for example, grandamt 1,992 with charges 50
            // gives 1,942 in the right-hand column.
            if (grandamt - charges < 0)
            {

                html = html + "<tr><td align=left style=\"width:30%;\"><u>Gross Bill Amount :</u></td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(grandamt - charges)) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
            }
            else
            {
                html = html + "<tr><td align=left style=\"width:30%;\"><u>Gross Bill Amount :</u></td><td style=\"width:10%;\"> &nbsp;</td><td align=\"right\" style=\"width:10%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(grandamt - charges)) + "</td></tr>";
            }
            // Round-off and net amount come from Tables[2] row 0, and each is skipped when null.
            if (ds.Tables[2].Rows.Count > 0)
            {
                if (ds.Tables[2].Rows[0]["roundoff"] != System.DBNull.Value)
                {
                    if (Convert.ToDecimal(ds.Tables[2].Rows[0]["roundoff"]) < 0)
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">Round Off Adjustment :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[2].Rows[0]["roundoff"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    }
                    else
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">Round Off Adjustment :</td><td style=\"width:10%;\"> &nbsp;</td><td align=\"right\" style=\"width:10%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[2].Rows[0]["roundoff"].ToString()))) + "</td></tr>";
                    }
                }
                if (ds.Tables[2].Rows[0]["sumnetamount"] != System.DBNull.Value)
                {
                    // The sign of sumnetamount chooses the wording: negative reads Net Amount
                    // Receivable By Us, zero or positive reads Net Amount Payable To You. Both
                    // show the absolute value.
                    if (Convert.ToDecimal(ds.Tables[2].Rows[0]["sumnetamount"]) < 0)
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">Net Amount Receivable By Us: :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[2].Rows[0]["sumnetamount"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    }
                    else
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">Net Amount Payable To You :</td><td style=\"width:10%;\"> &nbsp;</td><td align=\"right\" style=\"width:10%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[2].Rows[0]["sumnetamount"].ToString()))) + "</td></tr>";
                    }
                }
            }





            html = html + "</table></div></td></tr>";
            // Delivery Position Summary. Each Tables[3] record gives one row with instrument, ISIN
            // and the absolute receivable and payable quantities, coloured by its own counter j,
            // which starts afresh.
            if (ds.Tables[3].Rows.Count > 0)
            {
                html = html + "<tr><td colspan=11 align=left style=\"background-color:white\"><table width=\"40%\" border=" + Convert.ToChar(34) + 0 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
                html = html + "<tr><td style=\"background-color:lavender\" colspan=4>Delivery Position Summary</td></tr>";
                //Bind Header
                html = html + "<tr style=\"background-color: #DBEEF3;\">";
                html = html + "<td align=\"center\"><b>Scrip Name</b></td>";
                html = html + "<td align=\"center\"><b>ISIN</b></td>";
                html = html + "<td align=\"center\"><b>Receivable From You</b></td>";
                html = html + "<td align=\"center\"><b>Payable To You</b></td>";
                html = html + "</tr>";
                int j = 0;
                foreach (DataRow dr in ds.Tables[3].Rows)
                {
                    //bind datasource

                    j++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(j) + " ;text-align:left\">";


                    html = html + "<td align=\"left\">" + dr["Instrument"] + "</td>";

                    html = html + "<td align=\"center\">" + dr["isin_number"] + "</td>";


                    if (dr["receivablefru"] != System.DBNull.Value)
                    {
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(Convert.ToDecimal(dr["receivablefru"].ToString()))) + "</td>";
                    }
                    else
                    {
                        html = html + "<td >&nbsp;</td>";
                    }

                    if (dr["paybletou"] != System.DBNull.Value)
                    {
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(Convert.ToDecimal(dr["paybletou"].ToString()))) + "</td>";
                    }
                    else
                    {
                        html = html + "<td >&nbsp;</td>";
                    }
                    html = html + "</tr>";

                }

                html = html + "</table></td></tr>";
            }

            html = html + "</table>";
            // The on-screen element and the email body buffer receive the same markup.
            display.InnerHtml = html;
            EmailTbl = html;

            // The DataSet is disposed after rendering; later fills call Reset on the same object
            // and fill it again.
            ds.Dispose();
            // Ledger requests run the client-side Ledger() hook. Normal requests show the selected
            // date formatted by ArrangeDate2 and reveal the result area.
            if (Request.QueryString["date"] != null)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "Ledger", "Ledger();", true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "displaydate1", "displaydate('" + oconverter.ArrangeDate2(dtfor.Value.ToString()) + "');", true);
                ScriptManager.RegisterStartupScript(this, this.GetType(), "displaygrid", "displayresult();", true);
            }
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "norecord(1);", true);
        }

    }

    private void bind_Print()
    {//when Mutiple Client

        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            // Starts as null so the first ID is written without a leading comma.
            string InValue = null;
            for (int i = 0; i < dtClients.Rows.Count; i++)
            {
                if (InValue == null)
                {
                    InValue = "'" + dtClients.Rows[i]["CustomerTrades_CustomerID"].ToString() + "'";
                }
                else
                {
                    InValue = InValue + ",'" + dtClients.Rows[i]["CustomerTrades_CustomerID"].ToString() + "'";
                }
            }

            SqlCommand sqlcmd = new SqlCommand();
            sqlcmd.Connection = con;
            sqlcmd.CommandText = "Sp_ObligationStatementCM_CRYSTAL";
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            sqlcmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
            sqlcmd.Parameters.AddWithValue("@MasterSegment", HttpContext.Current.Session["ExchangeSegmentID"].ToString());
            sqlcmd.Parameters.AddWithValue("@ClientsID", InValue);
            sqlcmd.Parameters.AddWithValue("@fordate", dtfor.Value);
            sqlcmd.Parameters.AddWithValue("@SettNo", Session["LastSettNo"].ToString().Substring(0, 7));
            sqlcmd.Parameters.AddWithValue("@SettType", Session["LastSettNo"].ToString().Substring(7, 1));
            string proc = "Exec " + sqlcmd.CommandText.ToString();
            for (int j = 0; j < sqlcmd.Parameters.Count; j++)
            {
                proc = proc + " " + Convert.ToString(sqlcmd.Parameters[j].ParameterName) + "='" + Convert.ToString(sqlcmd.Parameters[j].SqlValue) + "'" + ",\n";
            }
            proc = proc.Substring(0, proc.Length - 1);
            SqlDataAdapter sqladp = new SqlDataAdapter();
            sqladp.SelectCommand = sqlcmd;
            sqlcmd.CommandTimeout = 0;
            ds.Reset();
            sqladp.Fill(ds);
            sqladp.Dispose();
            // With no detail rows, nothing is printed and only norecord(1) is raised.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // A byte-array Image column is added so the logo travels with every report row.
                ds.Tables[0].Columns.Add("Image", System.Type.GetType("System.Byte[]"));
                byte[] img = default(byte[]);
                // getLogoImage returns 1 when it has loaded logo.bmp into img. Any other result
                // raises an alert and skips the report entirely.
                if (oconverter.getLogoImage(HttpContext.Current.Server.MapPath("..\\images\\logo.bmp"), ref img) != 1)
                {
                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "logo", "alert('Logo not Found.');", true);
                }
                else
                {
                    // For each row the logo bytes are stored, and each non-null numeric cell is
                    // replaced by the converter's formatted text, so the report prints values
                    // exactly as formatted here. Quantity columns go through
                    // getFormattedvalueWithounDecimalPlaceOriginalSign, amounts through
                    // getFormattedvaluewithoriginalsign, and rates, taxes and bill totals through
                    // getFormattedvaluecheckorginaldecimaltwoorfour. Null cells stay null.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        ds.Tables[0].Rows[i]["Image"] = img;
                        #region Conversion in Decimal
                        if (ds.Tables[0].Rows[i]["BuyQuantity"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["BuyQuantity"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["BuyQuantity"]))));
                        }
                        if (ds.Tables[0].Rows[i]["SellQuantity"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SellQuantity"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["SellQuantity"]))));
                        }
                        if (ds.Tables[0].Rows[i]["UnitPrice"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["UnitPrice"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["UnitPrice"]))));
                        }
                        if (ds.Tables[0].Rows[i]["UnitBrokerage"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["UnitBrokerage"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["UnitBrokerage"]))));
                        }
                        if (ds.Tables[0].Rows[i]["NetRatePerUnit"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["NetRatePerUnit"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["NetRatePerUnit"]))));
                        }
                        if (ds.Tables[0].Rows[i]["AmountDr"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["AmountDr"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["AmountDr"]))));
                        }
                        if (ds.Tables[0].Rows[i]["AmountCr"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["AmountCr"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["AmountCr"]))));
                        }
                        if (ds.Tables[0].Rows[i]["SqrPrLosQtyBUY"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SqrPrLosQtyBUY"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["SqrPrLosQtyBUY"]))));
                        }
                        if (ds.Tables[0].Rows[i]["SqrPrLosQtySELL"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SqrPrLosQtySELL"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["SqrPrLosQtySELL"]))));
                        }
                        if (ds.Tables[0].Rows[i]["DelobligationQtyBUY"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["DelobligationQtyBUY"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["DelobligationQtyBUY"]))));
                        }
                        if (ds.Tables[0].Rows[i]["DelobligationQtySELL"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["DelobligationQtySELL"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["DelobligationQtySELL"]))));
                        }
                        if (ds.Tables[0].Rows[i]["SqrPrLosQtyAmountBUY"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SqrPrLosQtyAmountBUY"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["SqrPrLosQtyAmountBUY"]))));
                        }
                        if (ds.Tables[0].Rows[i]["SqrPrLosQtyAmountSELL"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SqrPrLosQtyAmountSELL"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["SqrPrLosQtyAmountSELL"]))));
                        }
                        if (ds.Tables[0].Rows[i]["SqrPrLosQtyAmountBUY"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SqrPrLosQtyAmountBUY"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["SqrPrLosQtyAmountBUY"]))));
                        }
                        if (ds.Tables[0].Rows[i]["SqrPrLosQtyAmountSELL"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SqrPrLosQtyAmountSELL"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["SqrPrLosQtyAmountSELL"]))));
                        }
                        if (ds.Tables[0].Rows[i]["DelobligationAmountBUY"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["DelobligationAmountBUY"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["DelobligationAmountBUY"]))));
                        }
                        if (ds.Tables[0].Rows[i]["DelobligationAmountSELL"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["DelobligationAmountSELL"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["DelobligationAmountSELL"]))));
                        }
                        if (ds.Tables[0].Rows[i]["SecSqr"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SecSqr"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["SecSqr"]))));
                        }
                        if (ds.Tables[0].Rows[i]["SecDlv"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SecDlv"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["SecDlv"]))));
                        }
                        if (ds.Tables[0].Rows[i]["scripnetBUY"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["scripnetBUY"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["scripnetBUY"]))));
                        }
                        if (ds.Tables[0].Rows[i]["scripnetSELL"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["scripnetSELL"] = oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["scripnetSELL"]))));
                        }

                        if (ds.Tables[0].Rows[i]["scripnetqtybuy"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["scripnetqtybuy"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["scripnetqtybuy"]))));
                        }
                        if (ds.Tables[0].Rows[i]["scripnetqtysell"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["scripnetqtysell"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal((Convert.ToString(ds.Tables[0].Rows[i]["scripnetqtysell"]))));
                        }
                        if (ds.Tables[0].Rows[i]["Servicetaxonbrkg"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["Servicetaxonbrkg"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["Servicetaxonbrkg"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["TranCharge"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["TranCharge"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["TranCharge"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["SrvTaxTranCharges"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SrvTaxTranCharges"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["SrvTaxTranCharges"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["TotalStamduty"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["TotalStamduty"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["TotalStamduty"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["SttaxRoundOffAmount"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["SttaxRoundOffAmount"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["SttaxRoundOffAmount"].ToString()));
                        }

                        if (ds.Tables[0].Rows[i]["totalchrg"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["totalchrg"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["totalchrg"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["grossbillBUY"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["grossbillBUY"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["grossbillBUY"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["grossbillSELL"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["grossbillSELL"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["grossbillSELL"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["roundoffadjustBUY"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["roundoffadjustBUY"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["roundoffadjustBUY"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["roundoffadjustSELL"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["roundoffadjustSELL"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["roundoffadjustSELL"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["netBUY"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["netBUY"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["netBUY"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["netSELL"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["netSELL"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["netSELL"].ToString()));
                        }
                        if (ds.Tables[0].Rows[i]["sebifee"] != System.DBNull.Value)
                        {
                            ds.Tables[0].Rows[i]["sebifee"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[i]["sebifee"].ToString()));
                        }
                        #endregion
                    }
                    // Tables[1] feeds the subreport, and only its payable and receivable
                    // quantities are reformatted.
                    for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                    {
                        if (ds.Tables[1].Rows[i]["paybletou"] != System.DBNull.Value)
                        {
                            ds.Tables[1].Rows[i]["paybletou"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal(ds.Tables[1].Rows[i]["paybletou"].ToString()));
                        }
                        if (ds.Tables[1].Rows[i]["receivablefru"] != System.DBNull.Value)
                        {
                            ds.Tables[1].Rows[i]["receivablefru"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal(ds.Tables[1].Rows[i]["receivablefru"].ToString()));
                        }
                    }
                    // The .rpt file is loaded from the management folder. Tables[0] becomes the
                    // main data source and Tables[1] the cmbillsubreport subreport, and the SEBI
                    // fee flag (YES or NO) is passed as @par1.
                    ReportDocument crystalReport = new ReportDocument();
                    try
                    {
                        string report = string.Empty;
                        report = HttpContext.Current.Server.MapPath("..\\management\\ObligationCMReport.rpt");
                        crystalReport.Load(report);
                        crystalReport.SetDataSource(ds.Tables[0]);
                        crystalReport.Subreports["cmbillsubreport"].SetDataSource(ds.Tables[1]);
                        crystalReport.SetParameterValue("@par1", ViewState["SEBIFEE"].ToString());

                        // Writes the PDF to the current response as an attachment named Bill
                        // Printing.
                        crystalReport.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, HttpContext.Current.Response, true, "Bill Printing");
                    }
                    finally
                    {
                        // The finally block releases the report and the DataSet whether or not
                        // loading or export throws, and it forces a garbage collection.
                        crystalReport.Dispose();
                        GC.Collect();
                        ds.Dispose();
                    }
                }
            }
            else
            {
                // Reached when the print procedure returned no detail rows; nothing is exported.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "norecord(1);", true);
            }
        }
    }

    /// <summary>
    /// Alternating row colour from the counter: even values give #fff0f5 and odd values give White,
    /// so rows 1, 2 and 3 are White, #fff0f5 and White.
    /// </summary>
    protected string GetRowColor(int i)
    {
        if (i % 2 == 0)
            return "#fff0f5";
        else
            return "White";
    }

    /// <summary>
    /// Updates the four navigation buttons from CurrentPage and LastPage. With LastPage 0 or -1 all
    /// four are hidden. Otherwise, at the last row First and Previous are enabled and Next and Last
    /// disabled; at row 0 it is the reverse; anywhere in between all four are enabled.
    /// </summary>
    private void ShowHidePreviousNext_of_Clients()
    {
        if (LastPage == 0 || LastPage == -1)
        {
            ASPxFirst.Style["Display"] = "none";
            ASPxPrevious.Style["Display"] = "none";
            ASPxNext.Style["Display"] = "none";
            ASPxLast.Style["Display"] = "none";
        }
        else
        {
            ASPxFirst.Style["Display"] = "Display";
            ASPxPrevious.Style["Display"] = "Display";
            ASPxNext.Style["Display"] = "Display";
            ASPxLast.Style["Display"] = "Display";
        }
        // Example with LastPage 4: CurrentPage 4 disables Next and Last, CurrentPage 0 disables
        // First and Previous, and CurrentPage 2 enables all four.
        if (CurrentPage == LastPage && LastPage != 0)
        {
            this.ASPxFirst.Enabled = true;
            this.ASPxPrevious.Enabled = true;
            this.ASPxNext.Enabled = false;
            this.ASPxLast.Enabled = false;

        }
        else
        {
            if (CurrentPage == 0 && LastPage != 0)
            {
                this.ASPxFirst.Enabled = false;
                this.ASPxPrevious.Enabled = false;
                this.ASPxNext.Enabled = true;
                this.ASPxLast.Enabled = true;
            }
            else
            {
                this.ASPxFirst.Enabled = true;
                this.ASPxPrevious.Enabled = true;
                this.ASPxNext.Enabled = true;
                this.ASPxLast.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Jumps to the first client. dtClients was restored from ViewState in Page_Load, so no new
    /// query is needed.
    /// </summary>
    protected void ASPxFirst_Click(object sender, EventArgs e)
    {
        CurrentPage = 0;
        bind_ClientDetails();
    }

    /// <summary>
    /// Moves back one client only when not already at 0, so repeated clicks cannot go below zero.
    /// </summary>
    protected void ASPxPrevious_Click(object sender, EventArgs e)
    {
        if (CurrentPage > 0)
        {
            CurrentPage = CurrentPage - 1;
            bind_ClientDetails();
        }
    }
    /// <summary>
    /// Moves forward only while below LastPage, keeping the index within the loaded rows.
    /// </summary>
    protected void ASPxNext_Click(object sender, EventArgs e)
    {
        if (CurrentPage < LastPage)
        {
            CurrentPage = CurrentPage + 1;
            bind_ClientDetails();
        }
    }

    /// <summary>
    /// Jumps to the last row index recorded when the list was loaded.
    /// </summary>
    protected void ASPxLast_Click(object sender, EventArgs e)
    {
        CurrentPage = LastPage;
        bind_ClientDetails();
    }

    /// <summary>
    /// Emails a statement to every client in the list restored from ViewState. For each row it
    /// fetches that client's detail through procedureEmail, which leaves HTML in EmailTbl, and
    /// passes it to SendReport. The customer ID is the recipient, and the formatted date is the
    /// file name and part of the heading. If no list was loaded, the table is empty and nothing is
    /// sent.
    /// </summary>
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        for (int k = 0; k < ClientTableEmail.Rows.Count; k++)
        {
            string subject = oconverter.ArrangeDate2(dtfor.Value.ToString());
            #region newConvertCR
            // The loop indexes dtClients, which is the same table object as ClientTableEmail, so
            // the row count and the rows agree.
            CName.Text = dtClients.Rows[k]["Name"].ToString();
            CID.Value = dtClients.Rows[k]["CustomerTrades_CustomerID"].ToString();
            // Replaces ds and EmailTbl with this client's data; the screen's display element is
            // not touched.
            procedureEmail();
            string body = EmailTbl.ToString();
            string toid = CID.Value;
            string filename = subject;
            string headText = "Bill For Date:" + subject;
            bool sent = oDBEngine.SendReport(body, toid, filename, headText);
            // After a successful send, the on-screen client is put back: CName and CID are reset
            // to the CurrentPage row, and procedure() refills ds and redraws it, because the email
            // fetch replaced both. Scripts registered under the same key are kept only once per
            // request, so repeated sends still produce one MailsendT call.
            if (sent)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "jscript3", "MailsendT();", true);
                CName.Text = dtClients.Rows[CurrentPage]["Name"].ToString();
                CID.Value = dtClients.Rows[CurrentPage]["CustomerTrades_CustomerID"].ToString();
                procedure();
                ScriptManager.RegisterStartupScript(this, this.GetType(), "JSct", "displaydate('" + subject + "');", true);

                body = "";
            }

            #endregion
        }
    }

    /// <summary>
    /// Email version of HtmlDisplay. It builds the same grouped trade table, charges box and
    /// delivery summary from ds, with the same totals and sign rules. The differences are fixed
    /// 950px tables, an 8pt font, visible borders, its own header colours and a leading header with
    /// the settlement number from Session["LastSettNo"]. The markup is stored only in EmailTbl and
    /// never written to the page.
    /// </summary>
    private void HtmlDisplayEmail()
    {
        string html = string.Empty;
        html = "<table width=\"950px\" style=\"font-size:8pt;\" cellspacing=\"0\" cellpadding=\"0\" border=\"1\">";
        html = html + "<tr style=\"color:White;\">";
        html = html + "<td align=\"left\"><b>Settelment No :</b><b>" + Convert.ToString(Session["LastSettNo"]).Trim() + "</b></td>";
        html = html + "<tr style=\"color:White;\">";
        html = html + "<td align=\"left\"><b></b></td>";
        html = html + "</tr></table>";
        // With no trade rows, EmailTbl is left as it was (empty for the first client in a
        // request), and only norecord(1) is raised.
        if (ds.Tables[0].Rows.Count != 0)
        {

            html = html + "<table width=\"950px\" style=\"font-size:8pt;\" cellspacing=\"0\" cellpadding=\"0\" border=\"1\">";

            //Bind Header
            html = html + "<tr style=\"background-color:#BB694D;color:White;\">";
            html = html + "<td align=\"center\"><b>Scrip Name</b></td>";
            html = html + "<td align=\"center\"><b>Trade Date</b></td>";
            html = html + "<td align=\"center\"><b>Trade No</b></td>";
            html = html + "<td align=\"center\"><b>Buy Qty</b></td>";
            html = html + "<td align=\"center\"><b>Sell Qty</b></td>";
            html = html + "<td align=\"center\"><b>Trade Type</b></td>";
            html = html + "<td align=\"center\"><b>Mkt. Price</b></td>";
            html = html + "<td align=\"center\"><b>Unit Brkg</b></td>";
            html = html + "<td align=\"center\"><b>Net Rate</b></td>";
            html = html + "<td align=\"center\"><b>Amount Dr.</b></td>";
            html = html + "<td align=\"center\"><b>Amount Cr.</b></td></tr>";

            // Same counters and per-scrip state as the screen version. Grouping still depends on
            // rows ordered by ProductSeriesID, and the last non-null value per scrip is used.
            int i = 0;
            string contracts = null;
            decimal sqroffqty = 0; decimal sqroffamt = 0; decimal sectrans = 0; decimal dellevery = 0; decimal delleveryamt = 0; decimal seltrans = 0; decimal contractsum = 0;
            decimal totalbuyqty = 0, totalsellqty = 0, totalsellamt = 0, grandamt = 0;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (contracts != null && contracts != dr["ProductSeriesID"].ToString())
                {
                    //bind Sqroffqty
                    if (sqroffqty != 0 || sqroffamt != 0)
                    {
                        i++;
                        html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=4 align=\"left\">Sqr Off Profit/Loss</td>";
                        //bind Sqroffqty
                        if (sqroffqty != 0)
                        {
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(sqroffqty) + "</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                        }
                        html = html + "<td colspan=4>&nbsp;</td>";
                        if (sqroffamt != 0)
                        {
                            if (sqroffamt < 0)
                            {
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sqroffamt)) + "</td>";
                                html = html + "<td>&nbsp;</td>";
                            }
                            else
                            {
                                html = html + "<td>&nbsp;</td>";
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sqroffamt)) + "</td>";
                            }
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td>&nbsp;</td>";
                        }

                        html = html + "</tr>";
                    }
                    //bind sectrans
                    if (sectrans != 0)
                    {
                        i++;
                        html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=9 align=\"left\">Sec. Trans. Tax On Sqr-Off</td>";
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sectrans)) + "</td>";
                        html = html + "<td>&nbsp;</td>";
                        html = html + "</tr>";
                    }
                    //bind dellevery
                    if (dellevery != 0 || delleveryamt != 0)
                    {
                        i++;
                        html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=3 align=\"left\">Delivery Obligation</td>";
                        if (dellevery != 0)
                        {
                            if (dellevery < 0)
                            {
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(dellevery)) + "</td>";
                                html = html + "<td>&nbsp;</td>";
                            }
                            else
                            {
                                html = html + "<td>&nbsp;</td>";
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(dellevery) + "</td>";
                            }
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        html = html + "<td colspan=4>&nbsp;</td>";
                        if (delleveryamt != 0)
                        {
                            if (delleveryamt < 0)
                            {
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(delleveryamt)) + "</td>";
                                html = html + "<td>&nbsp;</td>";
                            }
                            else
                            {
                                html = html + "<td>&nbsp;</td>";
                                html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(delleveryamt)) + "</td>";
                            }
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        html = html + "</tr>";
                    }
                    //bind seltrans
                    if (seltrans != 0)
                    {
                        i++;
                        html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=9 align=\"left\">Sec. Trans. Tax On Delivery</td>";
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(seltrans)) + "</td>";
                        html = html + "<td>&nbsp;</td>";
                        html = html + "</tr>";
                    }
                    // Scrip net is the signed AmountDr plus AmountCr minus the delivery and
                    // square-off taxes, the same as on screen.
                    contractsum = (totalsellamt - seltrans) - sectrans;
                    totalsellamt = 0;
                    //Make Zero
                    sqroffqty = 0;
                    sqroffamt = 0;
                    sectrans = 0;
                    dellevery = 0;
                    delleveryamt = 0;
                    seltrans = 0;
                    //bind contractsum
                    if (contractsum != 0 || totalbuyqty != 0 || totalsellqty != 0)
                    {
                        html = html + "<tr style=\"background-color:lavender;\"><td colspan=3 align=\"left\">Scrip Net</td>";
                        if (totalbuyqty != 0)
                        {
                            html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(totalbuyqty)) + "</td>";
                            totalbuyqty = 0;
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                        }
                        if (totalsellqty != 0)
                        {
                            html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(totalsellqty)) + "</td>";
                            totalsellqty = 0;
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                        }

                        html = html + "<td colspan=4>&nbsp;</td>";

                        if (contractsum < 0)
                        {

                            html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(contractsum)) + "</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td align=\"right\"  style=\"color:maroon;\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(contractsum)) + "</td>";
                        }
                        grandamt = grandamt + contractsum;

                        contractsum = 0;
                        html = html + "</tr>";
                    }
                }
                i++;
                html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\">";

                if (contracts != dr["ProductSeriesID"].ToString())
                {
                    html = html + "<td align=\"left\"><b>" + dr["Instrument"] + "</b></td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }

                if (dr["Tradedate"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + dr["Tradedate"] + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["Tradeno"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + dr["Tradeno"] + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["BuyQuantity"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal(dr["BuyQuantity"].ToString())) + "</td>";
                    totalbuyqty += Convert.ToDecimal((dr["BuyQuantity"]));
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }

                if (dr["SellQuantity"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal(dr["SellQuantity"].ToString())) + "</td>";
                    totalsellqty += Convert.ToDecimal((dr["SellQuantity"]));
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }

                if (dr["BrokerageType"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"center\">" + dr["BrokerageType"] + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["UnitPrice"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(dr["UnitPrice"].ToString())) + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["UnitBrokerage"] != System.DBNull.Value)
                {
                    // Unlike the screen version, unit brokerage and net rate are formatted through
                    // the converter here.
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(dr["UnitBrokerage"].ToString())) + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["NetRatePerUnit"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(dr["NetRatePerUnit"].ToString())) + "</td>";
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["AmountDr"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(Convert.ToDecimal(dr["AmountDr"].ToString()))) + "</td>";
                    totalsellamt += Convert.ToDecimal((dr["AmountDr"]));
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                if (dr["AmountCr"] != System.DBNull.Value)
                {
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal(dr["AmountCr"].ToString())) + "</td>";
                    totalsellamt += Convert.ToDecimal((dr["AmountCr"]));
                }
                else
                {
                    html = html + "<td>&nbsp;</td>";
                }
                html = html + "</tr>";
                contracts = dr["ProductSeriesID"].ToString();
                if (dr["SqrPrLosQty"] != System.DBNull.Value)
                {
                    sqroffqty = Convert.ToDecimal(dr["SqrPrLosQty"]);
                }
                if (dr["SqrPrLosQtyAmount"] != System.DBNull.Value)
                {
                    sqroffamt = Convert.ToDecimal(dr["SqrPrLosQtyAmount"]);
                }
                if (dr["SecSqr"] != System.DBNull.Value)
                {
                    sectrans = Convert.ToDecimal(dr["SecSqr"]);
                }
                if (dr["SecSqr"] != System.DBNull.Value)
                {
                    sectrans = Convert.ToDecimal(dr["SecSqr"]);
                }
                if (dr["DelobligationQty"] != System.DBNull.Value)
                {
                    dellevery = Convert.ToDecimal(dr["DelobligationQty"]);
                }
                if (dr["DelobligationAmount"] != System.DBNull.Value)
                {
                    delleveryamt = Convert.ToDecimal(dr["DelobligationAmount"]);
                }
                if (dr["SecDlv"] != System.DBNull.Value)
                {
                    seltrans = Convert.ToDecimal(dr["SecDlv"]);
                }

            }
            if (contracts != null)
            {
                //bind Sqroffqty
                if (sqroffqty != 0 || sqroffamt != 0)
                {
                    i++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=4 align=\"left\">Sqr Off Profit/Loss</td>";
                    //bind Sqroffqty
                    if (sqroffqty != 0)
                    {
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(sqroffqty) + "</td>";
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                    }
                    html = html + "<td colspan=4>&nbsp;</td>";
                    if (sqroffamt != 0)
                    {
                        if (sqroffamt < 0)
                        {
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sqroffamt)) + "</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sqroffamt)) + "</td>";
                        }
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                        html = html + "<td>&nbsp;</td>";
                    }

                    html = html + "</tr>";
                }
                //bind sectrans
                if (sectrans != 0)
                {
                    i++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=9 align=\"left\">Sec. Trans. Tax On Sqr-Off</td>";
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(sectrans)) + "</td>";
                    html = html + "<td>&nbsp;</td>";
                    html = html + "</tr>";
                }
                //bind dellevery
                if (dellevery != 0 || delleveryamt != 0)
                {
                    i++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=3 align=\"left\">Delivery Obligation</td>";
                    if (dellevery != 0)
                    {
                        if (dellevery < 0)
                        {
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(dellevery)) + "</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(dellevery) + "</td>";
                        }
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                        html = html + "<td>&nbsp;</td>";
                    }
                    html = html + "<td colspan=4>&nbsp;</td>";
                    if (delleveryamt != 0)
                    {
                        if (delleveryamt < 0)
                        {
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(delleveryamt)) + "</td>";
                            html = html + "<td>&nbsp;</td>";
                        }
                        else
                        {
                            html = html + "<td>&nbsp;</td>";
                            html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(delleveryamt)) + "</td>";
                        }
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                        html = html + "<td>&nbsp;</td>";
                    }
                    html = html + "</tr>";
                }
                //bind seltrans
                if (seltrans != 0)
                {
                    i++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:left\"><td colspan=9 align=\"left\">Sec. Trans. Tax On Delivery</td>";
                    html = html + "<td align=\"right\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(seltrans)) + "</td>";
                    html = html + "<td>&nbsp;</td>";
                    html = html + "</tr>";
                }
                contractsum = (totalsellamt - seltrans) - sectrans;
                //bind contractsum
                if (contractsum != 0 || totalbuyqty != 0 || totalsellqty != 0)
                {
                    html = html + "<tr style=\"background-color:lavender;\"><td colspan=3 align=\"left\">Scrip Net</td>";
                    if (totalbuyqty != 0)
                    {
                        html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(totalbuyqty)) + "</td>";
                        totalbuyqty = 0;
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                    }
                    if (totalsellqty != 0)
                    {
                        html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(totalsellqty)) + "</td>";
                        totalsellqty = 0;
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                    }

                    html = html + "<td colspan=4>&nbsp;</td>";

                    if (contractsum < 0)
                    {

                        html = html + "<td align=\"right\" style=\"color:maroon;\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(contractsum)) + "</td>";
                        html = html + "<td>&nbsp;</td>";
                    }
                    else
                    {
                        html = html + "<td>&nbsp;</td>";
                        html = html + "<td align=\"right\"  style=\"color:maroon;\">" + oconverter.getFormattedvaluewithoriginalsign(Math.Abs(contractsum)) + "</td>";
                    }
                    grandamt = grandamt + contractsum;

                    contractsum = 0;
                    html = html + "</tr>";
                }
            }

            decimal charges = 0;
            html = html + "<tr style=\"height:1px;background-color:White;\"><td colspan=11>&nbsp;</td></tr><tr style=\"background-color:White;\">";
            html = html + "<td align=right colspan=11><div style=\"border: solid 1px balck;width:35%;\">";

            // Bordered charges table. Its label cells are 20% wide for most lines and 30% for STT
            // round-off, the SEBI lines and the totals.
            html = html + "<table width=\"100%\" style=\"font-size:8pt;\" cellspacing=\"0\" cellpadding=\"0\" border=\"1\">";

            if (ds.Tables[1].Rows.Count > 0)
            {
                if (ds.Tables[1].Rows[0]["Servicetaxonbrkg"] != System.DBNull.Value)
                {
                    html = html + "<tr><td align=left style=\"width:20%;\">Serv Tax & Cess on Brokerage :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Servicetaxonbrkg"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Servicetaxonbrkg"]));
                }

                if (ds.Tables[1].Rows[0]["Temp_TranCharge"] != System.DBNull.Value)
                {
                    html = html + "<tr><td align=left style=\"width:20%;\">Transaction Charges :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_TranCharge"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_TranCharge"]));
                }

                if (ds.Tables[1].Rows[0]["charges"] != System.DBNull.Value)
                {

                    html = html + "<tr><td align=left style=\"width:20%;\">Serv Tax & Cess on Tran Charge:</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["charges"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["charges"]));
                }
                if (ds.Tables[1].Rows[0]["Temp_TotalStamduty"] != System.DBNull.Value)
                {

                    html = html + "<tr><td align=left style=\"width:20%;\">Stamp Duty:</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_TotalStamduty"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_TotalStamduty"]));
                }

                if (ds.Tables[1].Rows[0]["Temp_SBCAmount"] != System.DBNull.Value)
                {

                    html = html + "<tr><td align=left style=\"width:20%;\">Swachh Bharat Cess:</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_SBCAmount"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_SBCAmount"]));
                }

                if (ds.Tables[1].Rows[0]["Temp_KKCAmount"] != System.DBNull.Value)
                {

                    html = html + "<tr><td align=left style=\"width:20%;\">Krishi Kalyan Cess:</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_KKCAmount"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_KKCAmount"]));
                }

                if (ds.Tables[1].Rows[0]["SttaxSummary_RoundOffAmount"] != System.DBNull.Value)
                {
                    html = html + "<tr><td align=left style=\"width:30%;\">STT Round Off :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[1].Rows[0]["SttaxSummary_RoundOffAmount"].ToString())) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["SttaxSummary_RoundOffAmount"]));
                }

                // The SEBI lines depend on the same ViewState flag as on screen, so they follow
                // the date that SEBIFEE() saw during this request.
                if (ViewState["SEBIFEE"].ToString() == "YES")
                {
                    if (ds.Tables[1].Rows[0]["sebifee"] != System.DBNull.Value)
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">SEBI Fee :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[1].Rows[0]["sebifee"].ToString())) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                        charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["sebifee"]));
                    }

                    if (ds.Tables[1].Rows[0]["Temp_ServicTaxSebi"] != System.DBNull.Value)
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\"> Service Tax On Sebi :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[1].Rows[0]["Temp_ServicTaxSebi"].ToString())) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                        charges = charges + Convert.ToDecimal((ds.Tables[1].Rows[0]["Temp_ServicTaxSebi"]));
                    }
                }
            }
            html = html + "<tr><td align=left style=\"width:30%;\">Total Charges :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(charges)) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
            if (grandamt - charges < 0)
            {

                html = html + "<tr><td align=left style=\"width:30%;\"><u>Gross Bill Amount :</u></td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(grandamt - charges)) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
            }
            else
            {
                html = html + "<tr><td align=left style=\"width:30%;\"><u>Gross Bill Amount :</u></td><td style=\"width:10%;\"> &nbsp;</td><td align=\"right\" style=\"width:10%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(grandamt - charges)) + "</td></tr>";
            }
            if (ds.Tables[2].Rows.Count > 0)
            {
                if (ds.Tables[2].Rows[0]["roundoff"] != System.DBNull.Value)
                {
                    if (Convert.ToDecimal(ds.Tables[2].Rows[0]["roundoff"]) < 0)
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">Round Off Adjustment :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[2].Rows[0]["roundoff"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    }
                    else
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">Round Off Adjustment :</td><td style=\"width:10%;\"> &nbsp;</td><td align=\"right\" style=\"width:10%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[2].Rows[0]["roundoff"].ToString()))) + "</td></tr>";
                    }
                }
                if (ds.Tables[2].Rows[0]["sumnetamount"] != System.DBNull.Value)
                {
                    if (Convert.ToDecimal(ds.Tables[2].Rows[0]["sumnetamount"]) < 0)
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">Net Amount Receivable By Us: :</td><td align=\"right\" style=\"width:13%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[2].Rows[0]["sumnetamount"].ToString()))) + "</td><td style=\"width:7%;\"> &nbsp;</td></tr>";
                    }
                    else
                    {
                        html = html + "<tr><td align=left style=\"width:30%;\">Net Amount Payable To You :</td><td style=\"width:10%;\"> &nbsp;</td><td align=\"right\" style=\"width:10%;\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Math.Abs(Convert.ToDecimal(ds.Tables[2].Rows[0]["sumnetamount"].ToString()))) + "</td></tr>";
                    }
                }
            }





            html = html + "</table></div></td></tr>";

            #region Delivery
            if (ds.Tables[3].Rows.Count > 0)
            {
                // The delivery summary uses a 950px inner table to match the trade table width.
                html = html + "<tr><td colspan=11 align=left style=\"background-color:white\"><table width=\"950px\" style=\"font-size:8pt;\" cellspacing=\"0\" cellpadding=\"0\" border=\"1\">";
                html = html + "<tr><td style=\"background-color:lavender\" colspan=4>Delivery Position Summary</td></tr>";
                //Bind Header
                html = html + "<tr  style=\"background-color: #FFD4AA; color: Black;\">";
                html = html + "<td align=\"center\"><b>Scrip Name</b></td>";
                html = html + "<td align=\"center\"><b>ISIN</b></td>";
                html = html + "<td align=\"center\"><b>Receivable From You</b></td>";
                html = html + "<td align=\"center\"><b>Payable To You</b></td>";
                html = html + "</tr>";
                int j = 0;
                foreach (DataRow dr in ds.Tables[3].Rows)
                {
                    //bind datasource

                    j++;
                    html = html + "<tr style=\"background-color: " + GetRowColor(j) + " ;text-align:left\">";


                    html = html + "<td align=\"left\">" + dr["Instrument"] + "</td>";

                    html = html + "<td align=\"center\">" + dr["isin_number"] + "</td>";


                    if (dr["receivablefru"] != System.DBNull.Value)
                    {
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(Convert.ToDecimal(dr["receivablefru"].ToString()))) + "</td>";
                    }
                    else
                    {
                        html = html + "<td >&nbsp;</td>";
                    }

                    if (dr["paybletou"] != System.DBNull.Value)
                    {
                        html = html + "<td align=\"right\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(Convert.ToDecimal(dr["paybletou"].ToString()))) + "</td>";
                    }
                    else
                    {
                        html = html + "<td >&nbsp;</td>";
                    }
                    html = html + "</tr>";

                }

                html = html + "</table></td></tr>";
            }

            html = html + "</table>";

            // This is the only output of the method; the email loops read it as the body right
            // after procedureEmail returns.
            EmailTbl = html;

            #endregion
            ds.Dispose();
            // Registers displayresult for the page. When called repeatedly in one request, the
            // shared key keeps it to a single script.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "displaygrid", "displayresult();", true);
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "norecord(1);", true);
        }

    }

    /// <summary>
    /// Same query as procedure(), with the client taken from CID.Value, but it renders through
    /// HtmlDisplayEmail, so the result ends up in EmailTbl rather than on screen. It resets and
    /// refills the shared ds.
    /// </summary>
    private void procedureEmail()
    {
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand sqlcmd = new SqlCommand();
            sqlcmd.Connection = con;
            sqlcmd.CommandText = "[Sp_ObligationStatementCM]";
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            sqlcmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());

            sqlcmd.Parameters.AddWithValue("@MasterSegment", HttpContext.Current.Session["ExchangeSegmentID"].ToString());
            sqlcmd.Parameters.AddWithValue("@ClientsID", CID.Value);
            sqlcmd.Parameters.AddWithValue("@fordate", dtfor.Value);
            sqlcmd.Parameters.AddWithValue("@SettNo", Session["LastSettNo"].ToString().Substring(0, 7));
            sqlcmd.Parameters.AddWithValue("@SettType", Session["LastSettNo"].ToString().Substring(7, 1));
            SqlDataAdapter sqladp = new SqlDataAdapter();
            sqladp.SelectCommand = sqlcmd;
            sqlcmd.CommandTimeout = 0;
            ds.Reset();
            sqladp.Fill(ds);
            sqladp.Dispose();
            HtmlDisplayEmail();

        }
    }

    /// <summary>
    /// Ledger entry for a single client, with all inputs taken from the query string (ClientID,
    /// Compid, SegID, SettNo) instead of the session. It first checks that the company matches the
    /// session and that the client belongs to the user's branch hierarchy. It then finds the
    /// settlement's start date, refreshes the SEBI flag, fetches the detail through
    /// Sp_ObligationStatementCM and renders it with HtmlDisplay.
    /// </summary>
    private void procedurefromLedger()
    {//single Client
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            string result = null;
            string mastersegment = null;
            // Branch membership test. The comma list in userbranchHierarchy is wrapped in commas
            // and matched against the client's branch surrounded by commas. For example, hierarchy
            // 3,7,12 becomes ,3,7,12, which matches %,7,% for branch 7 but not %,1,% for branch 1,
            // so a number never matches as part of another.
            SqlCommand ownercmd = new SqlCommand("select cnt_internalId from tbl_master_contact where cnt_internalId=@ClientID and ','+@BranchId+',' like '%,'+cast(cnt_branchId as varchar)+',%'");
            ownercmd.Parameters.AddWithValue("@ClientID", Request.QueryString["ClientID"].ToString());
            ownercmd.Parameters.AddWithValue("@BranchId", Session["userbranchHierarchy"].ToString());
            // A company that differs from the session, or no matching contact, stops processing
            // here with norecord(1).
            if (Request.QueryString["Compid"].ToString() != Session["LastCompany"].ToString() || oDBEngine.FillTable(ownercmd).Rows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "norecord(1);", true);
                return;
            }
            // Builds the exchange short name and the segment joined by a dash for the given SegID,
            // and the first row must exist. The two texts compared below map to the master segment
            // values passed on; any other text leaves mastersegment null.
            DataTable dtsegment = oDBEngine.GetDataTable("tbl_master_companyExchange,tbl_master_exchange"
                    , "exh_shortname+'-'+exch_segmentid", " exch_exchID=exh_cntID and exch_internalID=" + Convert.ToInt32(Request.QueryString["SegID"].ToString()));
            if (dtsegment.Rows[0][0].ToString() == "BSE-CM")
            {
                mastersegment = "4";
            }
            else if (dtsegment.Rows[0][0].ToString() == "NSE-CM")
            {
                mastersegment = "1";
            }


            string[,] result_s;
            // The query-string settlement number gives characters 0-6 as the number and character
            // 8 as the type suffix. It therefore carries one more character before the suffix than
            // the session form used elsewhere. Single quotes are doubled to keep each SQL literal
            // well formed.
            result_s = oDBEngine.GetFieldValue("Master_Settlements", "Settlements_StartDateTime", "settlements_Number='" + Request.QueryString["SettNo"].ToString().Substring(0, 7).Replace("'", "''") + "' and settlements_TypeSuffix='" + Request.QueryString["SettNo"].ToString().Substring(8, 1).Replace("'", "''") + "' and Settlements_ExchangeSegmentID='" + mastersegment + "'", 1);
            // When found, the start date becomes the page date and SEBIFEE() is run again, because
            // the call in Page_Load saw the editor before this date was set. When not found,
            // result stays null, and that is what @fordate receives.
            if (result_s[0, 0] != "n")
            {
                result = result_s[0, 0].ToString();
                dtfor.Value = Convert.ToDateTime(result);
                SEBIFEE();
            }
            SqlCommand sqlcmd = new SqlCommand();
            sqlcmd.Connection = con;
            sqlcmd.CommandText = "[Sp_ObligationStatementCM]";
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Request.QueryString["SegID"].ToString()));
            sqlcmd.Parameters.AddWithValue("@Companyid", Request.QueryString["Compid"].ToString());
            sqlcmd.Parameters.AddWithValue("@MasterSegment", mastersegment);
            sqlcmd.Parameters.AddWithValue("@ClientsID", Request.QueryString["ClientID"].ToString());
            // The date parameter is the settlement start date found above, not the editor's value,
            // although the two are equal whenever the lookup succeeded.
            sqlcmd.Parameters.AddWithValue("@fordate", result);
            sqlcmd.Parameters.AddWithValue("@SettNo", Request.QueryString["SettNo"].ToString().Substring(0, 7));
            sqlcmd.Parameters.AddWithValue("@SettType", Request.QueryString["SettNo"].ToString().Substring(8, 1));
            SqlDataAdapter sqladp = new SqlDataAdapter();
            sqladp.SelectCommand = sqlcmd;
            sqlcmd.CommandTimeout = 0;
            ds.Reset();
            sqladp.Fill(ds);
            sqladp.Dispose();
            // HtmlDisplay sees the date query string and registers Ledger() instead of the normal
            // display scripts.
            HtmlDisplay();
        }
    }

    /// <summary>
    /// Bulk email without loading the screen first. It runs Sp_ObligationStatementCMCLIENT again
    /// with the same inputs as displayCMClient (rbUser A still clears the selected client), then
    /// builds and sends one statement per client. Unlike displayCMClient, it does not store the
    /// list in ViewState or change CurrentPage and LastPage.
    /// </summary>
    protected void btnemail_Click(object sender, EventArgs e)
    {
        #region Getting Clients
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {

            SqlCommand sqlcmd = new SqlCommand();
            sqlcmd.Connection = con;
            sqlcmd.CommandText = "[Sp_ObligationStatementCMCLIENT]";
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddWithValue("@fordate", dtfor.Value);
            sqlcmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            sqlcmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
            sqlcmd.Parameters.AddWithValue("@BranchId", Session["userbranchHierarchy"]);
            sqlcmd.Parameters.AddWithValue("@SettNo", Session["LastSettNo"].ToString().Substring(0, 7));
            sqlcmd.Parameters.AddWithValue("@SettType", Session["LastSettNo"].ToString().Substring(7, 1));
            if (rbUser.Value.ToString() == "A")
            {
                clientid.Value = "";
            }
            if (clientid.Value == "")
            {

                sqlcmd.Parameters.AddWithValue("@ClientsID", "NA");
            }
            else { sqlcmd.Parameters.AddWithValue("@ClientsID", clientid.Value); }

            SqlDataAdapter sqladp = new SqlDataAdapter(sqlcmd);
            sqlcmd.CommandTimeout = 0;
            dtClients.Reset();
            sqladp.Fill(dtClients);

        }
        #endregion
        #region Getting Email Body
        // Each client's detail is fetched with procedureEmail and sent, and the loop goes on after
        // a failed send.
        for (int k = 0; k < dtClients.Rows.Count; k++)
        {

            string subject = oconverter.ArrangeDate2(dtfor.Value.ToString());
            #region newConvertCR
            CName.Text = dtClients.Rows[k]["Name"].ToString();
            CID.Value = dtClients.Rows[k]["CustomerTrades_CustomerID"].ToString();
            // Refills ds and EmailTbl for this client; CName and CID are left on the last client
            // processed.
            procedureEmail();
            string body = EmailTbl.ToString();
            string toid = CID.Value;
            string filename = subject;
            string headText = "Bill For Date:" + subject;
            bool sent = oDBEngine.SendReport(body, toid, filename, headText);
            // Reload(1) marks a success and Reload(2) a failure. Each key is registered once per
            // request, so a run with mixed results registers both scripts.
            if (sent)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "fail1", "Reload(1);", true);
                body = "";
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "fail", "Reload(2);", true);
            }

            #endregion
        }
        #endregion
    }

}
