using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

/// <summary>
/// Data access for the pages: runs the SQL fragments the pages hand in (as they are) on the site's
/// SQL Server connection, fills lists, mails reports and checks the signed-in user's right to a page.
/// </summary>
public class DBEngine
{
    #region Fields and constructor

    private readonly string sConnectionString;

    /// <summary>A null or empty connection string means the default one (AppSettings DBConnectionDefault).</summary>
    public DBEngine(string sConnection)
    {
        sConnectionString = String.IsNullOrEmpty(sConnection)
            ? ConfigurationManager.AppSettings["DBConnectionDefault"]
            : sConnection;
    }

    #endregion

    #region Command execution (shared with the other helper classes)

    private SqlConnection Connect(SqlCommand oCommand)
    {
        SqlConnection oConnection = new SqlConnection(sConnectionString);
        oCommand.Connection = oConnection;
        oCommand.CommandTimeout = 0;
        return oConnection;
    }

    internal DataSet FillDataSet(SqlCommand oCommand)
    {
        DataSet dsResult = new DataSet();
        using (SqlConnection oConnection = Connect(oCommand))
        {
            using (SqlDataAdapter oAdapter = new SqlDataAdapter(oCommand))
            {
                oAdapter.Fill(dsResult);
            }
        }
        return dsResult;
    }

    /// <summary>The first result set, detached from its DataSet (an empty table when there is none).</summary>
    public DataTable FillTable(SqlCommand oCommand)
    {
        DataSet dsResult = FillDataSet(oCommand);
        if (dsResult.Tables.Count == 0)
        {
            return new DataTable();
        }
        DataTable dtResult = dsResult.Tables[0];
        dsResult.Tables.Remove(dtResult);
        return dtResult;
    }

    internal int ExecuteNonQuery(SqlCommand oCommand)
    {
        using (SqlConnection oConnection = Connect(oCommand))
        {
            oConnection.Open();
            return oCommand.ExecuteNonQuery();
        }
    }

    internal object ExecuteScalar(SqlCommand oCommand)
    {
        using (SqlConnection oConnection = Connect(oCommand))
        {
            oConnection.Open();
            return oCommand.ExecuteScalar();
        }
    }

    private static string WhereClause(string sCondition)
    {
        return sCondition == null || sCondition.Trim().Length == 0 ? String.Empty : " WHERE " + sCondition;
    }

    #endregion

    #region Select

    private static string SelectText(string sTable, string sFields, string sCondition)
    {
        return "SELECT " + sFields + " FROM " + sTable + WhereClause(sCondition);
    }

    /// <summary>SELECT sFields FROM sTable [WHERE sCondition]; a null or blank condition leaves out the WHERE.</summary>
    public DataTable GetDataTable(string sTable, string sFields, string sCondition)
    {
        return GetDataTable(SelectText(sTable, sFields, sCondition));
    }

    /// <summary>Runs a whole SELECT statement.</summary>
    public DataTable GetDataTable(string sQuery)
    {
        return FillTable(new SqlCommand(sQuery));
    }

    public string[,] GetFieldValue(string sTable, string sFields, string sCondition, int iFieldCount)
    {
        return GetFieldValue(sTable, sFields, sCondition, iFieldCount, null);
    }

    /// <summary>
    /// The first iFieldCount columns of every row as strings, [row, column]. No row gives one row
    /// with "n" in [0,0] (and "" in the other cells). Dates come back as yyyy-MM-dd HH:mm:ss.
    /// </summary>
    public string[,] GetFieldValue(string sTable, string sFields, string sCondition, int iFieldCount, string sOrderBy)
    {
        string sQuery = SelectText(sTable, sFields, sCondition);
        if (!String.IsNullOrEmpty(sOrderBy))
        {
            sQuery += " ORDER BY " + sOrderBy;
        }
        DataTable dtResult = GetDataTable(sQuery);
        int iColumns = Math.Max(iFieldCount, 1);
        string[,] aResult = new string[Math.Max(dtResult.Rows.Count, 1), iColumns];
        for (int iRow = 0; iRow < aResult.GetLength(0); iRow++)
        {
            for (int iColumn = 0; iColumn < iColumns; iColumn++)
            {
                object oValue = iRow < dtResult.Rows.Count && iColumn < dtResult.Columns.Count ? dtResult.Rows[iRow][iColumn] : null;
                aResult[iRow, iColumn] = oValue is DateTime
                    ? ((DateTime)oValue).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                    : Convert.ToString(oValue);
            }
        }
        if (dtResult.Rows.Count == 0)
        {
            aResult[0, 0] = "n";
        }
        return aResult;
    }

    /// <summary>The database server's current date and time.</summary>
    public DateTime GetDate()
    {
        return Convert.ToDateTime(ExecuteScalar(new SqlCommand("SELECT getdate()")));
    }

