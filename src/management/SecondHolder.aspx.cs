/*
 * Lets staff view and edit the second holder's fields of a draft account kept as an XML file per
 * user and key. On the first request, Page_Load builds the file path from the session values
 * "userid" and "KeyVal" and fills the text boxes and three Y/N lists from row 0 of the file's
 * NsdlOfflineAccountNew table. On save, btnSave_Click copies the controls back into row 0 of that
 * table inside the DataSet held in Session["DataInserted"], puts the DataSet back in session, and
 * rewrites the file at Session["OfflineClient_XMLPATH"]. Saving depends on Page_Load having taken
 * both session values first.
 */
using System;
using System.IO;
using System.Data;
using System.Web.UI;
using System.Configuration;

public partial class management_OfflineClient_SecondHolder : System.Web.UI.Page
{
    #region Variable Decelretion
    /// <summary>
    /// Key of the draft, read from Session["KeyVal"] on the first request and used only to name the
    /// file.
    /// </summary>
    int ID;
    /// <summary>
    /// Relative to the page and resolved with Server.MapPath; it is taken from session on every
    /// request that has DataInserted, and rebuilt in ValueAllocationFromXML on the first request.
    /// </summary>
    public string OfflineClient_XMLPATH = string.Empty;
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// A table of DataInserted, so writing to its rows changes the DataSet that is saved and
    /// written out.
    /// </summary>
    DataTable NsdlOfflineAccountNew;
    DataSet DataInserted;
    /// <summary>
    /// A new instance on every request, used only to read the file for display.
    /// </summary>
    DataSet EditClientDataSet = new DataSet();
    DataTable EditClient = new DataTable();
    #endregion

    /// <summary>
    /// In add mode the tabs are hidden on the first request only, before controls are used.
    /// </summary>
    protected override void OnPreInit(EventArgs e)
    {
        if (!IsPostBack && Request.QueryString["id"] == "ADD")
        {
            DisableTabPages();
        }
        base.OnPreInit(e);
    }

    #region Tabs Entry
    /// <summary>
    /// FindByName must find every one of these nine names, since the result is used without a null
    /// check.
    /// </summary>
    public void DisableTabPages()
    {
        DevExpress.Web.ASPxTabControl.TabPage tabPage;
        tabPage = ASPxPageControl1.TabPages.FindByName("General"); tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("FirstHolder"); tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("ThirdHolder"); tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("Nominee"); tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("BankRelated"); tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("Address"); tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("AuthorizedSignatories"); tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("POADetail"); tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("Signature"); tabPage.Visible = false;
    }
    #endregion

