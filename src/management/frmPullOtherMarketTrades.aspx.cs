/*
 * Lets a signed-in user copy trades from another company's linked segment into the current company
 * for one chosen client. On first load, Page_Load fills cmbTargetCl with the clients linked in
 * CONFIG_TRADECODELINK for the session company and defaults the date range to the financial year.
 * Picking a client fills cmbCompSeg with that client's linked segments. btnAdd_Click then finds
 * the company that owns the chosen segment and runs PULL_OTHERTRADES with the client, the date
 * range and session values, so a client must be chosen before a segment.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;

public partial class management_frmPullOtherMarketTrades : System.Web.UI.Page
{	
	DBEngine oDBEngine = new DBEngine(string.Empty);
	Converter oconverter = new Converter();

	protected void Page_Load(object sender, EventArgs e)
	{
		// Without a user id the browser is told to sign off and the handler stops, so none of the
		// session reads below run.
		if (HttpContext.Current.Session["userid"] == null)
		{
			Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
			return;
		}
		Page.ClientScript.RegisterStartupScript(this.GetType(), "height44", "<script>height();</script>");
		// The edit format is set on every request, not only the first, so it is always applied on
		// postbacks.
		dtDate.EditFormatString = oconverter.GetDateFormat("Date");
		dtToDate.EditFormatString = oconverter.GetDateFormat("Date");
		if (!IsPostBack)
		{
			dtDate.Value = Convert.ToDateTime(Session["FinYearStart"]);
			dtToDate.Value = Convert.ToDateTime(Session["FinYearEnd"]);
			DataTable dscust = null;
			// Each label joins first, middle and last names with nothing between them, then the
			// trimmed client code in brackets. For example, "Ram", null and "Das" with code " U1 "
			// give "RamDas[U1]". Quotes in the company id are doubled before it is placed in the
			// filter.
			dscust = oDBEngine.GetDataTable(@"CONFIG_TRADECODELINK ", " distinct TradeCodeLink_CustomerId as Cnt_id,(select isnull(cnt_firstName,'')+''+isnull(cnt_middleName,'')+''+isnull(cnt_lastName,'')+'['+ ltrim(rtrim(isnull(cnt_ucc,'')))+']' from tbl_master_contact where cnt_internalid=TradeCodeLink_CustomerId) AS TargeName ", "TRADECODELINK_CompanyId='" + Session["LastCompany"].ToString().Trim().Replace("'", "''") + "'");			
			for (int j = 0; j < dscust.Rows.Count; j++)
			{
				cmbTargetCl.Items.Add(new System.Web.UI.WebControls.ListItem(dscust.Rows[j]["TargeName"].ToString(), dscust.Rows[j]["Cnt_id"].ToString()));
			}
			// The placeholder is inserted after the loop so that it sits at index 0, ahead of
			// every client.
			cmbTargetCl.Items.Insert(0, new System.Web.UI.WebControls.ListItem("--Select--", "0"));
		}
	}
	protected void btnAdd_Click(object sender, EventArgs e)
	{
		 
			// This looks up the company that owns the selected segment. When no row matches, the
			// else branch shows ValidateEr() and no procedure runs.
			DataTable dt = oDBEngine.GetDataTable("tbl_master_companyexchange", "exch_compID", "exch_internalid='" + cmbCompSeg.SelectedItem.Value.Replace("'", "''") + "'");
			if (dt.Rows.Count > 0)
			{
				String otherCompanyID = dt.Rows[0]["exch_compID"].ToString();
				using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
				{
					con.Open();
					SqlCommand command = new SqlCommand("PULL_OTHERTRADES", con);
					command.CommandType = CommandType.StoredProcedure;
					// The client id is passed straight from the list, while the segment, company
					// and financial year come from the session.
					command.Parameters.AddWithValue("@CLIENTID", cmbTargetCl.SelectedItem.Value);
					command.Parameters.AddWithValue("@SEGMENT", HttpContext.Current.Session["usersegid"].ToString());
					command.Parameters.AddWithValue("@COMPANYID", HttpContext.Current.Session["LastCompany"].ToString());
					// A date control with no value sends an empty string in place of a date.
					if (dtDate.Value != null)
					{ command.Parameters.AddWithValue("@FROMDATE", dtDate.Value); }
					else { command.Parameters.AddWithValue("@FROMDATE", ""); }
					if (dtToDate.Value != null)
					{ command.Parameters.AddWithValue("@TODATE", dtToDate.Value); }
					else { command.Parameters.AddWithValue("@TODATE", ""); }
					command.Parameters.AddWithValue("@FINYEAR", HttpContext.Current.Session["LastFinYear"]);
					command.Parameters.AddWithValue("@OTHERCOMPANYID", otherCompanyID);
					command.Parameters.AddWithValue("@OTHERSEGMENTID", cmbCompSeg.SelectedItem.Value);
					command.Parameters.AddWithValue("@CREATUSER", Session["userid"].ToString());
					command.ExecuteNonQuery();
					// Validate() is registered only after ExecuteNonQuery returns, so an exception
					// from the procedure skips it.
					ScriptManager.RegisterStartupScript(this, GetType(), "jscript47", "Validate();", true);
				}
			}
			else 
			{
				ScriptManager.RegisterStartupScript(this, GetType(), "jscript", "ValidateEr();", true);
			}
	}

	protected void cmbTargetCl_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Choosing the placeholder leaves the segment list holding only its own placeholder and
		// skips the query.
		if (cmbTargetCl.SelectedItem.Value == "0") 
		{ 
		    cmbCompSeg.Items.Clear();
		    cmbCompSeg.Items.Insert(0, new System.Web.UI.WebControls.ListItem("--Select--", "0"));
		    return;
		}
		// This fetches each segment id linked to the client, with a label made of the company name
		// plus a bracketed exchange-segment tag chosen by the CASE. A combination the CASE does
		// not list yields null, which under SQL Server's default null-concatenation setting makes
		// the whole label null.
		string[,] exchcomp = oDBEngine.GetFieldValue("tbl_master_companyexchange ", "exch_internalid,(select cmp_name from tbl_master_company where cmp_internalid=exch_compid) +' ['+  CASE WHEN EXCH_EXCHID='EXN0000002' AND EXCH_SEGMENTID='CM' THEN 'NSE-CM' WHEN EXCH_EXCHID='EXB0000001' AND EXCH_SEGMENTID='CM' THEN 'BSE-CM' WHEN EXCH_SEGMENTID='COMM' AND EXCH_EXCHID='EXM0000001' THEN 'MCX-COMM' WHEN EXCH_SEGMENTID='COMM' AND EXCH_EXCHID='EXI0000001' THEN 'ICEX-COMM' WHEN EXCH_SEGMENTID='COMM' AND EXCH_EXCHID='EXN0000004' THEN 'NCDEX-COMM' WHEN EXCH_SEGMENTID='COMM' AND EXCH_EXCHID='EXN0000005' THEN 'NMCE-COMM' WHEN EXCH_SEGMENTID='COMM' AND EXCH_EXCHID='EXD0000001' THEN 'DGCX-COMM' WHEN EXCH_SEGMENTID='CDX' AND EXCH_EXCHID='EXM0000002' THEN 'MCXSX-CDX' WHEN EXCH_SEGMENTID='CDX' AND EXCH_EXCHID='EXU0000001' THEN 'USE-CDX' WHEN EXCH_SEGMENTID='CDX' AND EXCH_EXCHID='EXB0000001' THEN 'BSE-CDX' WHEN EXCH_SEGMENTID='CDX' AND EXCH_EXCHID='EXN0000002' THEN 'NSE-CDX' WHEN EXCH_SEGMENTID='SPOT' AND EXCH_EXCHID='EXN0000006' THEN 'NSEL-SPOT' WHEN EXCH_EXCHID='EXN0000002' AND  EXCH_SEGMENTID='FO' THEN 'NSE-FO' WHEN EXCH_EXCHID='EXB0000001' AND EXCH_SEGMENTID='FO' THEN 'BSE-FO' WHEN EXCH_EXCHID='EXC0000001' AND EXCH_SEGMENTID='CM' THEN 'CSE-CM'  else null  end +']'", " exch_exchID is not null and exch_internalid in (select TradeCodeLink_OtherSegmentID from   CONFIG_TRADECODELINK where TradeCodeLink_CustomerId='" + cmbTargetCl.SelectedItem.Value.Replace("'", "''") + "') ", 2, "exch_internalid");
		// The segment placeholder is inserted after the rows, so it also ends up at index 0.
		oDBEngine.AddDataToDropDownList(exchcomp, cmbCompSeg, 0);
		cmbCompSeg.Items.Insert(0, new System.Web.UI.WebControls.ListItem("--Select--", "0"));
    }
}