    /// <summary>The server date as text in a T-SQL CONVERT style: 103 dd/MM/yyyy, 111 yyyy/MM/dd, otherwise 120.</summary>
    public string GetDate(int iStyle)
    {
        string sFormat = iStyle == 103 ? "dd/MM/yyyy" : iStyle == 111 ? "yyyy/MM/dd" : "yyyy-MM-dd HH:mm:ss";
        return GetDate().ToString(sFormat, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The company-exchange rows of a master exchange segment (Session ExchangeSegmentID), of the
    /// signed-in company only when bCurrentCompany. Columns: exch_compId, exch_segmentId (CM, FO, ...),
    /// seg_ExchangeSegmentID, exch_internalId, exh_shortName.
    /// </summary>
    public DataTable GetCompanyDetail(string sExchangeSegmentID, bool bCurrentCompany)
    {
        string sCompanyID = bCurrentCompany ? Convert.ToString(HttpContext.Current.Session["LastCompany"]) : null;
        return GetCompanyExchange(sCompanyID, "seg_ExchangeSegmentID", sExchangeSegmentID);
    }

    /// <summary>
    /// Company-exchange rows, with their exchange and master segment (tbl_master_segment, whose seg_name
    /// is exchange-segment, e.g. NSE-CM), where sKeyColumn (a column name, not user text) equals sKeyValue.
    /// </summary>
    internal DataTable GetCompanyExchange(string sCompanyID, string sKeyColumn, string sKeyValue)
    {
        SqlCommand oCommand = new SqlCommand("SELECT exch_compId, exch_segmentId, seg_ExchangeSegmentID, exch_internalId, exh_shortName"
            + " FROM tbl_master_companyExchange LEFT JOIN tbl_master_exchange ON exh_cntId = exch_exchId"
            + " LEFT JOIN tbl_master_segment ON seg_name = exh_shortName + '-' + exch_segmentId"
            + " WHERE " + sKeyColumn + " = @key");
        oCommand.Parameters.AddWithValue("@key", sKeyValue);
        if (sCompanyID != null)
        {
            oCommand.CommandText += " AND exch_compId = @company";
            oCommand.Parameters.AddWithValue("@company", sCompanyID);
        }
        return FillTable(oCommand);
    }

    #endregion

    #region Insert, update, delete

    /// <summary>INSERT INTO sTable (sFields) VALUES (sValues); returns the rows affected.</summary>
    public int InsurtFieldValue(string sTable, string sFields, string sValues)
    {
        return ExecuteNonQuery(new SqlCommand("INSERT INTO " + sTable + " (" + sFields + ") VALUES (" + sValues + ")"));
    }

    /// <summary>UPDATE sTable SET sSetClause [WHERE sCondition]; returns the rows affected.</summary>
    public int SetFieldValue(string sTable, string sSetClause, string sCondition)
    {
        return ExecuteNonQuery(new SqlCommand("UPDATE " + sTable + " SET " + sSetClause + WhereClause(sCondition)));
    }

    /// <summary>DELETE FROM sTable [WHERE sCondition]; returns the rows affected.</summary>
    public int DeleteValue(string sTable, string sCondition)
    {
        return ExecuteNonQuery(new SqlCommand("DELETE FROM " + sTable + WhereClause(sCondition)));
    }

    #endregion

    #region Lists

    public void AddDataToDropDownList(string[,] aData, ListControl oList)
    {
        AddDataToDropDownList(aData, oList, 0);
    }

    /// <summary>
    /// Replaces the items with one item per row: value from column iValueColumn, text from the last
    /// column. Rows without a value and GetFieldValue's "n" (no row) are skipped.
    /// </summary>
    public void AddDataToDropDownList(string[,] aData, ListControl oList, int iValueColumn)
    {
        oList.Items.Clear();
        if (aData.GetLength(0) == 1 && aData[0, 0] == "n")
        {
            return;
        }
        int iTextColumn = aData.GetUpperBound(1);
        for (int iRow = 0; iRow < aData.GetLength(0); iRow++)
        {
            if (aData[iRow, iValueColumn] != null)
            {
                oList.Items.Add(new ListItem(aData[iRow, iTextColumn], aData[iRow, iValueColumn]));
            }
        }
    }

    /// <summary>
    /// The same for the DevExpress combo box (a list control in the stand-in), value from column 0;
    /// bAddSelect puts "--Select--" (value "0") first.
    /// </summary>
    public void AddDataToDropDownListToAspx(string[,] aData, ListControl oCombo, bool bAddSelect)
    {
        AddDataToDropDownList(aData, oCombo, 0);
        if (bAddSelect)
        {
            oCombo.Items.Insert(0, new ListItem("--Select--", "0"));
        }
    }

    #endregion

    #region Mail

    /// <summary>
    /// Mails an HTML report to a contact (client) by its internal ID: to its active e-mail address
    /// (tbl_master_email), copy to its CC address; subject sHeadText; the report also goes as the
    /// attachment sFileName.htm. False when the contact has no address or the mail cannot be sent.
    /// </summary>
    public bool SendReport(string sBody, string sContactID, string sFileName, string sHeadText)
    {
        SqlCommand oCommand = new SqlCommand("SELECT eml_email, eml_ccemail FROM tbl_master_email"
            + " WHERE eml_cntId = @contact AND coalesce(eml_status, 'Y') <> 'N'");
        oCommand.Parameters.AddWithValue("@contact", sContactID);
        DataTable dtEmail = FillTable(oCommand);
        if (dtEmail.Rows.Count == 0 || Convert.ToString(dtEmail.Rows[0]["eml_email"]).Trim().Length == 0)
        {
            return false;
        }
        try
        {
            using (MailMessage oMail = new MailMessage())
            {
                oMail.To.Add(Convert.ToString(dtEmail.Rows[0]["eml_email"]).Trim());
                string sCc = Convert.ToString(dtEmail.Rows[0]["eml_ccemail"]).Trim();
                if (sCc.Length > 0)
                {
                    oMail.CC.Add(sCc);
                }
                oMail.Subject = sHeadText;
                oMail.Body = sBody;
                oMail.IsBodyHtml = true;
                oMail.Attachments.Add(Attachment.CreateAttachmentFromString(sBody, sFileName + ".htm", Encoding.UTF8, "text/html"));
                SendMail(oMail);
            }
            return true;
        }
        catch (FormatException)
        {
            return false;
        }
        catch (SmtpException)
        {
            return false;
        }
    }

    /// <summary>
    /// Sends through system.net/mailSettings/smtp: Mono's SmtpClient and MailMessage do not take the
    /// sender, the delivery method or the pickup folder from there, so they are set here.
    /// </summary>
    private static void SendMail(MailMessage oMail)
    {
        SmtpClient oClient = new SmtpClient();
        SmtpSection oSettings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
        if (oSettings != null)
        {
            if (oMail.From == null && !String.IsNullOrEmpty(oSettings.From))
            {
                oMail.From = new MailAddress(oSettings.From);
            }
            oClient.DeliveryMethod = oSettings.DeliveryMethod;
            oClient.PickupDirectoryLocation = oSettings.SpecifiedPickupDirectory.PickupDirectoryLocation;
            if (!String.IsNullOrEmpty(oSettings.Network.Host))
            {
                oClient.Host = oSettings.Network.Host;
                oClient.Port = oSettings.Network.Port;
            }
        }
        oClient.Send(oMail);
    }

    #endregion

    #region Page access

    /// <summary>
    /// Lets the request go on only when the signed-in user (Session userid) has a row in
    /// tbl_trans_access for the page of sUrl (path below the site root, e.g. management/calendar.aspx).
    /// No signed-in user: redirect to ~/Login.aspx. No right: 403 "Access denied" and the response ends.
    /// </summary>
    public void Call_CheckPageaccessebility(string sUrl)
    {
        HttpContext oContext = HttpContext.Current;
        object oUserID = oContext.Session == null ? null : oContext.Session["userid"];
        if (oUserID == null)
        {
            oContext.Response.Redirect(VirtualPathUtility.ToAbsolute("~/Login.aspx"), true);
            return;
        }
        SqlCommand oCommand = new SqlCommand("SELECT count(*) FROM tbl_trans_access INNER JOIN tbl_trans_menu ON mnu_id = acc_menuid"
            + " WHERE acc_userid = @userid AND lower(mnu_menulink) = @page");
        oCommand.Parameters.AddWithValue("@userid", Convert.ToInt32(oUserID));
        oCommand.Parameters.AddWithValue("@page", SitePath(sUrl));
        if (Convert.ToInt32(ExecuteScalar(oCommand)) == 0)
        {
            oContext.Response.Clear();
            oContext.Response.StatusCode = 403;
            oContext.Response.Write("Access denied: you have no right to open this page.");
            oContext.Response.End();
        }
    }

    /// <summary>The lower-case path of a URL below the site root, without query string.</summary>
    private static string SitePath(string sUrl)
    {
        Uri oUri;
        string sPath = Uri.TryCreate(sUrl, UriKind.Absolute, out oUri) ? Uri.UnescapeDataString(oUri.AbsolutePath) : sUrl;
        string sRoot = HttpRuntime.AppDomainAppVirtualPath;
        if (!String.IsNullOrEmpty(sRoot) && sRoot != "/" && sPath.StartsWith(sRoot + "/", StringComparison.OrdinalIgnoreCase))
        {
            sPath = sPath.Substring(sRoot.Length);
        }
        return sPath.TrimStart('~', '/').ToLowerInvariant();
    }

    #endregion
}
