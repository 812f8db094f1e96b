/*
 * Handles sign-in and sign-out. A page load with a signoff query value abandons the session. The
 * login button runs parameterised queries through GetTable and fills session keys from the first
 * row each one returns. The user query must match before anything else runs; the year, settlement,
 * lock and currency queries set their keys only when they find a row, and the settlement queries
 * are filtered by the exchange segment taken from the user row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;

/// <summary>
/// Sign-in: checks the user and password against tbl_master_user and fills the session keys the pages read
/// from the rows of that user, company, segment, financial year and settlement.
/// </summary>
public partial class Login : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Any signoff value, even an empty one as in ?signoff=, ends the session; postbacks never
        // do.
        if (!IsPostBack && Request.QueryString["signoff"] != null)
        {
            Session.Abandon();
        }
    }

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        #region User, company and segment
        // Because of the inner joins, a user whose last company or last segment row is missing
        // finds no row and gets the same message as a wrong password. The exchange is matched by
        // text: short name, a hyphen, then the segment id, so X and Y must give a seg_name of X-Y.
        // Only the user name is trimmed.
        DataTable dtUser = GetTable("select u.user_id, u.user_lastsegement, u.user_branchid, c.cmp_internalId, c.cmp_ExpiryDate, "
            + "s.seg_ExchangeSegmentID, ce.exch_internalId from tbl_master_user u "
            + "inner join tbl_master_company c on c.cmp_internalId = u.user_lastcompany "
            + "inner join tbl_master_segment s on s.seg_id = u.user_lastsegement "
            + "left outer join tbl_master_companyExchange ce on ce.exch_compId = c.cmp_internalId "
            + "and (select exh_shortName from tbl_master_exchange where exh_cntId = ce.exch_exchId) + '-' + ce.exch_segmentId = s.seg_name "
            + "where u.user_loginid = @login and u.user_password = @password",
            "@login", txtUserName.Text.Trim(), "@password", txtPassword.Text);
        if (dtUser.Rows.Count == 0)
        {
            lblMessage.Text = "Invalid user name or password.";
            return;
        }
        // When several company-exchange rows match, only the first is used.
        DataRow user = dtUser.Rows[0];
        string exchangeSegment = user["seg_ExchangeSegmentID"].ToString();
        Session["userid"] = user["user_id"].ToString();
        Session["LastCompany"] = user["cmp_internalId"].ToString();
        Session["userlastsegment"] = user["user_lastsegement"].ToString();
        // With no matching exchange this column is NULL, and DBNull turns into an empty string
        // through ToString.
        Session["usersegid"] = user["exch_internalId"].ToString();
        Session["ExchangeSegmentID"] = exchangeSegment;
        Session["ExpireDate"] = user["cmp_ExpiryDate"] == DBNull.Value ? (object)null : Convert.ToDateTime(user["cmp_ExpiryDate"]);
        Session["userbranchHierarchy"] = BranchHierarchy(user["user_branchid"].ToString());
        #endregion

        #region Financial year, settlement, data lock, currency
        DataTable dtYear = GetTable("select top 1 FinYear_Code, FinYear_StartDate, FinYear_EndDate from Master_FinYear "
            + "where FinYear_StartDate <= getdate() order by FinYear_StartDate desc");
        if (dtYear.Rows.Count > 0)
        {
            Session["LastFinYear"] = dtYear.Rows[0]["FinYear_Code"].ToString();
            Session["FinYearStart"] = Convert.ToDateTime(dtYear.Rows[0]["FinYear_StartDate"]);
            Session["FinYearEnd"] = Convert.ToDateTime(dtYear.Rows[0]["FinYear_EndDate"]);
        }
        DataTable dtSett = GetTable("select top 1 Settlements_Number, Settlements_TypeSuffix, Settlements_StartDateTime, Settlements_FundsPayin "
            + "from Master_Settlements where Settlements_ExchangeSegmentID = @segment and Settlements_StartDateTime <= getdate() "
            + "order by Settlements_StartDateTime desc", "@segment", exchangeSegment);
        if (dtSett.Rows.Count > 0)
        {
            DataRow sett = dtSett.Rows[0];
            Session["LastSettNo"] = sett["Settlements_Number"].ToString() + sett["Settlements_TypeSuffix"].ToString();
            Session["StartdateFundsPayindate"] = Convert.ToDateTime(sett["Settlements_StartDateTime"]).ToString("yyyy-MM-dd") + ","
                + (sett["Settlements_FundsPayin"] == DBNull.Value ? "" : Convert.ToDateTime(sett["Settlements_FundsPayin"]).ToString("yyyy-MM-dd"));
        }
        // MAX over no rows still returns one row holding NULL, so the DBNull test, not the row
        // count, decides whether LCKTRADE is set.
        DataTable dtLock = GetTable("select max(Settlements_EndDateTime) from Master_Settlements "
            + "where Settlements_ExchangeSegmentID = @segment and Settlements_IsLocked = 'Y'", "@segment", exchangeSegment);
        if (dtLock.Rows.Count > 0 && dtLock.Rows[0][0] != DBNull.Value)
        {
            Session["LCKTRADE"] = Convert.ToDateTime(dtLock.Rows[0][0]);
        }
        // Takes the currency with the lowest Currency_ID and stores it as id~name, e.g. 1~X.
        DataTable dtCurrency = GetTable("select top 1 Currency_ID, Currency_Name from Master_Currency order by Currency_ID");
        if (dtCurrency.Rows.Count > 0)
        {
            Session["ActiveCurrency"] = dtCurrency.Rows[0]["Currency_ID"].ToString() + "~" + dtCurrency.Rows[0]["Currency_Name"].ToString();
        }
        #endregion

        Response.Redirect("Default.aspx");
    }

    /// <summary>The user's branch and every branch below it, as a comma list.</summary>
    string BranchHierarchy(string branchId)
    {
        DataTable dtBranch = GetTable("select branch_id, branch_parentId from tbl_master_branch");
        List<string> branches = new List<string>();
        branches.Add(branchId);
        // branches grows while it is read, so each added branch is searched for children in turn;
        // Contains stops a cycle from looping. E.g. branch 1 with children 2 and 3, and 3 with
        // child 4, gives 1,2,3,4.
        for (int i = 0; i < branches.Count; i++)
        {
            foreach (DataRow row in dtBranch.Rows)
            {
                string id = row["branch_id"].ToString();
                if (row["branch_parentId"].ToString() == branches[i] && !branches.Contains(id))
                {
                    branches.Add(id);
                }
            }
        }
        return String.Join(",", branches.ToArray());
    }

    /// <summary>Runs a query with its values as parameters (name, value, name, value, ...).</summary>
    DataTable GetTable(string query, params string[] parameters)
    {
        SqlCommand cmd = new SqlCommand(query);
        // Reads the arguments in pairs and drops a trailing name that has no value; AddWithValue
        // passes every value as a string.
        for (int i = 0; i + 1 < parameters.Length; i += 2)
        {
            cmd.Parameters.AddWithValue(parameters[i], parameters[i + 1]);
        }
        return new DBEngine(string.Empty).FillTable(cmd);
    }
}