    #region Page Load
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, so btnSave_Click finds the DataSet and path
        // already loaded.
        if (Session["DataInserted"] != null)
        {
            DataInserted = (DataSet)Session["DataInserted"];
            NsdlOfflineAccountNew = DataInserted.Tables["NsdlOfflineAccountNew"];
            OfflineClient_XMLPATH = System.Web.HttpContext.Current.Session["OfflineClient_XMLPATH"].ToString();
        }
        if (!this.Page.IsPostBack)
        {
            #region For Entry
            // Convert.ToInt32 turns a missing session value into 0, which makes the file name end
            // in "offlineClientID0.xml".
            ID = Convert.ToInt32(System.Web.HttpContext.Current.Session["KeyVal"]);
            ValueAllocationFromXML(ID);
            #endregion
        }
    }
    #endregion

    #region Save Button
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // With no DataSet in session the click does nothing.
        if (Session["DataInserted"] != null)
        {
            AddDataToXMLFile_SecondHolder();
        }
    }
    #endregion

    #region Cancel Button
    protected void btnCancel_Click(object sender, EventArgs e)
    {

    }
    #endregion

    #region ValueAllocation
    /// <summary>
    /// Fills the controls from row 0 of a two-dimensional array, columns 0 to 9 in field order. Any
    /// exception, such as too few columns or a null e-mail, is swallowed, and the fields set before
    /// it keep their new values.
    /// </summary>
    public void ValueAllocation(string[,] ContactData)
    {
        try
        {
            SecondHolderName.Text = ContactData[0, 0];
            SecondHolderFatherHusbandName.Text = ContactData[0, 1];
            SecondHolderPAN.Text = ContactData[0, 2];
            SecondHolderPOAMappingN.Text = ContactData[0, 3];
            SecondHolderEmail.Text = ContactData[0, 4].Trim();
            SecondHolderMobile.Text = ContactData[0, 5];
            // "Y" selects item 1 and "N" selects item 0. Any other value leaves the current
            // selection.
            switch (ContactData[0, 6])
            {
                case "Y": SecondHolderSMSFacility.SelectedIndex = 1; break;
                case "N": SecondHolderSMSFacility.SelectedIndex = 0; break;
            }
            switch (ContactData[0, 7])
            {
                case "Y": SecondHolderAuthFlag.SelectedIndex = 1; break;
                case "N": SecondHolderAuthFlag.SelectedIndex = 0; break;
            }
            switch (ContactData[0, 8])
            {
                case "Y": SecondHolderPANFlag.SelectedIndex = 1; break;
                case "N": SecondHolderPANFlag.SelectedIndex = 0; break;
            }
            SecondHolderAuthSignatoriesN.Text = ContactData[0, 9];
        }
        catch { }
    }
    #endregion

    #region Add Value in Second Holder XML
    private void AddDataToXMLFile_SecondHolder()
    {
        // Writes only to row 0, so the table must already have a row and all of these columns.
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderName"] = SecondHolderName.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderFatherHusbandName"] = SecondHolderFatherHusbandName.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderPAN"] = SecondHolderPAN.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderPOAMappingN"] = SecondHolderPOAMappingN.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderEmail"] = SecondHolderEmail.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderMobile"] = SecondHolderMobile.Text.Trim();
        // Stores the selected item's value, which ValueAllocationFromXML later matches with
        // FindByValue.
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderSMSFacility"] = SecondHolderSMSFacility.SelectedValue.ToString();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderAuthFlag"] = SecondHolderAuthFlag.SelectedValue.ToString();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderPANFlag"] = SecondHolderPANFlag.SelectedValue.ToString();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_SecondHolderAuthSignatoriesN"] = SecondHolderAuthSignatoriesN.Text.Trim();

        Session["DataInserted"] = null;
        // Puts the edited DataSet back under the same key for later pages of the wizard.
        Session["DataInserted"] = DataInserted;

        #region Delete XML File if Previously Exist 
        // A failed delete is ignored and the write below still runs.
        try
        {
            if (System.IO.File.Exists(Server.MapPath(OfflineClient_XMLPATH)))
            {
                System.IO.File.Delete(Server.MapPath(OfflineClient_XMLPATH));
            }
        }
        catch (Exception er){}
        #endregion
        // Writes only this table. ValueAllocationFromXML reads it back under the same table name.
        DataInserted.Tables["NsdlOfflineAccountNew"].WriteXml(Server.MapPath(OfflineClient_XMLPATH));
    }
    #endregion

    #region Get Value In Textbox From XML
    public void ValueAllocationFromXML(int ID)
    {
        // For userid "U1" and key 12 this gives
        // "../Documents/NSDLOfflineClientXML/U1offlineClientID12.xml". The path is not stored in
        // session here.
        OfflineClient_XMLPATH = OfflineClient_XMLPATH = "../Documents/NSDLOfflineClientXML/" + System.Web.HttpContext.Current.Session["userid"].ToString() + "offlineClientID" + ID + ".xml";
        try
        {
            // With no file, the controls keep their markup defaults.
            if (System.IO.File.Exists(Server.MapPath(OfflineClient_XMLPATH)))
            {
                EditClientDataSet.ReadXml(Server.MapPath(OfflineClient_XMLPATH));
                EditClient = EditClientDataSet.Tables["NsdlOfflineAccountNew"];
                SecondHolderName.Text = EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderName"].ToString();
                SecondHolderFatherHusbandName.Text = EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderFatherHusbandName"].ToString();
                SecondHolderPAN.Text = EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderPAN"].ToString();
                SecondHolderPOAMappingN.Text = EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderPOAMappingN"].ToString();
                SecondHolderEmail.Text = EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderEmail"].ToString();
                SecondHolderMobile.Text = EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderMobile"].ToString();
                // Picks the list item whose value equals the stored text, the same form that
                // AddDataToXMLFile_SecondHolder writes.
                SecondHolderSMSFacility.SelectedIndex = SecondHolderSMSFacility.Items.IndexOf(SecondHolderSMSFacility.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderSMSFacility"].ToString()));
                SecondHolderAuthFlag.SelectedIndex = SecondHolderAuthFlag.Items.IndexOf(SecondHolderAuthFlag.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderAuthFlag"].ToString()));
                SecondHolderPANFlag.SelectedIndex = SecondHolderPANFlag.Items.IndexOf(SecondHolderPANFlag.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderPANFlag"].ToString()));
                SecondHolderAuthSignatoriesN.Text = EditClient.Rows[0]["NsdlOfflineAccount_SecondHolderAuthSignatoriesN"].ToString();
            }
        }
        catch (Exception er) { }
    }
    #endregion
}
