<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.IO" %>
<script runat="server">
    // Opens a new offline client draft for the tab pages (Session DataInserted, OfflineClient_XMLPATH and KeyVal;
    // the file Documents/NSDLOfflineClientXML/<userid>offlineClientID<KeyVal>.xml) and shows its second holder tab.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] == null)
        {
            Response.Redirect("Login.aspx");
        }
        DataSet dsDraft = new DataSet();
        DataTable dtDraft = dsDraft.Tables.Add("NsdlOfflineAccountNew");
        DataRow drDraft = dtDraft.NewRow();
        foreach (string sColumn in ("SecondHolderName,SecondHolderFatherHusbandName,SecondHolderPAN,SecondHolderPOAMappingN,SecondHolderEmail,"
            + "SecondHolderMobile,SecondHolderSMSFacility,SecondHolderAuthFlag,SecondHolderPANFlag,SecondHolderAuthSignatoriesN,"
            + "NomineeGaurdianIndicator,NomineeGaurdianName,NomineeMinorIndicator,MinorNomineeGaurdianName,NomGaurdAddPresent,MinorNomGaurdAddPresent").Split(','))
        {
            dtDraft.Columns.Add("NsdlOfflineAccount_" + sColumn);
            drDraft["NsdlOfflineAccount_" + sColumn] = "";
        }
        dtDraft.Columns.Add("NsdlOfflineAccount_DOBMinor", typeof(DateTime));
        dtDraft.Columns.Add("NsdlOfflineAccount_DOBMinorNominee", typeof(DateTime));
        dtDraft.Rows.Add(drDraft);
        string sFile = "Documents/NSDLOfflineClientXML/" + Session["userid"] + "offlineClientID";
        int iKey = 1;
        while (File.Exists(Server.MapPath("~/" + sFile + iKey + ".xml")))
        {
            iKey++;
        }
        dtDraft.WriteXml(Server.MapPath("~/" + sFile + iKey + ".xml"));
        Session["KeyVal"] = iKey;
        Session["DataInserted"] = dsDraft;
        Session["OfflineClient_XMLPATH"] = "../" + sFile + iKey + ".xml";
        Response.Redirect("management/SecondHolder.aspx");
    }
</script>
