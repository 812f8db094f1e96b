/*
 * Drives an add-or-edit form for settlement records in Master_Settlements. Page_Load checks the
 * session, picks which input row to show from the company's exchange segment, seeds default dates
 * and, on the first request, calls ShowForm. ShowForm fills the financial-year and settlement-type
 * lists and, when editing, loads the stored record into the controls. It also stores the record
 * key in Session["KeyVal"], with 0 meaning a new record. On a later postback btnSave_Click reads
 * that key and either updates the row through DBEngine or inserts through the SettlementInsert
 * stored procedure, while btnSub_Click creates one year-long Futures settlement when the segment
 * has none for the chosen year.
 */
#region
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
using System.Web.SessionState;
#endregion
public partial class management_calendar : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Record key parsed from the id query string in ShowForm. Page fields are rebuilt on every
    /// request, so this value is gone by the time a postback arrives, which is why ShowForm also
    /// copies it to Session["KeyVal"].
    /// </summary>
    int ID;
    /// <summary>
    /// Working strings for the handlers: createuser, createdate, lastmodifyuser and modifydate feed
    /// the save, addsegment holds the segment code taken from an ADD id, and segid is the segment
    /// id written by an update.
    /// </summary>
    string createdate,createuser,lastmodifyuser,modifydate,addsegment,ar2,segid;
    /// <summary>
    /// Receives the selected type text split at '[': index 0 is the type name and index 1 is the
    /// suffix with its closing bracket. The three initial slots are replaced by whatever Split
    /// returns.
    /// </summary>
    string[] typeparts = new string[3];
    string settlementtype,suffixtext;
    /// <summary>
    /// Suffix text split at ']', so index 0 is the bare suffix; for example "N]" gives {"N", ""}.
    /// </summary>
    string[] suffixparts = new string[] { };
    string insertresult,strlock;
    /// <summary>
    /// Built per page instance from the DBConnectionDefault app setting; every query except the
    /// stored-procedure insert goes through it.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Runs on every request. The order matters: the default dates are written before ShowForm
    /// runs, so on an ADD page they stay, while on an edit page ShowForm overwrites them from the
    /// stored row.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Registered on every request, postbacks included, and before the session check, so the
        // client PageLoad function runs even when the user is then signed off.
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script>PageLoad()</script>");
        if (!IsPostBack && HttpContext.Current.Session["userid"] != null)
        {
            // Reads the company detail for the session's exchange segment and uses its first row;
            // an empty table makes Rows[0] throw.
            DataTable dtall = oDBEngine.GetCompanyDetail(Session["ExchangeSegmentID"].ToString(), true);
            string dtexchid = dtall.Rows[0]["Exch_SegmentID"].ToString();
            // Only a "CM" segment shows TrAll and gets default dates. Any other value shows
            // trSelect and leaves the date controls untouched here.
            if (dtexchid.Trim() != "CM")
            {
                TrAll.Visible = false;
                trSelect.Visible = true;
            }
            else
            {
                TrAll.Visible = true;
                trSelect.Visible = false;
                // Without OpenSettlementForYear the defaults are based on the database's current
                // date.
                if (Request.QueryString["OpenSettlementForYear"] == null)
                {

                    DateTime StartDate = oDBEngine.GetDate();
                    Dateedit.Date = StartDate;
                    Dateendedit.Date = StartDate;
                    // The pay-in, pay-out, delivery and confirmation dates default to two days
                    // after the start. For a start on day D, all five show D+2 while start and end
                    // both stay at D.
                    Datepayinedit.Date = StartDate.AddDays(2);
                    Datepayoutedit.Date = StartDate.AddDays(2);
                    Datedelpayinedit.Date = StartDate.AddDays(2);
                    Datedelpayoutedit.Date = StartDate.AddDays(2);
                    Dateconfedit.Date = StartDate.AddDays(2);
                }
                else
                {
                    // With OpenSettlementForYear, the start is that year's FinYear_StartDate.
                    // Quotes in the code are doubled so it stays inside one SQL string literal,
                    // and only cell [0,0] of the result is converted.
                    DateTime StartDate = Convert.ToDateTime(oDBEngine.GetFieldValue("Master_FinYear", "FinYear_StartDate", "FinYear_Code='" + Request.QueryString["OpenSettlementForYear"].Replace("'", "''") + "'", 1)[0, 0]);

                    Dateedit.Date = StartDate;
                    Dateendedit.Date = StartDate;
                    Datepayinedit.Date = StartDate.AddDays(2);
                    Datepayoutedit.Date = StartDate.AddDays(2);
                    Datedelpayinedit.Date = StartDate.AddDays(2);
                    Datedelpayoutedit.Date = StartDate.AddDays(2);
                    Dateconfedit.Date = StartDate.AddDays(2);
                }
            }
        }
        // This check also covers postbacks: without a userid the client SignOff script is
        // registered and the rest of the load, ShowForm included, is skipped.
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }
        // The form is filled only on the first request. On postbacks the controls keep their
        // posted values, which btnSave_Click and btnSub_Click then read.
        if (!IsPostBack)
        {
            ShowForm();
        }
    }
    /// <summary>
    /// Fills the lists and, for an edit, the controls. An id containing "ADD" ends the method right
    /// after the type list is built, so nothing is read from Master_Settlements and the Page_Load
    /// date defaults remain. Any other id is treated as an integer settlement key.
    /// </summary>
    private void ShowForm()
    {
        //Combo Of FinYear
        string[,] FinYear = oDBEngine.GetFieldValue("Master_FinYear ", " FinYear_Code as ID,FinYear_Code as Name ", null, 2, " FinYear_Code desc ");
        // The year list is filled only when the first returned cell is not "n". The descending
        // sort puts the newest codes first.
        if (FinYear[0, 0] != "n")
        {
            oDBEngine.AddDataToDropDownList(FinYear, cmbFinYear);
        }
        
        // The id query string selects the mode: text containing ADD means a new record, and
        // anything else is read as a settlement key.
        string Type=Request.QueryString["id"].ToString();
        string strsegment;
        if (Type.Contains("ADD"))
        {

            // Only the last two '/' parts are used. For example, id "ADD/18" splits to
            // {"ADD","18"}, giving ar2 = "ADD" and addsegment = "18", which selects the 13-entry
            // list below.
            string[] segadd = Request.QueryString["id"].ToString().Split('/');

            ar2 = segadd[segadd.Length - 2];
            addsegment = segadd[segadd.Length - 1];
            // A KeyVal of 0 tells btnSave_Click to insert rather than update.
            Session["KeyVal"] = 0;
            // Each item uses the same text for value and display. On save, the text before the
            // first '[' becomes the type name and the characters up to the next ']' become the
            // suffix.
            if (addsegment == "7" || addsegment == "31")
            {
                // Segments 7 and 31 share this 20-entry list for new records.
                string[,] strType = new string[20, 2];
                strType[0, 0] = "Normal Auction[A]";
                strType[0, 1] = "Normal Auction[A]";
                strType[1, 0] = "Company Objection[B]";
                strType[1, 1] = "Company Objection[B]";
                strType[2, 0] = "Futures Auction[D]";
                strType[2, 1] = "Futures Auction[D]";
                strType[3, 0] = "SLBS - First Leg[L]";
                strType[3, 1] = "SLBS - First Leg[L]";
                strType[4, 0] = "Normal Rolling[N]";
                strType[4, 1] = "Normal Rolling[N]";
                strType[5, 0] = "Limited Physical[O]";
                strType[5, 1] = "Limited Physical[O]";
                strType[6, 0] = "SLBS - Reverse Leg[P]";
                strType[6, 1] = "SLBS - Reverse Leg[P]";
                strType[7, 0] = "SLBS - Auction[Q]";
                strType[7, 1] = "SLBS - Auction[Q]";
                strType[8, 0] = "Mutual Fund Services[U]";
                strType[8, 1] = "Mutual Fund Services[U]";
                strType[9, 0] = "Trade For Trade - Rolling[W]";
                strType[9, 1] = "Trade For Trade - Rolling[W]";
                strType[10, 0] = "TFT Auction/BuyBack[X]";
                strType[10, 1] = "TFT Auction/BuyBack[X]";
                strType[11, 0] = "Trade For Trade(T+1) [Z]";
                strType[11, 1] = "Trade For Trade(T+1) [Z]";
                strType[12, 0] = "User Defined Normal[9]";
                strType[12, 1] = "User Defined Normal[9]";
                strType[13, 0] = "User Defined T2T[8]";
                strType[13, 1] = "User Defined T2T[8]";
                strType[14, 0] = "Corporate Action[C]";
                strType[14, 1] = "Corporate Action[C]";
                strType[15, 0] = "OFS[H]";
                strType[15, 1] = "OFS[H]";
                strType[16, 0] = "OFS2[T]";
                strType[16, 1] = "OFS2[T]";
                strType[17, 0] = "Futures[F]";
                strType[17, 1] = "Futures[F]";
                strType[18, 0] = "Normal Rolling(T+1) [M]";
                strType[18, 1] = "Normal Rolling(T+1) [M]";
                strType[19, 0] = "Normal Rolling(T+0) [5]";
                strType[19, 1] = "Normal Rolling(T+0) [5]";
                oDBEngine.AddDataToDropDownListToAspx(strType, ddltype, false);
            }
            else if (addsegment == "18")
            {
                // Segment 18 has 13 types with its own suffix letters. D here means Normal Rolling
                // Auction, while in the 7/31 list it means Futures Auction.
                string[,] strType = new string[13, 2];
                strType[0, 0] = "Normal Rolling Auction[D]";
                strType[0, 1] = "Normal Rolling Auction[D]";
                strType[1, 0] = "Normal Rolling[W]";
                strType[1, 1] = "Normal Rolling[W]";
                strType[2, 0] = "Trade For Trade - Rolling[Z]";
                strType[2, 1] = "Trade For Trade - Rolling[Z]";
                strType[3, 0] = "User Defined Normal[9]";
                strType[3, 1] = "User Defined Normal[9]";
                strType[4, 0] = "User Defined T2T[8]";
                strType[4, 1] = "User Defined T2T[8]";
                strType[5, 0] = "Corporate Action[C]";
                strType[5, 1] = "Corporate Action[C]";
                strType[6, 0] = "TFT Auction[Y]";
                strType[6, 1] = "TFT Auction[Y]";
                strType[7, 0] = "ITP SME Segment[I]";
                strType[7, 1] = "ITP SME Segment[I]";
                strType[8, 0] = "OFS[O]";
                strType[8, 1] = "OFS[O]";
                strType[9, 0] = "OFS2[P]";
                strType[9, 1] = "OFS2[P]";
                strType[10, 0] = "BuyBack[B]";
                strType[10, 1] = "BuyBack[B]";
                strType[11, 0] = "Normal Rolling(T+1) [M]";
                strType[11, 1] = "Normal Rolling(T+1) [M]";
                strType[12, 0] = "Trade For Trade(T+1) [N]";
                strType[12, 1] = "Trade For Trade(T+1) [N]";
                oDBEngine.AddDataToDropDownListToAspx(strType, ddltype, false);
            }
            else if (addsegment == "26")
            {
                // Segment 26 has five types, spelled "User-Defined" with a hyphen, unlike the
                // other lists.
                string[,] strType = new string[5, 2];
                strType[0, 0] = "Normal Rolling [A]";
                strType[0, 1] = "Normal Rolling [A]";
                strType[1, 0] = "Trade For Trade [B]";
                strType[1, 1] = "Trade For Trade [B]";
                strType[2, 0] = "Normal Auction [D]";
                strType[2, 1] = "Normal Auction [D]";
                strType[3, 0] = "User-Defined Normal [9]";
                strType[3, 1] = "User-Defined Normal [9]";
                strType[4, 0] = "User-Defined T2T [8]";
                strType[4, 1] = "User-Defined T2T [8]";
                oDBEngine.AddDataToDropDownListToAspx(strType, ddltype, false);
            }
            else
            {
                // Any other segment code gets only Futures[F], which is also preselected.
                string[,] strType = new string[1, 2];
                strType[0, 0] = "Futures[F]";
                strType[0, 1] = "Futures[F]";
                oDBEngine.AddDataToDropDownListToAspx(strType, ddltype, false);
                ddltype.Value = "Futures[F]";
            }
            return;
        }
        else
        {
            // Editing uses the segment stored in the session as userlastsegment rather than one
            // taken from the id.
            strsegment = HttpContext.Current.Session["userlastsegment"].ToString();
            if (strsegment == "7" || strsegment=="31")
            {
                // The edit list for 7/31 has 21 entries: the ADD list plus "Others [O]", which is
                // the fallback selection for an unmatched stored type below.
                string[,] strType = new string[21, 2];
                strType[0, 0] = "Normal Auction[A]";
                strType[0, 1] = "Normal Auction[A]";
                strType[1, 0] = "Company Objection[B]";
                strType[1, 1] = "Company Objection[B]";
                strType[2, 0] = "Futures Auction[D]";
                strType[2, 1] = "Futures Auction[D]";
                strType[3, 0] = "SLBS - First Leg[L]";
                strType[3, 1] = "SLBS - First Leg[L]";
                strType[4, 0] = "Normal Rolling[N]";
                strType[4, 1] = "Normal Rolling[N]";
                strType[5, 0] = "Limited Physical[O]";
                strType[5, 1] = "Limited Physical[O]";
                strType[6, 0] = "SLBS - Reverse Leg[P]";
                strType[6, 1] = "SLBS - Reverse Leg[P]";
                strType[7, 0] = "SLBS - Auction[Q]";
                strType[7, 1] = "SLBS - Auction[Q]";
                strType[8, 0] = "Mutual Fund Services[U]";
                strType[8, 1] = "Mutual Fund Services[U]";
                strType[9, 0] = "Trade For Trade - Rolling[W]";
                strType[9, 1] = "Trade For Trade - Rolling[W]";
                strType[10, 0] = "TFT Auction/BuyBack[X]";
                strType[10, 1] = "TFT Auction/BuyBack[X]";
                strType[11, 0] = "Trade For Trade(T+1) [Z]";
                strType[11, 1] = "Trade For Trade(T+1) [Z]";
                strType[12, 0] = "User Defined Normal[9]";
                strType[12, 1] = "User Defined Normal[9]";
                strType[13, 0] = "User Defined T2T[8]";
                strType[13, 1] = "User Defined T2T[8]";
                strType[14, 0] = "Corporate Action[C]";
                strType[14, 1] = "Corporate Action[C]";
                strType[15, 0] = "OFS[H]";
                strType[15, 1] = "OFS[H]";
                strType[16, 0] = "OFS2[T]";
                strType[16, 1] = "OFS2[T]";
                strType[17, 0] = "Futures[F]";
                strType[17, 1] = "Futures[F]";
                strType[18, 0] = "Normal Rolling(T+1) [M]";
                strType[18, 1] = "Normal Rolling(T+1) [M]";
                strType[19, 0] = "Others [O]";
                strType[19, 1] = "Others [O]";
                strType[20, 0] = "Normal Rolling(T+0) [5]";
                strType[20, 1] = "Normal Rolling(T+0) [5]";
                oDBEngine.AddDataToDropDownListToAspx(strType, ddltype, false);
            }
            else if (strsegment == "18")
            {
                string[,] strType = new string[13, 2];
                strType[0, 0] = "Normal Rolling Auction[D]";
                strType[0, 1] = "Normal Rolling Auction[D]";
                strType[1, 0] = "Normal Rolling[W]";
                strType[1, 1] = "Normal Rolling[W]";
                strType[2, 0] = "Trade For Trade - Rolling[Z]";
                strType[2, 1] = "Trade For Trade - Rolling[Z]";
                strType[3, 0] = "User Defined Normal[9]";
                strType[3, 1] = "User Defined Normal[9]";
                strType[4, 0] = "User Defined T2T[8]";
                strType[4, 1] = "User Defined T2T[8]";
                strType[5, 0] = "Corporate Action[C]";
                strType[5, 1] = "Corporate Action[C]";
                strType[6, 0] = "TFT Auction[Y]";
                strType[6, 1] = "TFT Auction[Y]";
                strType[7, 0] = "ITP SME Segment[I]";
                strType[7, 1] = "ITP SME Segment[I]";
                strType[8, 0] = "OFS[O]";
                strType[8, 1] = "OFS[O]";
                strType[9, 0] = "OFS2[P]";
                strType[9, 1] = "OFS2[P]";
                strType[10, 0] = "BuyBack[B]";
                strType[10, 1] = "BuyBack[B]";
                strType[11, 0] = "Normal Rolling(T+1) [M]";
                strType[11, 1] = "Normal Rolling(T+1) [M]";
                strType[12, 0] = "Trade For Trade(T+1) [N]";
                strType[12, 1] = "Trade For Trade(T+1) [N]";
                oDBEngine.AddDataToDropDownListToAspx(strType, ddltype, false);
            }
            else if (strsegment == "26")
            {
                string[,] strType = new string[5, 2];
                strType[0, 0] = "Normal Rolling [A]";
                strType[0, 1] = "Normal Rolling [A]";
                strType[1, 0] = "Trade For Trade [B]";
                strType[1, 1] = "Trade For Trade [B]";
                strType[2, 0] = "Normal Auction [D]";
                strType[2, 1] = "Normal Auction [D]";
                strType[3, 0] = "User-Defined Normal [9]";
                strType[3, 1] = "User-Defined Normal [9]";
                strType[4, 0] = "User-Defined T2T [8]";
                strType[4, 1] = "User-Defined T2T [8]";
                oDBEngine.AddDataToDropDownListToAspx(strType, ddltype, false);
            }
            else
            {
                string[,] strType = new string[1, 2];
                strType[0, 0] = "Futures[F]";
                strType[0, 1] = "Futures[F]";
                oDBEngine.AddDataToDropDownListToAspx(strType, ddltype, false);
                ddltype.Value = "Futures[F]";
            }
        }

        // For an edit, the id is parsed as an integer, and Int32.Parse throws FormatException on
        // non-numeric text. The key is kept in the session because the ID field does not survive
        // to the save postback.
        if (Request.QueryString["id"] != null)
        {
            ID = Int32.Parse(Request.QueryString["id"]);
            Session["KeyVal"] = ID;
        }
        
        string[,] strDetails;
        if (ID != 0)
        {
            // Ten columns, indexed below as 0 type, 1 number, 2 to 8 the seven dates in control
            // order, and 9 the lock flag.
            strDetails = oDBEngine.GetFieldValue("Master_Settlements", "Settlements_Type,Settlements_Number,Settlements_StartDateTime,Settlements_EndDateTime,Settlements_FundsPayin,Settlements_FundsPayout,Settlements_DeliveryPayin,Settlements_DeliveryPayout,Settlements_CustConfirmDate,Settlements_IsLocked", " Settlements_ID=" + ID, 10);
        }
        else
        {
            strDetails = oDBEngine.GetFieldValue("Master_Settlements", "Settlements_Type,Settlements_Number,Settlements_StartDateTime,Settlements_EndDateTime,Settlements_FundsPayin,Settlements_FundsPayout,Settlements_DeliveryPayin,Settlements_DeliveryPayout,Settlements_CustConfirmDate,Settlements_IsLocked", " Settlements_ID=" + ID, 10);
        }

        #region Settlement type selection
        // Maps the stored type name back to its list text, and the same name can map to a
        // different suffix per segment: "Normal Rolling" becomes [W] for 18, [A] for 26 and [N]
        // otherwise. The comparisons trim the stored value, so a name saved with a trailing space,
        // such as "Normal Rolling(T+1) " split from "Normal Rolling(T+1) [M]", still matches.
        if (strsegment == "18")
        {
            if (strDetails[0, 0].ToString().Trim() == "Normal Rolling Auction")
            {
                ddltype.Value = "Normal Rolling Auction[D]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Normal Rolling")
            {
                ddltype.Value = "Normal Rolling[W]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Trade For Trade - Rolling")
            {
                ddltype.Value = "Trade For Trade - Rolling[Z]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "User Defined Normal")
            {
                ddltype.Value = "User Defined Normal[9]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "User Defined T2T")
            {
                ddltype.Value = "User Defined T2T[8]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Corporate Action")
            {
                ddltype.Value = "Corporate Action[C]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "TFT Auction")
            {
                ddltype.Value = "TFT Auction[Y]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "ITP SME Segment")
            {
                ddltype.Value = "ITP SME Segment[I]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "OFS")
            {
                ddltype.Value = "OFS[O]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "OFS2")
            {
                ddltype.Value = "OFS2[P]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "BuyBack")
            {
                ddltype.Value = "BuyBack[B]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Normal Rolling(T+1)")
            {
                ddltype.Value = "Normal Rolling(T+1) [M]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Trade For Trade(T+1)")
            {
                ddltype.Value = "Trade For Trade(T+1) [N]";
            }
        }
        else if (strsegment == "26")
        {
            // An unmatched name in this branch leaves ddltype.Value unchanged.
            if (strDetails[0, 0].ToString().Trim() == "Normal Rolling")
            {
                ddltype.Value = "Normal Rolling [A]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Trade For Trade")
            {
                ddltype.Value = "Trade For Trade [B]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Normal Auction")
            {
                ddltype.Value = "Normal Auction [D]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "User-Defined Normal")
            {
                ddltype.Value = "User-Defined Normal [9]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "User-Defined T2T")
            {
                ddltype.Value = "User-Defined T2T [8]";
            }
        }
        else
        {
            // Every segment other than 18 and 26 lands here, including the Futures-only case. Only
            // this branch has a final else, which selects "Others [O]".
            if (strDetails[0, 0].ToString().Trim() == "Normal Auction")
            {
                ddltype.Value = "Normal Auction[A]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Company Objection")
            {
                ddltype.Value = "Company Objection[B]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Futures Auction")
            {
                ddltype.Value = "Futures Auction[D]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "SLBS - First Leg")
            {
                ddltype.Value = "SLBS - First Leg[L]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Normal Rolling")
            {
                ddltype.Value = "Normal Rolling[N]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Limited Physical")
            {
                ddltype.Value = "Limited Physical[O]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "SLBS - Reverse Leg")
            {
                ddltype.Value = "SLBS - Reverse Leg[P]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "SLBS - Auction")
            {
                ddltype.Value = "SLBS - Auction[Q]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Mutual Fund Services")
            {
                ddltype.Value = "Mutual Fund Services[U]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Trade For Trade - Rolling")
            {
                ddltype.Value = "Trade For Trade - Rolling[W]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "TFT Auction/BuyBack")
            {
                ddltype.Value = "TFT Auction/BuyBack[X]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Trade For Trade[Z]")
            {
                ddltype.Value = "Trade For Trade[Z]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "User Define")
            {
                ddltype.Value = "User Define[9]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "User Defined Normal")
            {
                ddltype.Value = "User Defined Normal[9]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "User Defined T2T")
            {
                ddltype.Value = "User Defined T2T[8]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Corporate Action")
            {
                ddltype.Value = "Corporate Action[C]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "OFS")
            {
                ddltype.Value = "OFS[H]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "OFS2")
            {
                ddltype.Value = "OFS2[T]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Futures")
            {
                ddltype.Value = "Futures[F]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Trade For Trade(T+1)")
            {
                ddltype.Value = "Trade For Trade(T+1) [Z]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Normal Rolling(T+1)")
            {
                ddltype.Value = "Normal Rolling(T+1) [M]";
            }
            else if (strDetails[0, 0].ToString().Trim() == "Normal Rolling(T+0)")
            {
                ddltype.Value = "Normal Rolling(T+0) [5]";
            }
            else
            {
                ddltype.Value = "Others [O]";
            }
        }
        #endregion

        // Column 1 is shown as the settlement number text.
        txtnumber.Text = strDetails[0, 1];
        // An empty string from the row clears a date control to null. Non-empty text goes through
        // Convert.ToDateTime, which uses the current culture and throws on text it cannot parse.
        if (strDetails[0, 2] != "")
        {
            Dateedit.Value = Convert.ToDateTime(strDetails[0, 2]);
        }
        else
        {
            Dateedit.Value = null;
        }
        if (strDetails[0, 3] != "")
        {
            Dateendedit.Value = Convert.ToDateTime(strDetails[0, 3]);
        }
        else
        {
            Dateendedit.Value = null;
        }
        if (strDetails[0, 4] != "")
        {
            Datepayinedit.Value = Convert.ToDateTime(strDetails[0, 4]);
        }
        else
        {
            Datepayinedit.Value = null;
        }
        if (strDetails[0, 5] != "")
        {
            Datepayoutedit.Value = Convert.ToDateTime(strDetails[0, 5]);
        }
        else
        {
            Datepayoutedit.Value = null;
        }
        if (strDetails[0, 6] != "")
        {
            Datedelpayinedit.Value = Convert.ToDateTime(strDetails[0, 6]);
        }
        else
        {
            Datedelpayinedit.Value = null;
        }
        if (strDetails[0, 7] != "")
        {
            Datedelpayoutedit.Value = Convert.ToDateTime(strDetails[0, 7]);
        }
        else
        {
            Datedelpayoutedit.Value = null;
        }
        if (strDetails[0, 8] != "")
        {
            Dateconfedit.Value = Convert.ToDateTime(strDetails[0, 8]);
        }
        else
        {
            Dateconfedit.Value = null;
        }
        // Only a trimmed "Y" ticks the lock box; any other value, empty included, clears it.
        if (strDetails[0, 9].ToString().Trim() == "Y")
        {
            chklock.Checked = true;
        }
        else
        {
            chklock.Checked = false;
        }
    }
   
    /// <summary>
    /// Creates a Futures settlement for the session segment only when that segment has no
    /// settlement of any type in the chosen financial year; otherwise it alerts. For a year code
    /// "X-Y", the number is "X001", the start is the year's start date, and the end and all four
    /// fund and delivery dates take the year's end date.
    /// </summary>
    protected void btnSub_Click(object sender, EventArgs e)
    {
        // Quotes are doubled before the value is split and placed into the SQL filters.
        string fin = cmbFinYear.SelectedItem.Value.ToString().Replace("'", "''");
        string[] finparts = fin.Split('-');
        string Code = finparts[0].ToString() + "001";
        // Rows[0] of dtyr is read in the insert below without a row check, so a year code with no
        // master_FinYear row throws there.
        DataTable dtyr = oDBEngine.GetDataTable("master_FinYear", "FinYear_StartDate,FinYear_EndDate", " FinYear_Code='" + fin + "'");
        // Matches on segment and year only, so a settlement of any type or number blocks the
        // insert.
        DataTable dtset = oDBEngine.GetDataTable("Master_Settlements", "*", "Settlements_ExchangeSegmentID='" + Session["ExchangeSegmentID"].ToString() + "'" + "  and Settlements_FinYear='" + fin + "'");
        if (dtset.Rows.Count == 0)
        {
            // The column list leaves out the customer confirmation date and lock flag. The dates
            // are written as the DataRow values' ToString text.
            oDBEngine.InsurtFieldValue("Master_Settlements", "Settlements_ExchangeSegmentID,Settlements_FinYear,Settlements_Type,Settlements_Number,Settlements_TypeSuffix,Settlements_StartDateTime,Settlements_EndDateTime,Settlements_FundsPayin,Settlements_FundsPayout,Settlements_DeliveryPayin,Settlements_DeliveryPayout", "'" + Session["ExchangeSegmentID"].ToString() + "','" + fin + "','Futures','" + Code + "','F','" + dtyr.Rows[0][0].ToString() + "','" + dtyr.Rows[0][1].ToString() + "','" + dtyr.Rows[0][1].ToString() + "','" + dtyr.Rows[0][1].ToString() + "','" + dtyr.Rows[0][1].ToString() + "','" + dtyr.Rows[0][1].ToString() + "'");
            // On success this script closes parent.editwin.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>parent.editwin.close();</script>");
        }
        else
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScriptS", "<script>alert('Number And Type Combination Already Exists')</script>");
        }
    }
  
    /// <summary>
    /// Saves the form according to Session["KeyVal"] set by ShowForm: a non-zero key updates that
    /// row after a duplicate check, and zero inserts through SettlementInsert. A session without
    /// KeyVal or userid makes the parsing below throw before anything is saved.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        int userid = Convert.ToInt32(HttpContext.Current.Session["userid"].ToString());
        createuser = HttpContext.Current.Session["userid"].ToString();
        // lastmodifyuser and modifydate are filled only for an update. For an insert both stay
        // empty, so @Settlements_LastModifyUser receives an empty string.
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            lastmodifyuser = HttpContext.Current.Session["userid"].ToString();
        }
        else
        {
            lastmodifyuser = "";
        }
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            // modifydate is the database date's ToString text and is placed as-is into the update
            // literal.
            modifydate = oDBEngine.GetDate().ToString();
        }
        else
        {
            modifydate = "";
        }
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            // Splits the selected text into name and suffix. "Normal Rolling[N]" gives typeparts
            // {"Normal Rolling","N]"} and suffixparts {"N",""}. Text without '[' makes
            // typeparts[1] throw IndexOutOfRangeException.
            typeparts = ddltype.SelectedItem.Text.ToString().Split('[');
            settlementtype = typeparts[0];
            suffixtext = typeparts[1];
            suffixparts = suffixtext.ToString().Split(']');
            // The lock box maps to the same "Y" or "N" flags that ShowForm reads back.
            if (chklock.Checked)
            {
                strlock = "Y";
            }
            else
            {
                strlock = "N";
            }
            // The update takes the segment from userlastsegment, while the insert below uses
            // Session["ExchangeSegmentID"] directly.
            string strsegment = HttpContext.Current.Session["userlastsegment"].ToString();
            // Maps the session segment to the value written to Settlements_ExchangeSegmentID: 7 to
            // 1, 31 to 19, 18 to 4, and any other code, 26 included, to 2.
            if (strsegment == "7")
            {
                segid = "1";
            }
            else if (strsegment == "31")
            {
                segid = "19";
            }
            else if (strsegment == "18")
            {
                segid = "4";
            }
            else
            {
                segid = "2";
            }
            // Quotes are doubled because these values are concatenated into SQL literals. The name
            // keeps any space that preceded the bracket.
            string typeName = typeparts[0].Replace("'", "''");
            string typeSuffix = suffixparts[0].Replace("'", "''");
            // Date values are concatenated through their default ToString, so a null control
            // contributes an empty string. The SET list writes the modify fields but not the
            // create fields.
            string upQuery = "Settlements_ExchangeSegmentID='" + segid + "',Settlements_Type='" + typeName + "',Settlements_Number='" + txtnumber.Text.Replace("'", "''") + "',Settlements_TypeSuffix='" + typeSuffix + "',Settlements_StartDateTime='" + Dateedit.Value + "',Settlements_EndDateTime='" + Dateendedit.Value + "',Settlements_FundsPayin='" + Datepayinedit.Value + "',Settlements_FundsPayout='" + Datepayoutedit.Value + "',Settlements_DeliveryPayin='" + Datedelpayinedit.Value + "',Settlements_DeliveryPayout='" + Datedelpayoutedit.Value + "',Settlements_CustConfirmDate='" + Dateconfedit.Value + "',Settlements_LastModifyUser='" + lastmodifyuser + "',Settlements_LastModifyDateTime='" + modifydate + "',Settlements_IsLocked='" + strlock + "'";
            // Looks for the same number among all other settlements with this suffix, in any
            // segment or year. A match on trimmed number text alerts and returns, skipping both
            // the update and the window-closing script at the end.
            string[,] typenumber = oDBEngine.GetFieldValue("Master_Settlements", "Settlements_Number", "Settlements_ID !=" + int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) + " and Settlements_TypeSuffix='" + typeSuffix + "'", 1);
            for (int k = 0; k < typenumber.Length; k++)
            {
                if (txtnumber.Text.ToString().Trim() == typenumber[k, 0].ToString().Trim())
                {
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript7", "<script>alert('Number And Type Combination Already Exists')</script>");
                    return;
                }
            }
            // Updates the row whose key is KeyVal; the count of changed rows is not checked.
            oDBEngine.SetFieldValue("Master_Settlements", upQuery, " Settlements_ID='" + HttpContext.Current.Session["KeyVal"].ToString() + "'");
        }
        else
        {
            // Declared outside try so that finally can close it even when Open or the procedure
            // call fails.
            SqlConnection con = null;
            try
            {
                string strsegid = HttpContext.Current.Session["userlastsegment"].ToString();
                // The creation timestamp is the database date's text and is also kept in
                // Session["cdate"].
                createdate = oDBEngine.GetDate().ToString();
                Session["cdate"] = createdate;
                String conString = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
                con = new SqlConnection(conString);
                con.Open();
                // The insert uses its own SqlConnection on the same DBConnectionDefault setting
                // rather than oDBEngine, which lets the code read an output parameter.
                SqlCommand cmd = new SqlCommand("SettlementInsert", con);
                cmd.CommandType = CommandType.StoredProcedure;
                // @RT is an output parameter added after all inputs and read once the procedure
                // has run.
                SqlParameter param = new SqlParameter("@RT", SqlDbType.Int);
                param.Direction = ParameterDirection.Output;

                // An empty number sends no @Settlements_Number parameter at all, leaving that
                // value to the procedure.
                if (txtnumber.Text != "")
                {
                    cmd.Parameters.AddWithValue("@Settlements_Number", txtnumber.Text.ToString());
                }

                cmd.Parameters.AddWithValue("@Settlements_ExchangeSegmentID", Session["ExchangeSegmentID"].ToString().Trim());

                // Same split as the update; the name is passed untrimmed and the suffix is taken
                // from suffixparts[0].
                typeparts = ddltype.SelectedItem.Text.ToString().Split('[');
                settlementtype = typeparts[0];
                suffixtext = typeparts[1];
                suffixparts = suffixtext.ToString().Split(']');
                cmd.Parameters.AddWithValue("@Settlements_Type", settlementtype);
                cmd.Parameters.AddWithValue("@Settlements_TypeSuffix", suffixparts[0]);

                // Each date is sent as yyyy-MM-dd text, or as an empty string when the control has
                // no value.
                if (Dateedit.Value != null)
                {
                    cmd.Parameters.AddWithValue("@Settlements_StartDateTime", Convert.ToDateTime(Dateedit.Value).ToString("yyyy-MM-dd"));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Settlements_StartDateTime", "");
                }
                if (Dateendedit.Value != null)
                {
                    cmd.Parameters.AddWithValue("@Settlements_EndDateTime", Convert.ToDateTime(Dateendedit.Value).ToString("yyyy-MM-dd"));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Settlements_EndDateTime", "");
                }
                if (Datepayinedit.Value != null)
                {
                    cmd.Parameters.AddWithValue("@Settlements_FundsPayin", Convert.ToDateTime(Datepayinedit.Value).ToString("yyyy-MM-dd"));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Settlements_FundsPayin", "");
                }
                if (Datepayoutedit.Value != null)
                {
                    cmd.Parameters.AddWithValue("@Settlements_FundsPayout", Convert.ToDateTime(Datepayoutedit.Value).ToString("yyyy-MM-dd"));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Settlements_FundsPayout", "");
                }
                if (Datedelpayinedit.Value != null)
                {
                    cmd.Parameters.AddWithValue("@Settlements_DeliveryPayin", Convert.ToDateTime(Datedelpayinedit.Value).ToString("yyyy-MM-dd"));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Settlements_DeliveryPayin", "");
                }
                if (Datedelpayoutedit.Value != null)
                {
                    cmd.Parameters.AddWithValue("@Settlements_DeliveryPayout", Convert.ToDateTime(Datedelpayoutedit.Value).ToString("yyyy-MM-dd"));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Settlements_DeliveryPayout", "");
                }
                if (Dateconfedit.Value != null)
                {
                    cmd.Parameters.AddWithValue("@Settlements_CustConfirmDate", Convert.ToDateTime(Dateconfedit.Value).ToString("yyyy-MM-dd"));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Settlements_CustConfirmDate", "");
                }

                // The lock flag is sent as "Y" or "N", matching what ShowForm reads.
                if (chklock.Checked)
                {
                    cmd.Parameters.AddWithValue("@Settlements_IsLocked", "Y");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Settlements_IsLocked", "N");
                }

                // createuser is the session userid, and lastmodifyuser is empty here because
                // KeyVal is 0.
                cmd.Parameters.AddWithValue("@Settlements_CreateUser", createuser);
                cmd.Parameters.AddWithValue("@Settlements_CreateDateTime", createdate);
                cmd.Parameters.AddWithValue("@Settlements_LastModifyUser", lastmodifyuser);
                // The year comes from the query string when the page was opened for a given year,
                // otherwise from Session["LastFinYear"].
                cmd.Parameters.AddWithValue("@Settlements_FinYear", Request.QueryString["OpenSettlementForYear"] == null ? HttpContext.Current.Session["LastFinYear"].ToString() : Request.QueryString["OpenSettlementForYear"].ToString());
                cmd.Parameters.Add(param);

                cmd.ExecuteNonQuery();
                // insertresult is the text of @RT, and "0" is treated as a duplicate number and
                // type.
                insertresult = param.Value.ToString();

                // Without OpenSettlementForYear, a success shows nothing here and the script after
                // the try block closes parent.editwin. With it, a success alerts and closes this
                // window directly.
                if (Request.QueryString["OpenSettlementForYear"] == null)
                {
                    if (insertresult == "0")
                    {
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "msg", "<script>alert('Number And Type Combination Alredy Exists')</script>");
                    }
                }
                else
                {
                    if (insertresult == "0")
                        {
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "msg", "<script>alert('Number And Type Combination Alredy Exists')</script>");
                        }
                    else
                    {
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "msg", "<script>alert('Settlement Successfully Created.');window.close();</script>");
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is JavaScript-encoded with surrounding quotes, so it drops straight
                // into alert(). The return skips the closing script below.
                this.Page.ClientScript.RegisterStartupScript(GetType(), "JScriptErr", "<script language='javascript'>alert(" + HttpUtility.JavaScriptStringEncode(ex.Message, true) + ");</script>");
                return;
            }
            finally
            {
                // Closes the connection whether the insert succeeded, reported a duplicate or
                // threw.
                if (con != null)
                {
                    con.Close();
                }
            }
        }
        // Reached after an update or an insert that did not throw. The close is skipped when the
        // page was opened for a given year, because the insert branch closes that window itself.
        if (Request.QueryString["OpenSettlementForYear"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>parent.editwin.close();</script>");
        }
    }
}
