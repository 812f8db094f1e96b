/*
 * Edits the nominee and guardian fields of one offline NSDL account record, kept as a DataSet in
 * session and mirrored to a per-user XML file. On the first request the record id comes from
 * Session["KeyVal"], and ValueAllocationFromXML fills the controls from that id's XML file. On
 * save, AddDataToXMLFile_Nominee writes the controls back into row 0 of the session table and
 * rewrites the XML file. Page_Load and save both rely on Session["DataInserted"] and
 * Session["OfflineClient_XMLPATH"] being present together. When the query string id is "ADD", the
 * other account tabs are hidden before the page builds.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxCallbackPanel;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxTabControl;


public partial class management_OfflineClient_Nominee : System.Web.UI.Page
{
    /// <summary>
    /// Relative path of the XML file. On postbacks it is taken from session, and on the first
    /// request it is rebuilt from the user id and record id.
    /// </summary>
    public string OfflineClient_XMLPATH = string.Empty;
    #region Drclaration
    
    DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    DataSet EditClientDataSet = new DataSet();
    DataTable EditClient = new DataTable();
    int ID;
    DataTable NsdlOfflineAccountNew = new DataTable();
    DataSet DataInserted;
    
    #endregion


    #region Page Disable

    /// <summary>
    /// Runs in PreInit and hides the tabs only on the first request, and only when the query string
    /// id is "ADD".
    /// </summary>
    protected override void OnPreInit(EventArgs e)
    {
        if (!IsPostBack)
        {
            if (Request.QueryString["id"] == "ADD")
            {
                DisableTabPages();
            }
        }
        base.OnPreInit(e);
    }
    
    #region Disble Tabs
    /// <summary>
    /// Hides nine named tabs. Every name must exist in ASPxPageControl1, because each lookup result
    /// is used directly.
    /// </summary>
    public void DisableTabPages()
    {
        TabPage myTab;
        myTab = ASPxPageControl1.TabPages.FindByName("General");
        myTab.Visible = false;
        myTab = ASPxPageControl1.TabPages.FindByName("FirstHolder");
        myTab.Visible = false;
        myTab = ASPxPageControl1.TabPages.FindByName("SecondHolder");
        myTab.Visible = false;
        myTab = ASPxPageControl1.TabPages.FindByName("ThirdHolder");
        myTab.Visible = false;
        myTab = ASPxPageControl1.TabPages.FindByName("BankRelated");
        myTab.Visible = false;
        myTab = ASPxPageControl1.TabPages.FindByName("Address");
        myTab.Visible = false;
        myTab = ASPxPageControl1.TabPages.FindByName("AuthorizedSignatories");
        myTab.Visible = false;
        myTab = ASPxPageControl1.TabPages.FindByName("POADetail");
        myTab.Visible = false;
        myTab = ASPxPageControl1.TabPages.FindByName("Signature");
        myTab.Visible = false;
    }
    #endregion

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // When a session record exists, the table and the XML path are loaded together. Reading
        // the path throws if OfflineClient_XMLPATH is missing from session.
        if (Session["DataInserted"] != null)
        {
            DataInserted = (DataSet)Session["DataInserted"];
            NsdlOfflineAccountNew = DataInserted.Tables["NsdlOfflineAccountNew"];
            OfflineClient_XMLPATH = System.Web.HttpContext.Current.Session["OfflineClient_XMLPATH"].ToString();
        }
        if (!this.Page.IsPostBack)
        {
            
                // KeyVal converts to 0 when it is absent from session, which builds a path for id
                // 0.
                ID = Convert.ToInt32(System.Web.HttpContext.Current.Session["KeyVal"]);
                ValueAllocationFromXML(ID);
            
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        // Saving does nothing without a session record, because the table being updated comes from
        // it.
        if (Session["DataInserted"] != null)
        {
            AddDataToXMLFile_Nominee();
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
     
    }


    #region Edit Functionality
    /// <summary>
    /// Maps one row of coded values onto the controls. Column 0 "N"/"G" selects index 0/1, and
    /// columns 2, 6 and 7 map "Y" to index 1 and "N" to 0. Columns 1 and 3 are names, and 4 and 5
    /// are dates. Any other code leaves that control's selection unchanged. The first exception,
    /// such as an unparsable date, stops the remaining assignments and is shown in a browser alert.
    /// </summary>
    public void ValueAllocation(string[,] ContactData)
    {
        try
        {
            

            switch (ContactData[0, 0])
            {
                
                case "N":
                    NomineeGaurdianIndicator.SelectedIndex = 0;
                    break;
                case "G":
                    NomineeGaurdianIndicator.SelectedIndex = 1;
                    break;
                
                
            }
            NomineeGaurdianName.Text = ContactData[0, 1];
            switch (ContactData[0, 2])
            {
                case "Y":
                    NomineeMinorIndicator.SelectedIndex = 1;
                    break;
                case "N":
                    NomineeMinorIndicator.SelectedIndex = 0;
                    break;

            }
            MinorNomineeGaurdianName.Text = ContactData[0, 3];
            DOBMinor.Date = Convert.ToDateTime(ContactData[0, 4]);
            DOBMinorNominee.Date = Convert.ToDateTime(ContactData[0, 5]);
            switch (ContactData[0, 6])
            {
                case "Y":
                    NomGaurdAddPresent.SelectedIndex = 1;
                    break;
                case "N":
                    NomGaurdAddPresent.SelectedIndex = 0;
                    break;

            }
            switch (ContactData[0, 7])
            {
                case "Y":
                    MinorNomGaurdAddPresent.SelectedIndex = 1;
                    break;
                case "N":
                    MinorNomGaurdAddPresent.SelectedIndex = 0;
                    break;

            }
        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode with true adds the surrounding quotes, so the message becomes
            // a JavaScript string literal.
            this.Page.ClientScript.RegisterStartupScript(GetType(), "ValueAllocation", "<script language='javascript'>alert(" + HttpUtility.JavaScriptStringEncode(ex.Message, true) + ");</script>");
            return;
        }
    }
    #endregion

    /// <summary>
    /// Copies the eight nominee fields into row 0, so the table must already hold a row. The same
    /// DataSet is put back into session, and then the old XML file is deleted, with delete errors
    /// ignored.
    /// </summary>
    private void AddDataToXMLFile_Nominee()
    {
       
            NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_NomineeGaurdianIndicator"] = NomineeGaurdianIndicator.SelectedValue.ToString();
            NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_NomineeGaurdianName"] = NomineeGaurdianName.Text.Trim();
            NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_NomineeMinorIndicator"] = NomineeMinorIndicator.SelectedValue.ToString();
            NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_MinorNomineeGaurdianName"] = MinorNomineeGaurdianName.Text.Trim();
            NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_DOBMinor"] = DOBMinor.Date;
            NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_DOBMinorNominee"] = DOBMinorNominee.Date;
            NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_NomGaurdAddPresent"] = NomGaurdAddPresent.SelectedValue.ToString();
            NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_MinorNomGaurdAddPresent"] = MinorNomGaurdAddPresent.SelectedValue.ToString();

            Session["DataInserted"] = null;
            Session["DataInserted"] = DataInserted;

            #region DeleteFile

            try
            {
                if (System.IO.File.Exists(Server.MapPath(OfflineClient_XMLPATH)))
                {
                    System.IO.File.Delete(Server.MapPath(OfflineClient_XMLPATH));
                }
            }
            catch (Exception expobj)
            {
                

            }

            #endregion
            // Only the NsdlOfflineAccountNew table is written, and ValueAllocationFromXML reads
            // that same table back by name.
            DataInserted.Tables["NsdlOfflineAccountNew"].WriteXml(Server.MapPath(OfflineClient_XMLPATH));
        
    }
   

    /// <summary>
    /// Builds the path "../Documents/NSDLOfflineClientXML/" + user id + "offlineClientID" + id +
    /// ".xml", so user 7 and id 3 give ".../7offlineClientID3.xml". If the file exists, row 0 fills
    /// the controls, with each list item chosen by its stored value. Any exception, such as a
    /// missing column or a bad date, is swallowed, and the remaining controls are left untouched.
    /// </summary>
    public void ValueAllocationFromXML(int ID)
    {
        OfflineClient_XMLPATH = OfflineClient_XMLPATH = "../Documents/NSDLOfflineClientXML/" + System.Web.HttpContext.Current.Session["userid"].ToString() + "offlineClientID" + ID.ToString() + ".xml";
        try
        {
            if (System.IO.File.Exists(Server.MapPath(OfflineClient_XMLPATH)))
            {

                EditClientDataSet.ReadXml(Server.MapPath(OfflineClient_XMLPATH));
                EditClient = EditClientDataSet.Tables["NsdlOfflineAccountNew"];

                NomineeGaurdianIndicator.SelectedIndex = NomineeGaurdianIndicator.Items.IndexOf(NomineeGaurdianIndicator.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_NomineeGaurdianIndicator"].ToString()));
                NomineeGaurdianName.Text = EditClient.Rows[0]["NsdlOfflineAccount_NomineeGaurdianName"].ToString();
                NomineeMinorIndicator.SelectedIndex = NomineeMinorIndicator.Items.IndexOf(NomineeMinorIndicator.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_NomineeMinorIndicator"].ToString()));
                MinorNomineeGaurdianName.Text = EditClient.Rows[0]["NsdlOfflineAccount_MinorNomineeGaurdianName"].ToString();
                DOBMinor.Date = Convert.ToDateTime(EditClient.Rows[0]["NsdlOfflineAccount_DOBMinor"]);
                DOBMinorNominee.Date = Convert.ToDateTime(EditClient.Rows[0]["NsdlOfflineAccount_DOBMinorNominee"]);
                NomGaurdAddPresent.SelectedIndex = NomGaurdAddPresent.Items.IndexOf(NomGaurdAddPresent.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_NomGaurdAddPresent"].ToString()));
                MinorNomGaurdAddPresent.SelectedIndex = MinorNomGaurdAddPresent.Items.IndexOf(MinorNomGaurdAddPresent.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_MinorNomGaurdAddPresent"].ToString()));

            }

        }
        catch (Exception expobj)
        {


        }
    }
}
