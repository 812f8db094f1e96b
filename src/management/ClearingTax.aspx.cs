/*
 * Adds or edits one clearing-fee row in Config_ClearingFee. On the first request, Page_Load calls
 * ShowForm. ShowForm either prepares a blank form (query string id contains "ADD", Session KeyVal
 * set to 0) or reads a stored row by its numeric id and copies each column into the controls. For
 * that it uses the Get* lookups, which turn stored codes into "name[code]" display text plus a
 * hidden code box. Button1_Click reads Session KeyVal to choose between the ClearingFee_Update
 * procedure and a duplicate-checked ClearingFee_Insert, taking parameters from the controls and
 * hidden boxes. A client callback parses "mode~value;description,..." strings, and BindCombo
 * refills the calculation list when the rate type changes.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.ASPxEditors;
using System.Data.SqlClient;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;


public partial class management_ClearingTax : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Set by ShowForm from the query string id; a non-zero value makes ShowForm read
    /// Config_ClearingFee, zero makes it read Config_ServTax.
    /// </summary>
    int ID;
    /// <summary>
    /// Callback reply built in RaiseCallbackEvent and returned by GetCallbackResult; both run on
    /// the same page instance within one callback request, so the value does not survive to a later
    /// request.
    /// </summary>
    string data;
    string ar2;
    string ar1;
    string[,] r1;
    /// <summary>
    /// Comma-separated list of single-quoted values, such as "'12','15'", built from a "Clients"
    /// callback argument.
    /// </summary>
    string Clients;
    /// <summary>
    /// Same quoted list as Clients, but filled when the callback mode is "Scrips".
    /// </summary>
    string Script;
    DataTable DT = new DataTable();
   
    /// <summary>
    /// Shared data helper used by all the lookups: GetFieldValue takes a table, a column list, a
    /// where clause and a column count, and its string[,] result is read as [row, column] in the
    /// order the columns are listed.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Supplies the date edit format applied to both date pickers on first load.
    /// </summary>
    Converter objConverter = new Converter();
    /// <summary>
    /// Create time text, taken from oDBEngine.GetDate() just before an insert and also copied into
    /// Session["cdate"].
    /// </summary>
    string createdate;
    /// <summary>
    /// User id text from Session["userid"], passed unchanged as the insert's create user.
    /// </summary>
    string createuser;
    /// <summary>
    /// Empty on the insert path and the session user id on the update path; an empty value is
    /// turned into "0" just before it is converted to an integer parameter.
    /// </summary>
    string lastmodifyuser;
    /// <summary>
    /// Database date text on the update path and empty on the insert path; passed as the update's
    /// modify date.
    /// </summary>
    string modifydate;
    string group;
    string segment;
    decimal edurate;
    decimal highedurate;
    decimal taxrate;
    decimal swachhbharat;
    decimal kisanbharat;
    /// <summary>
    /// Controls set on the first request are kept in view state on postbacks; the callback wiring,
    /// hdType and the button's client handler are set again on every request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

            // Runs a client-side Page_Load function once the page has rendered on the first
            // request.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "Js", "<script language='JavaScript'>Page_Load();</script>");
            ddlRateType.SelectedIndex = 0;
            dtFrom.EditFormatString = objConverter.GetDateFormat("Date");
            dtTo.EditFormatString = objConverter.GetDateFormat("Date");
            dtFrom.Value = DateTime.Today;
            dtTo.Value = DateTime.Today;
            // ShowForm must run here, on the first load, because it sets Session["KeyVal"], which
            // Button1_Click later reads to choose between update and insert.
            ShowForm();
            //Called Ajax Controls============
            txtGroup.Attributes.Add("onkeyup", "CallAjax(this,'GroupHrchyCH',event)");
            //for hiding of diferent security groups managemnt
            if (Session["userlastsegment"].ToString() == "3")
            {
                txtGroup.Enabled = false;
                lbl6.Enabled = false;
            }
            else
            {
                txtGroup.Enabled = true;
                lbl6.Enabled = true;
            }
        }
        //Call the client side callback the get the values from server side
        string cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        string callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
        // Registered on every request, postbacks included, so the client function CallServer
        // exists on each rendered page.
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
        // Mirrors the segment session value into a hidden field on every request, so client script
        // can read it.
        hdType.Value = Session["userlastsegment"].ToString();
        // The click first runs textValidation on the client; a false return cancels the postback,
        // so Button1_Click only runs when that check passes.
        Button1.Attributes.Add("Onclick", "Javascript:return textValidation();");
    }
    #region Ajax
    /// <summary>
    /// Parses "mode~value;description,value;description". For example, "Clients~12;Alpha,15;Beta"
    /// sets Clients to "'12','15'" and data to "Clients~12;Alpha,15;Beta". An argument without '~',
    /// or an item without ';', throws an index error. Any mode other than "Clients" or "Scrips"
    /// leaves data unchanged.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string nlists = eventArgument.ToString();

        //value. '~' seperates mode and the main data, do not change it to anything else(ex:#,...)
        string[] mnlist = nlists.Split('~');
        //value. ',' seperates values and there descriptions, do not change it to anything else(ex:#,..)
        string[] attrList = mnlist[1].Split(',');
        // Collects the single-quoted values for use in a SQL IN-style list.
        string str = "";
        // Collects "value;description" pairs again, with the same ',' separator, for the reply
        // sent back to the client.
        string data1 = "";
        
        for (int i = 0; i < attrList.Length; i++)
        {
            //value. ';' seperates value and its description, do not change it to anything else(ex:#,..)
            string[] list = attrList[i].Split(';');
            // An empty str marks the first item, which gets no leading comma.
            if (str == "")
            {
                str = "'" + list[0] + "'";
                data1 = list[0] + ';' + list[1];
            }
            else
            {
                str = str + ",'" + list[0] + "'";
                data1 = data1 + "," + list[0] + ';' + list[1];
            }

        }
        // The mode text must match exactly, case included; "Scrips" is spelled as the client sends
        // it.
        if (mnlist[0] == "Clients")
        {
            Clients = str;
            data = "Clients~" + data1;
        }
        else if (mnlist[0] == "Scrips")
        {
            Script = str;
            data = "Scrips~" + data1;
        }
    }

    string ICallbackEventHandler.GetCallbackResult()
    {
        // Whatever RaiseCallbackEvent stored in this request is sent back to the client function
        // ReceiveServerData.
        return data;
    }
    /// <summary>
    /// Looks up one exchange by numeric Exchange_ID. TxtExchange shows
    /// "Exchange_Name[Exchange_ShortName]" and TxtExchange_hidden keeps the ID that Button1_Click
    /// saves. Reading [0,0] assumes the lookup returned at least one row.
    /// </summary>
    private void GetExchange(string id)
    {
        string[,] strExchange;
        // Both branches run the same query. The id is placed into the where clause unquoted, so it
        // must be numeric text.
        if (id != "")
        {
            strExchange = oDBEngine.GetFieldValue(" Master_Exchange ", " [Exchange_Name],Exchange_ShortName,Exchange_ID", " Exchange_ID=" + id + "", 3);
            TxtExchange.Text = strExchange[0, 0].ToString() + "[" + strExchange[0, 1].ToString() + "]";
            TxtExchange_hidden.Text = strExchange[0, 2].ToString();
        }
        else
        {
            strExchange = oDBEngine.GetFieldValue(" Master_Exchange ", " [Exchange_Name],Exchange_ShortName,Exchange_ID", " Exchange_ID=" + id + "", 3);
            TxtExchange.Text = strExchange[0, 0].ToString() + "[" + strExchange[0, 1].ToString() + "]";
            TxtExchange_hidden.Text = strExchange[0, 2].ToString();
        }
    }
    /// <summary>
    /// Looks up one currency by numeric Currency_ID. TxtCurrency shows
    /// "Currency_Name[Currency_Symbol]" and TxtCurrency_hidden keeps the ID saved as the charge
    /// currency.
    /// </summary>
    private void GetCurrency(string id)
    {
        string[,] strCurrency;
        // Both branches run the same query. ShowForm calls this only when the stored currency is
        // not "0".
        if (id != "")
        {
            strCurrency = oDBEngine.GetFieldValue(" Master_Currency ", " [Currency_Name],Currency_Symbol,Currency_ID", " Currency_ID=" + id + "", 3);
            TxtCurrency.Text = strCurrency[0, 0].ToString() + "[" + strCurrency[0, 1].ToString() + "]";
            TxtCurrency_hidden.Text = strCurrency[0, 2].ToString();
        }
        else
        {
            strCurrency = oDBEngine.GetFieldValue(" Master_Currency ", " [Currency_Name],Currency_Symbol,Currency_ID", " Currency_ID=" + id + "", 3);
            TxtCurrency.Text = strCurrency[0, 0].ToString() + "[" + strCurrency[0, 1].ToString() + "]";
            TxtCurrency_hidden.Text = strCurrency[0, 2].ToString();
        }
    }
    /// <summary>
    /// Looks up a main account by its account code inside a quoted literal. The code is selected
    /// twice, so the display shows "Name[code]" and the hidden box holds that same code.
    /// </summary>
    private void GetMainAccount(string id)
    {
        string[,] strAccount;
        // ShowForm calls this only with a non-empty trimmed code, so the first branch is the one
        // reached from this page.
        if (id != "")
        {
            strAccount = oDBEngine.GetFieldValue(" Master_MainAccount ", " [MainAccount_Name],MainAccount_AccountCode,MainAccount_AccountCode", " MainAccount_AccountCode='" + EscapeSqlLiteral(id) + "'", 3);
            TxtMainAccount.Text = strAccount[0, 0].ToString() + "[" + strAccount[0, 1].ToString() + "]";
            TxtMainAccount_hidden.Text = strAccount[0, 2].ToString();
        }
        else
        {
            strAccount = oDBEngine.GetFieldValue(" Master_MainAccount ", " [MainAccount_Name],MainAccount_AccountCode,MainAccount_AccountCode", " MainAccount_AccountCode='" + EscapeSqlLiteral(id) + "'", 3);
            TxtMainAccount.Text = strAccount[0, 0].ToString() + "[" + strAccount[0, 1].ToString() + "]";
            TxtMainAccount_hidden.Text = strAccount[0, 2].ToString();
        }
    }
    /// <summary>
    /// Looks up a sub account by SubAccount_Code. TxtSubAccount shows "Name[code]" and
    /// TxtSubAccount_hidden keeps the code that Button1_Click saves as the sub account.
    /// </summary>
    private void GetSubAccount(string id)
    {
        string[,] strAccount;
        // ShowForm calls this only with a non-empty trimmed code, so the Master_SubAccount branch
        // is the one reached from this page.
        if (id != "")
        {
            strAccount = oDBEngine.GetFieldValue(" Master_SubAccount ", " [SubAccount_Name],SubAccount_Code,SubAccount_Code", " SubAccount_Code='" + EscapeSqlLiteral(id) + "'", 3);

            TxtSubAccount.Text = strAccount[0, 0].ToString() + "[" + strAccount[0, 1].ToString() + "]";
            TxtSubAccount_hidden.Text = strAccount[0, 2].ToString();
        }
        else
        {
            strAccount = oDBEngine.GetFieldValue(" Master_MainAccount ", " [MainAccount_Name],MainAccount_AccountCode,MainAccount_AccountCode", " MainAccount_AccountCode='" + EscapeSqlLiteral(id) + "'", 3);
            TxtSubAccount.Text = strAccount[0, 0].ToString() + "[" + strAccount[0, 1].ToString() + "]";
            TxtSubAccount_hidden.Text = strAccount[0, 2].ToString();
        }

    }
    /// <summary>
    /// Looks up a product by Products_ID inside a quoted literal. TxtProduct shows
    /// "Products_Name[Products_ShortName]" and TxtProduct_hidden keeps the ID used when "selected
    /// scrips" is chosen.
    /// </summary>
    private void GetProduct(string id)
    {
        string[,] strProduct;
        // ShowForm calls this for any stored product id other than "0"; after trimming, an empty
        // id takes the second branch.
        if (id != "")
        {
            strProduct = oDBEngine.GetFieldValue(" Master_Products ", " [Products_Name],Products_ShortName,Products_ID", " Products_ID='" + EscapeSqlLiteral(id) + "'", 3);
            TxtProduct.Text = strProduct[0, 0].ToString() + "[" + strProduct[0, 1].ToString() + "]";
            TxtProduct_hidden.Text = strProduct[0, 2].ToString();
        }
        else
        {
            strProduct = oDBEngine.GetFieldValue(" Master_Products ", " [Products_Name],Products_ShortNameCode,Products_ID", " Products_ID='" + EscapeSqlLiteral(id) + "'", 3);
            TxtProduct.Text = strProduct[0, 0].ToString() + "[" + strProduct[0, 1].ToString() + "]";
            TxtProduct_hidden.Text = strProduct[0, 2].ToString();
        }

    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example,
    /// O'Neil becomes O''Neil. A null value becomes "". This only applies to single-quoted
    /// literals, not to unquoted numeric values.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
    #endregion    
    /// <summary>
    /// Saves the form. A non-zero Session["KeyVal"] (an id set by ShowForm) calls
    /// ClearingFee_Update for that row. Zero first looks for a row with the same key fields and
    /// start date; if none is found it calls ClearingFee_Insert. Failures inside either try block
    /// become a browser alert, and success registers the client winclose call.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        // Throws if the session user id is missing or not an integer. This line sits outside the
        // try blocks, so the handler stops before any database work.
        Convert.ToInt32(Session["userid"].ToString());
        createuser = Session["userid"].ToString();

        // KeyVal and its int.Parse are read three times; each read throws if ShowForm never set it
        // in this session.
        if (int.Parse(Session["KeyVal"].ToString()) != 0)
        {
            lastmodifyuser = Session["userid"].ToString();
        }
        else
        {
            lastmodifyuser = "";
        }
        if (int.Parse(Session["KeyVal"].ToString()) != 0)
        {
            // The modify date comes from the database helper, not the web server clock.
            modifydate = oDBEngine.GetDate().ToString();
        }
        else
        {
            modifydate = "";
        }
        if (int.Parse(Session["KeyVal"].ToString()) != 0)
        {
            // Any exception below, including a non-numeric rate or amount, is shown as an alert.
            // JavaScriptStringEncode with quotes on turns the message into a quoted JavaScript
            // string, so quotes inside it do not end the literal.
            try
            {
                string duplicateCheck = "";
                if (duplicateCheck != "checked")
                {
                    // Re-enables the segment list on the server side before its value is read.
                    ddlsegment.Enabled = true;
                    string strConn = ConfigurationSettings.AppSettings["DBConnectionDefault"];

                    using (SqlConnection conn = new SqlConnection(strConn))
                    {

                        // The connection is closed when the using block ends, also when
                        // ExecuteNonQuery throws.
                        conn.Open();
                        SqlCommand cmd = new SqlCommand("ClearingFee_Update", conn);
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Each parameter falls back to "" or "0" when its control has no value, so
                        // every parameter is always supplied, whatever the form holds.
                        if (ddlcmpname.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_CompanyID", ddlcmpname.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_CompanyID", "");
                        // Uses Items.Count rather than SelectedItem. A list with items but no
                        // selection would throw here and end in the alert.
                        if (ddlsegment.Items.Count != 0)
                            cmd.Parameters.AddWithValue("@ClearingFee_SegmentID", ddlsegment.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_SegmentID", "");

                        if (txtGroup_hidden.Text != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_GroupCode", txtGroup_hidden.Text.ToString());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_GroupCode", "");
                        if (TxtNarration.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_BillNarration", TxtNarration.Text.Trim().ToString());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_BillNarration", "");
                        // The hidden boxes carry the codes set by GetMainAccount/GetSubAccount or
                        // by client script, not the "Name[code]" display text.
                        if (TxtMainAccount_hidden.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_MainAccount", TxtMainAccount_hidden.Text.Trim().ToString());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_MainAccount", "");
                        if (TxtSubAccount_hidden.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_SubAccount", TxtSubAccount_hidden.Text.Trim().ToString());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_SubAccount", "");
                        if (ddlProductType.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductType", ddlProductType.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductType", "");
                        // "All scrips" is stored as product "0", which ShowForm reads back as
                        // "all" and uses to check radScripAll again.
                        if (radScripAll.Checked == true)
                        {
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductID", "0");
                        }
                        else if (TxtProduct_hidden.Text.Trim() != "")
                        {
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductID", TxtProduct_hidden.Text);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductID", "0");
                        }


                        // An empty exchange is stored as "0", the value ShowForm treats as "no
                        // exchange".
                        if (TxtExchange_hidden.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_ExchangeID", TxtExchange_hidden.Text.Trim());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_ExchangeID", "0");
                        if (DdlTradeType.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_TradeType", DdlTradeType.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_TradeType", "0");
                        if (ddlTransactionType.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_TranType", ddlTransactionType.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_TranType", "0");

                        // Convert.ToDecimal parses with the current culture; text such as "1.5x"
                        // throws a FormatException, which the catch turns into an alert.
                        if (TxtFeeRate.Text != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_Rate", Convert.ToDecimal(TxtFeeRate.Text.ToString()));
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_Rate", Convert.ToDecimal("0"));
                        if (ddlRateType.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_RateType", ddlRateType.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_RateType", "0");
                        // Rate type "1" takes the calculation basis from ddlcalculatedOn and
                        // stores zeros for decimals, round-off and the per-unit minimum and
                        // maximum. Any other value uses ddlcalculatedOn1 and the rounding and
                        // limit controls. ShowForm fills the two lists by the same rule.
                        if (Convert.ToString(ddlRateType.SelectedItem.Value) == "1")
                        {
                            if (ddlcalculatedOn.SelectedItem != null)
                                cmd.Parameters.AddWithValue("@ClearingFee_CalculateOn", ddlcalculatedOn.SelectedItem.Value);
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_CalculateOn", "0");
                            // Integer and decimal zeros are sent here, while the other branch
                            // sends the selected list values as strings.
                            cmd.Parameters.AddWithValue("@ClearingFee_Decimals", Convert.ToInt32("0"));
                            cmd.Parameters.AddWithValue("@ClearingFee_RoundOff", Convert.ToInt32("0"));
                            cmd.Parameters.AddWithValue("@ClearingFee_MinPerUnit", Convert.ToDecimal("0"));
                            cmd.Parameters.AddWithValue("@ClearingFee_MaxPerUnit", Convert.ToDecimal("0"));
                        }
                        else
                        {
                            if (ddlcalculatedOn1.SelectedItem != null)
                                cmd.Parameters.AddWithValue("@ClearingFee_CalculateOn", ddlcalculatedOn1.SelectedItem.Value);
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_CalculateOn", "0");
                            if (DdlDecimalPoint.SelectedItem != null)
                                cmd.Parameters.AddWithValue("@ClearingFee_Decimals", DdlDecimalPoint.SelectedItem.Value);
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_Decimals", "0");
                            if (DdlroundPattern.SelectedItem != null)
                                cmd.Parameters.AddWithValue("@ClearingFee_RoundOff", DdlroundPattern.SelectedItem.Value);
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_RoundOff", "0");
                            if (TxtMinAmount.Text.Trim() != "")
                                cmd.Parameters.AddWithValue("@ClearingFee_MinPerUnit", Convert.ToDecimal(TxtMinAmount.Text.Trim().ToString()));
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_MinPerUnit", Convert.ToDecimal("0"));
                            if (TxtMaxAmount.Text.Trim() != "")
                                cmd.Parameters.AddWithValue("@ClearingFee_MaxPerUnit", Convert.ToDecimal(TxtMaxAmount.Text.Trim().ToString()));
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_MaxPerUnit", Convert.ToDecimal("0"));
                        }
                        if (TxtCurrency_hidden.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_ChargeCurrency", TxtCurrency_hidden.Text.Trim());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_ChargeCurrency", "0");
                        if (ddlTaxApplicable.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_STApplicable", ddlTaxApplicable.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_STApplicable", "0");
                        // The date picker's value is passed as it is; an empty picker sends ""
                        // instead.
                        if (dtFrom.Value != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_DateFrom", dtFrom.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_DateFrom", "");
                        // On update, lastmodifyuser is always the session user id, so this
                        // fallback only matters for an empty id.
                        if (lastmodifyuser == "")
                            lastmodifyuser = "0";
                        cmd.Parameters.AddWithValue("@ClearingFee_ModifyUser", Convert.ToInt32(lastmodifyuser));
                        cmd.Parameters.AddWithValue("@ClearingFee_ModifyDate", modifydate);
                        // The row key comes from the session value set by ShowForm, not from the
                        // query string of this postback.
                        cmd.Parameters.AddWithValue("@ClearingFee_ID", Session["KeyVal"].ToString());

                        cmd.ExecuteNonQuery();
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>winclose();</script>");
                    }
                }
            }
            catch (Exception ex)
            {
                // Shown as an alert; nothing is saved, because ExecuteNonQuery either did not run
                // or threw.
                this.Page.ClientScript.RegisterStartupScript(GetType(), "JScriptErr", "<script language='javascript'>alert(" + HttpUtility.JavaScriptStringEncode(ex.Message, true) + ");</script>");
            }
        }
        else
        {
            try
            {
                string duplicateCheck = "";

                // Same rule as the insert parameter below: "0" for all scrips or an empty product,
                // otherwise the hidden product id.
                string Productid = "";
                if (radScripAll.Checked == true)
                {
                    Productid="0";
                }
                else if (TxtProduct_hidden.Text.Trim() != "")
                {
                    Productid = TxtProduct_hidden.Text;
                }
                else
                {
                    Productid = "0";
                }

                // Finds existing start dates for rows with the same key fields. Segment and
                // company come from Session["Usersegid"] and Session["LastCompany"], while the
                // insert itself uses the two locked dropdowns.
                System.Data.DataTable dd = new System.Data.DataTable();
                using (SqlConnection conCheck = new SqlConnection(ConfigurationSettings.AppSettings["DBConnectionDefault"]))
                using (SqlCommand cmdCheck = new SqlCommand("select ClearingFee_DateFrom from Config_ClearingFee where ClearingFee_SegmentID=@SegmentID"
                                                            + " and ClearingFee_CompanyID=@CompanyID"
                                                            + " and ClearingFee_GroupCode=@GroupCode"
                                                            + " and ClearingFee_ProductType=@ProductType"
                                                            + " and ClearingFee_ExchangeID=@ExchangeID"
                                                            + " and ClearingFee_TradeType =@TradeType"
                                                            + " and ClearingFee_TranType =@TranType"
                                                            + " and ClearingFee_ProductId =@ProductId ", conCheck))
                {
                    cmdCheck.Parameters.AddWithValue("@SegmentID", Session["Usersegid"].ToString());
                    cmdCheck.Parameters.AddWithValue("@CompanyID", Session["LastCompany"].ToString());
                    cmdCheck.Parameters.AddWithValue("@GroupCode", txtGroup_hidden.Text.ToString());
                    // SelectedValue returns "" when nothing is selected, so such a row only
                    // matches stored empty values.
                    cmdCheck.Parameters.AddWithValue("@ProductType", ddlProductType.SelectedValue.ToString());
                    // Uses the same "0" fallback for an empty exchange as the insert, so the check
                    // and the stored value agree.
                    cmdCheck.Parameters.AddWithValue("@ExchangeID", TxtExchange_hidden.Text.Trim() != "" ? TxtExchange_hidden.Text.Trim() : "0");
                    cmdCheck.Parameters.AddWithValue("@TradeType", DdlTradeType.SelectedValue.ToString());
                    cmdCheck.Parameters.AddWithValue("@TranType", ddlTransactionType.SelectedValue.ToString());
                    cmdCheck.Parameters.AddWithValue("@ProductId", Productid);
                    using (SqlDataAdapter daCheck = new SqlDataAdapter(cmdCheck))
                    {
                        // Fill opens and closes the connection itself, so no Open call is needed.
                        daCheck.Fill(dd);
                    }
                }
                    // Compares the text form of each stored start date with the text form of the
                    // picker value. Both are DateTime values turned into text with the same
                    // culture, so they match only when date and time are equal; a stored midnight
                    // value matches the default DateTime.Today.
                    for (int vv = 0; vv < dd.Rows.Count; vv++)
                    {
                        if (dd.Rows[vv]["ClearingFee_DateFrom"].ToString() == Convert.ToString(dtFrom.Value).ToString())
                        {
                            duplicateCheck = "checked";
                            // On a match, alert script is registered, then OnTaxChangedFromPage is
                            // passed the current rate type ('2', or '1' for anything else).
                            // ShowForm makes the same call after loading a row. The method then
                            // returns, so no insert happens.
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>ALERT('');</script>");
                            // ddlRateType.SelectedItem is not checked for null here; an empty
                            // selection throws and ends in the catch alert.
                            if (ddlRateType.SelectedItem.Value.ToString() == "2")
                            {
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2176", "<script>OnTaxChangedFromPage('2');</script>");
                                return;
                            }
                            else
                            {
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2156", "<script>OnTaxChangedFromPage('1');</script>");
                                return;
                            }

                        }
                }

                // Reached only when no row matched, since a match returns above.
                if (duplicateCheck != "checked")
                {
                    ddlsegment.Enabled = true;
                    // The create time is taken once and used both for Session["cdate"] and for the
                    // @ClearingFee_CreateTime parameter.
                    createdate = oDBEngine.GetDate().ToString();
                    Session["cdate"] = createdate;
                    string strConn = ConfigurationSettings.AppSettings["DBConnectionDefault"];
                    using (SqlConnection conn = new SqlConnection(strConn))
                    {
                        conn.Open();
                        SqlCommand cmd = new SqlCommand("ClearingFee_Insert", conn);
                        cmd.CommandType = CommandType.StoredProcedure;
                        // The parameters below follow the update branch field for field, with the
                        // same "" and "0" fallbacks.
                        if (ddlcmpname.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_CompanyID", ddlcmpname.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_CompanyID", "");
                        if (ddlsegment.Items.Count != 0)
                            cmd.Parameters.AddWithValue("@ClearingFee_SegmentID", ddlsegment.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_SegmentID", "");

                        if (txtGroup_hidden.Text != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_GroupCode", txtGroup_hidden.Text.ToString());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_GroupCode", "");
                        if (TxtNarration.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_BillNarration", TxtNarration.Text.Trim().ToString());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_BillNarration", "");
                        if (TxtMainAccount_hidden.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_MainAccount", TxtMainAccount_hidden.Text.Trim().ToString());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_MainAccount", "");
                        if (TxtSubAccount_hidden.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_SubAccount", TxtSubAccount_hidden.Text.Trim().ToString());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_SubAccount", "");
                        if (ddlProductType.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductType", ddlProductType.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductType", "");
                        // "0" means all scrips, the same value the duplicate check used in
                        // Productid.
                        if (radScripAll.Checked == true)
                        {
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductID", "0");
                        }
                        else if (TxtProduct_hidden.Text.Trim() != "")
                        {
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductID", TxtProduct_hidden.Text);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("@ClearingFee_ProductID", "0");
                        }


                        if (TxtExchange_hidden.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_ExchangeID", TxtExchange_hidden.Text.Trim());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_ExchangeID", "0");
                        if (DdlTradeType.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_TradeType", DdlTradeType.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_TradeType", "0");
                        if (ddlTransactionType.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_TranType", ddlTransactionType.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_TranType", "0");

                        if (TxtFeeRate.Text != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_Rate", Convert.ToDecimal(TxtFeeRate.Text.ToString()));
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_Rate", Convert.ToDecimal("0"));
                        if (ddlRateType.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_RateType", ddlRateType.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_RateType", "0");
                        // Same rate-type split as the update: "1" zeroes decimals, round-off and
                        // limits; other values read them from the form.
                        if (Convert.ToString(ddlRateType.SelectedItem.Value) == "1")
                        {
                            if (ddlcalculatedOn.SelectedItem != null)
                                cmd.Parameters.AddWithValue("@ClearingFee_CalculateOn", ddlcalculatedOn.SelectedItem.Value);
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_CalculateOn", "0");
                            cmd.Parameters.AddWithValue("@ClearingFee_Decimals", Convert.ToInt32("0"));
                            cmd.Parameters.AddWithValue("@ClearingFee_RoundOff", Convert.ToInt32("0"));
                            cmd.Parameters.AddWithValue("@ClearingFee_MinPerUnit", Convert.ToDecimal("0"));
                            cmd.Parameters.AddWithValue("@ClearingFee_MaxPerUnit", Convert.ToDecimal("0"));
                        }
                        else
                        {
                            if (ddlcalculatedOn1.SelectedItem != null)
                                cmd.Parameters.AddWithValue("@ClearingFee_CalculateOn", ddlcalculatedOn1.SelectedItem.Value);
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_CalculateOn", "0");
                            if (DdlDecimalPoint.SelectedItem != null)
                                cmd.Parameters.AddWithValue("@ClearingFee_Decimals", DdlDecimalPoint.SelectedItem.Value);
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_Decimals", "0");
                            if (DdlroundPattern.SelectedItem != null)
                                cmd.Parameters.AddWithValue("@ClearingFee_RoundOff", DdlroundPattern.SelectedItem.Value);
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_RoundOff", "0");
                            if (TxtMinAmount.Text.Trim() != "")
                                cmd.Parameters.AddWithValue("@ClearingFee_MinPerUnit", Convert.ToDecimal(TxtMinAmount.Text.Trim().ToString()));
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_MinPerUnit", Convert.ToDecimal("0"));
                            if (TxtMaxAmount.Text.Trim() != "")
                                cmd.Parameters.AddWithValue("@ClearingFee_MaxPerUnit", Convert.ToDecimal(TxtMaxAmount.Text.Trim().ToString()));
                            else
                                cmd.Parameters.AddWithValue("@ClearingFee_MaxPerUnit", Convert.ToDecimal("0"));
                        }

                        if (TxtCurrency_hidden.Text.Trim() != "")
                            cmd.Parameters.AddWithValue("@ClearingFee_ChargeCurrency", TxtCurrency_hidden.Text.Trim());
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_ChargeCurrency", "0");
                        if (ddlTaxApplicable.SelectedItem != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_STApplicable", ddlTaxApplicable.SelectedItem.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_STApplicable", "0");
                        if (dtFrom.Value != null)
                            cmd.Parameters.AddWithValue("@ClearingFee_DateFrom", dtFrom.Value);
                        else
                            cmd.Parameters.AddWithValue("@ClearingFee_DateFrom", "");
                        // Create user is sent as the raw session text, while modify user is
                        // converted to an integer.
                        cmd.Parameters.AddWithValue("@ClearingFee_CreateUser", createuser);
                        cmd.Parameters.AddWithValue("@ClearingFee_CreateTime", createdate);
                        // On insert, lastmodifyuser was set to "", so the modify user becomes 0.
                        if (lastmodifyuser == "")
                            lastmodifyuser = "0";
                        cmd.Parameters.AddWithValue("@ClearingFee_ModifyUser", Convert.ToInt32(lastmodifyuser));

                        cmd.ExecuteNonQuery();
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>winclose();</script>");
                    }
                }
            }
            catch (Exception ex)
            {
                // Same alert path as the update branch; an exception here means no insert was
                // committed by this call.
                this.Page.ClientScript.RegisterStartupScript(GetType(), "JScriptErr", "<script language='javascript'>alert(" + HttpUtility.JavaScriptStringEncode(ex.Message, true) + ");</script>");
            }
        }
    }
    /// <summary>
    /// Prepares the form for the query string id. An id containing "ADD" gives an empty add form
    /// with KeyVal 0. A numeric id is stored in KeyVal and used to load the row and fill every
    /// control. Request.QueryString["id"] must be present, because Contains is called on it first
    /// and would throw on null.
    /// </summary>
    void ShowForm()
    {
        if (Request.QueryString["id"].Contains("ADD"))
        {
            // Company comes from the session and the segment name from tbl_master_segment for the
            // last segment, so both are fixed by the login context.
            ddlcmpname.Value = Session["LastCompany"].ToString();
            string[,] Tdetail = oDBEngine.GetFieldValue("tbl_master_segment", "seg_name", " seg_id='" + EscapeSqlLiteral(HttpContext.Current.Session["userlastsegment"].ToString()) + "'", 1);
            // The segment text is only set when the lookup result is not "n".
            if (Tdetail[0, 0] != "n")
            {
                ddlsegment.Text = Tdetail[0, 0];
            }
            // ClientEnabled false locks the two lists in the browser, so a new row keeps the
            // session company and segment.
            ddlcmpname.ClientEnabled = false;
            ddlsegment.ClientEnabled = false;
            // Zero steers Button1_Click to the duplicate-checked insert path.
            HttpContext.Current.Session["KeyVal"] = 0;
        }
        else
        {
            // The start date cannot be edited for an existing row; the update passes the picker's
            // value, which is filled from the stored row below.
            dtFrom.Enabled = false;
            if (Request.QueryString["id"] != null)
            {
                // int.Parse throws on any id that is neither an "ADD" value nor an integer.
                ID = int.Parse(Request.QueryString["id"]);
                HttpContext.Current.Session["KeyVal"] = ID;
            }
            if (ID != 0)
            {
                string[,] resulrset = new string[1, 21]; ;

                // Result indexes follow the listed column order: 0 company, 1 segment, 2 group, 3
                // narration, 4 main account, 5 sub account, 6 product type, 7 product id, 8
                // exchange, 9 trade type, 10 transaction type, 11 rate, 12 rate type, 13
                // calculate-on, 14 decimals, 15 round-off, 16 minimum, 17 maximum, 18 currency, 19
                // tax applicable, 20 start date.
                resulrset = oDBEngine.GetFieldValue
              (
                  " Config_ClearingFee "
                    , " [ClearingFee_CompanyID],[ClearingFee_SegmentID],[ClearingFee_GroupCode],[ClearingFee_BillNarration],[ClearingFee_MainAccount],[ClearingFee_SubAccount],[ClearingFee_ProductType],[ClearingFee_ProductID],[ClearingFee_ExchangeID],[ClearingFee_TradeType],[ClearingFee_TranType],[ClearingFee_Rate],[ClearingFee_RateType] ,[ClearingFee_CalculateOn] ,[ClearingFee_Decimals],[ClearingFee_RoundOff],[ClearingFee_MinPerUnit],[ClearingFee_MaxPerUnit],[ClearingFee_ChargeCurrency],[ClearingFee_STApplicable],[ClearingFee_DateFrom] ,[ClearingFee_DateTo]"
                    , " ClearingFee_ID=" + ID + ""
                    , 21
                );

                ddlsegment.ClientEnabled = false;
                ddlcmpname.Value = resulrset[0, 0];
                // Trimmed before it is assigned, so padding in the stored segment value still
                // lines up with the list item value.
                ddlsegment.Value = resulrset[0, 1].Trim();
                ddlsegment.ClientEnabled = false;
                ddlcmpname.ClientEnabled = false;
                if (resulrset[0, 2].ToString().Trim() == "")
                {
                    txtGroup.Text = "";
                }
                else
                {
                    // Charge group lookup restricted to ChargeGroup_Type 2. The selected
                    // expression builds "Name[Code]" with a null name read as '', which becomes
                    // the display text, while the raw code goes into the hidden box saved by
                    // Button1_Click.
                    this.r1 = oDBEngine.GetFieldValue("Master_ChargeGroup", "(isnull(ChargeGroup_Name,''))+'[' + ChargeGroup_Code+']'as d", "ChargeGroup_Type='" + 2 + "'and ChargeGroup_Code='" + EscapeSqlLiteral(resulrset[0, 2]) + "'", 1);
                    txtGroup.Text = r1[0, 0];
                    txtGroup_hidden.Text = resulrset[0, 2];
                }

                TxtNarration.Text = resulrset[0, 3];
                // Only non-empty codes are looked up; an empty one clears both the display and the
                // hidden box, so nothing stale is saved.
                if (resulrset[0, 4].Trim() != "")
                {
                    GetMainAccount(resulrset[0, 4].ToString().Trim());
                }
                else
                {
                    TxtMainAccount.Text = "";
                    TxtMainAccount_hidden.Text = "";
                }
                if (resulrset[0, 5].Trim() != "")
                {
                    GetSubAccount(resulrset[0, 5].ToString().Trim());
                }
                else
                {
                    TxtSubAccount.Text = "";
                    TxtSubAccount_hidden.Text = "";
                }

                // Setting SelectedValue to a value that is not in the list throws, so stored
                // values must match the list items.
                ddlProductType.SelectedValue = resulrset[0, 6];
                // Product "0" means all scrips, matching what Button1_Click stores. Scrip('b') or
                // Scrip('a') sets the client layout to match the radio button that was checked.
                if (resulrset[0, 7] != "0")
                {
                    radScripSelected.Checked = true;
                    GetProduct(resulrset[0, 7].ToString().Trim());
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>Scrip('b');</script>");
                }
                else
                {
                    radScripAll.Checked = true;
                    TxtProduct_hidden.Text = "";
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>Scrip('a');</script>");
                }
                // Exchange "0" means none, matching the fallback Button1_Click stores for an empty
                // exchange.
                if (resulrset[0, 8].Trim() != "0")
                {
                    GetExchange(resulrset[0, 8].Trim());
                }
                else
                {
                    TxtExchange.Text = "";
                    TxtExchange_hidden.Text = "";
                }
                DdlTradeType.SelectedValue = resulrset[0, 9];
                ddlTransactionType.SelectedValue = resulrset[0, 10];
                TxtFeeRate.Text = resulrset[0, 11];
                // Rate type "2" fills ddlcalculatedOn1 and any other value fills ddlcalculatedOn.
                // This mirrors Button1_Click, which reads ddlcalculatedOn only for "1". The
                // startup script sets the client layout to match the rate type.
                ddlRateType.Value = resulrset[0, 12].ToString();
                if (resulrset[0, 12].ToString() == "2")
                {
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2199", "<script>OnTaxChangedFromPage('2');</script>");
                    ddlcalculatedOn1.SelectedValue = resulrset[0, 13].ToString();
                }
                else
                {
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21999", "<script>OnTaxChangedFromPage('1');</script>");
                    ddlcalculatedOn.SelectedValue = resulrset[0, 13].ToString();
                }
                // Decimals and round-off are set whatever the rate type; for type "1"
                // Button1_Click stores zeros, so these lists need a "0" item.
                DdlDecimalPoint.SelectedValue = resulrset[0, 14].ToString();
                DdlroundPattern.SelectedValue = resulrset[0, 15].ToString();
                TxtMinAmount.Text = resulrset[0, 16].ToString();
                TxtMaxAmount.Text = resulrset[0, 17].ToString();
                // Currency "0" means none and leaves both currency boxes empty.
                if (resulrset[0, 18].Trim() != "0")
                {
                    GetCurrency(resulrset[0, 18].ToString().Trim());
                }
                else
                {
                    TxtCurrency.Text = "";
                    TxtCurrency_hidden.Text = "";
                }
                ddlTaxApplicable.SelectedValue = resulrset[0, 19].ToString();
                // Convert.ToDateTime parses with the current culture; an empty stored date leaves
                // the picker empty, and the update then sends "".
                if (resulrset[0, 20] != "")
                {
                    dtFrom.Value = Convert.ToDateTime(resulrset[0, 20]);
                }
                else
                {
                    dtFrom.Value = null;
                }

 
            }
            else
            {
                // Reached when the id parses to 0. Reads Config_ServTax and fills the same
                // controls, using the same result indexes as the branch above.
                string[,] resulrset = oDBEngine.GetFieldValue
              (
                  " Config_ServTax "
                    , " ServTax_CompanyID, ServTax_ExchangeSegmentID,ServTax_DateFrom,ServTax_Rate,ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo, ServTax_GnAcCodeRealised, ServTax_SbAcCodeRealised, ServTax_GnAcCodeUnRealised, ServTax_SbAcCodeUnRealised,ServTax_ChargeGroupID,ServTax_SBC,ServTax_KKC " , " ClearingFee_ID=" + ID + ""
                    , 21

              );

                
                ddlsegment.ClientEnabled = false;
                ddlcmpname.Value = resulrset[0, 0];
                ddlsegment.Value = resulrset[0, 1].Trim();

                ddlcmpname.ClientEnabled = false;
                if (resulrset[0, 2].ToString().Trim() == "")
                {
                    txtGroup.Text = "";
                }
                else
                {
                    this.r1 = oDBEngine.GetFieldValue("Master_ChargeGroup", "(isnull(ChargeGroup_Name,''))+'[' + ChargeGroup_Code+']'as d", "ChargeGroup_Type='" + 2 + "'and ChargeGroup_Code='" + EscapeSqlLiteral(resulrset[0, 2]) + "'", 1);
                    txtGroup.Text = r1[0, 0];
                    txtGroup_hidden.Text = resulrset[0, 2];
                }

                TxtNarration.Text = resulrset[0,3];
                if (resulrset[0, 4].Trim() != "")
                {
                    GetMainAccount(resulrset[0, 4].ToString().Trim());
                }
                else
                {
                    TxtMainAccount.Text = "";
                    TxtMainAccount_hidden.Text = "";
                }
                if (resulrset[0, 5].Trim() != "")
                {
                    GetSubAccount(resulrset[0, 5].ToString().Trim());
                }
                else
                {
                    TxtSubAccount.Text = "";
                    TxtSubAccount_hidden.Text = "";
                }
                ddlProductType.SelectedValue = resulrset[0, 6];
                if (resulrset[0, 7] != "0")
                {
                    radScripSelected.Checked = true;
                    GetProduct(resulrset[0, 7].ToString().Trim());
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>Scrip('b');</script>");
                }
                else
                {
                    radScripAll.Checked = true;
                    TxtProduct_hidden.Text = "";
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>Scrip('a');</script>");
                }
                if (resulrset[0, 8].Trim() != "0")
                {
                    GetExchange(resulrset[0, 8].Trim());
                }
                else
                {
                    TxtExchange.Text = "";
                    TxtExchange_hidden.Text = "";
                }
                DdlTradeType.SelectedValue = resulrset[0, 9];
                ddlTransactionType.SelectedValue = resulrset[0, 10];
                TxtFeeRate.Text = resulrset[0, 11];
                ddlRateType.Value = resulrset[0, 12].ToString();
                if (resulrset[0, 12].ToString() == "2")
                {
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2199", "<script>OnTaxChangedFromPage('2');</script>");
                    ddlcalculatedOn1.SelectedValue = resulrset[0, 13].ToString();
                }
                else
                {
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21999", "<script>OnTaxChangedFromPage('1');</script>");
                    ddlcalculatedOn.SelectedValue = resulrset[0, 13].ToString();
                }
                DdlDecimalPoint.SelectedValue = resulrset[0, 14].ToString();
                DdlroundPattern.SelectedValue = resulrset[0, 15].ToString();
                TxtMinAmount.Text = resulrset[0, 16].ToString();
                TxtMaxAmount.Text = resulrset[0, 17].ToString();
                if (resulrset[0, 18].Trim() != "0")
                {
                    GetCurrency(resulrset[0, 18].ToString().Trim());
                }
                else
                {
                    TxtCurrency.Text = "";
                    TxtCurrency_hidden.Text = "";
                }
                ddlTaxApplicable.SelectedValue = resulrset[0, 19].ToString();
                if (resulrset[0, 20] != "")
                {
                    dtFrom.Value = Convert.ToDateTime(resulrset[0, 20]);
                }
                else
                {
                    dtFrom.Value = null;
                }
            }
        }
    }   
    /// <summary>
    /// Refills the calculation list whenever the rate type changes on postback.
    /// </summary>
    protected void ddlRateType_SelectedIndexChanged(object sender, EventArgs e)
    {
        BindCombo();
    }
    /// <summary>
    /// Clears ddlcalculatedOn and adds the items for the selected rate type: "1" gives Lots (1) and
    /// Price Units (2), and "2" gives Market-Value (3) and Unit-Price (4). Any other value leaves
    /// the list empty, and an empty selection throws on SelectedItem.
    /// </summary>
    public void BindCombo()
    {
        ddlcalculatedOn.Items.Clear();
        switch (ddlRateType.SelectedItem.Value.ToString().Trim())
        {
            case "1":
                ddlcalculatedOn.Items.Add(new System.Web.UI.WebControls.ListItem("Lots", "1"));
                ddlcalculatedOn.Items.Add(new System.Web.UI.WebControls.ListItem("Price Units", "2"));
                break;
            case "2":
                ddlcalculatedOn.Items.Add(new System.Web.UI.WebControls.ListItem("Market-Value", "3"));
                ddlcalculatedOn.Items.Add(new System.Web.UI.WebControls.ListItem("Unit-Price", "4"));
                break;
        }
        // Registered through ScriptManager so HideAfterReload also runs after a partial postback;
        // the true argument makes it add the script tags itself.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "jscript47", "HideAfterReload();", true);
    }
  
}
