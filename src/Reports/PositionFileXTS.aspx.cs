/*
 * Produces a pipe-delimited XTS position export for a chosen date and set of clients. It saves the
 * export as a .csv under ExportFiles/POSITION, logs it and sends it to the browser as a download.
 * Client picks arrive in two ways: the client-side CallServer callback turns "Kind~id;label,..."
 * selections into id lists, and on generate fn_Client may replace HiddenField_Client with every
 * matching client id from the chosen group type, groups or branches. btnGenerate_Click runs
 * procedure, which fills a DataSet from ExportPosition_XTS and keeps it in ViewState.
 * CreatetxtFile reads the DataSet back, writes the file, records it through sp_Insert_ExportFiles
 * and passes the path to filegenerate through ViewState["filespath"].
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Data.SqlClient;
using System.Configuration;

public partial class Reports_PositionFileXTS : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    Converter oconverter = new Converter();
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    DataSet ds = new DataSet();
    DataTable dtgroupcontactid = new DataTable();
    DataTable Distinctclient = new DataTable();
    DataTable dtsp = new DataTable();
    string path;
    string savefilepath;
    string filespath;
    /// <summary>
    /// Holds the result of the latest RaiseCallbackEvent. ASP.NET calls GetCallbackResult after it
    /// in the same callback request, so this field carries the built list back to ReceiveServerData
    /// on the client.
    /// </summary>
    private string data;


    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a session user id the SignOff script is queued, but the rest of the method still
        // runs.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }

        if (!IsPostBack)
        {
            ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");
            // The date format and default date are set only on the first request, so later
            // postbacks keep the user's chosen date.
            dtDate.EditFormatString = oconverter.GetDateFormat("Date");
            dtDate.Value = oDBEngine.GetDate();

        }

        // This is registered on every request, postbacks included, so the client-side
        // CallServer(arg, context) function always exists and routes its result to
        // ReceiveServerData.
        String cbReference = ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");

        String callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";

        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);

    }


    /// <summary>
    /// Parses "Kind~item,item,..." where each item is "value;label" and builds a comma-separated
    /// value list for that kind. For Clients the value is cut at its first '-' and quoted, so
    /// "Clients~CL01-Ann;x,CL02-Bob;y" gives "Clients~'CL01','CL02'". For Group,
    /// "Group~12;North,15;South" gives "Group~12,15". Every item must contain a ';', because
    /// field[1] is read for each one.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string s = eventArgument.ToString();
        string[] values = s.Split('~');
        string[] values1 = values[1].Split(',');
        String strdata = "";
        String strval = "";
        for (int i = 0; i < values1.Length; i++)
        {
            if (values[0] != "Clients")
            {


                string[] field = values1[i].Split(';');

                if (strdata == "")
                {
                    strdata = field[0];
                    strval = field[0] + ";" + field[1];
                }
                else
                {
                    strdata = strdata + "," + field[0];
                    strval = strval + "," + field[0] + ";" + field[1];
                }
            }
            else
            {
                string[] field = values1[i].Split(';');
                string[] field1 = field[0].Split('-');

                if (strdata == "")
                {

                    strdata = "'" + field1[0] + "'";

                    strval = "'" + field1[0] + "'" + ";" + field[1];
                }
                else
                {
                    strdata = strdata + "," + "'" + field1[0] + "'";
                    strval = strval + "," + "'" + field1[0] + "'" + ";" + field[1];
                }

            }

        }
        // Only the three known kinds set data, and the kind is kept as the prefix of the returned
        // string.
        if (values[0] == "Clients")
            data = "Clients~" + strdata;
        if (values[0] == "Group")
            data = "Group~" + strdata;
        if (values[0] == "Branch")
            data = "Branch~" + strdata;


    }

    string ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }

    /// <summary>
    /// Fills the group type list only when Group mode ("1") is chosen and HiddenField_Group holds
    /// no specific groups.
    /// </summary>
    protected void btnhide_Click(object sender, EventArgs e)
    {
        if ((ddlGroup.SelectedItem.Value.ToString() == "1") && (HiddenField_Group.Value.ToString().Trim() == ""))
        {
            BindGroup();
        }
    }

    /// <summary>
    /// Rebinds ddlgrouptype from the distinct gpm_Type values of tbl_master_groupmaster. Both
    /// branches insert the "Select GroupType" placeholder with value "0" at index 0, and fn_Client
    /// treats that value as no type chosen.
    /// </summary>
    public void BindGroup()
    {
        ddlgrouptype.Items.Clear();
        DataTable dt = new DataTable();


        dt = oDBEngine.GetDataTable("tbl_master_groupmaster", "distinct gpm_Type", null);


        if (dt.Rows.Count > 0)
        {
            ddlgrouptype.DataSource = dt;
            ddlgrouptype.DataTextField = "gpm_Type";
            ddlgrouptype.DataValueField = "gpm_Type";
            ddlgrouptype.DataBind();
            ddlgrouptype.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select GroupType", "0"));
            dt.Dispose();
        }
        else
        {
            ddlgrouptype.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select GroupType", "0"));
        }

    }

    /// <summary>
    /// Keeps only the comma-separated tokens that parse as integers after trimming and rejoins them
    /// with commas before fn_Client splices them into an in(...) list. For example, " 4, x,7 "
    /// gives "4,7", and input with no integer tokens gives "".
    /// </summary>
    private string SafeIdList(string ids)
    {
        string result = "";
        foreach (string id in ids.Split(','))
        {
            int number;
            if (int.TryParse(id.Trim(), out number))
            {
                result = result == "" ? number.ToString() : result + "," + number.ToString();
            }
        }
        return result;
    }

    /// <summary>
    /// When the all-clients option is checked, replaces HiddenField_Client with a quoted,
    /// comma-separated list of cnt_internalID values beginning with 'CL', such as 'CL01','CL02'.
    /// The list is drawn from the selected group type, the groups in HiddenField_Group, the user's
    /// branch hierarchy from session, or the branches in HiddenField_Branch. When the option is
    /// unchecked, the posted value is left as is. If no rows match, or the group type is still the
    /// "0" placeholder, val stays null and null is assigned.
    /// </summary>
    private void fn_Client()
    {
        if (rdbClientALL.Checked == true)
        {
            string val = null;


            if (ddlGroup.SelectedItem.Value.ToString() == "1")    //Group
            {

                if (rdddlgrouptypeAll.Checked == true)   //All Group List
                {
                    if (ddlgrouptype.SelectedItem.Value.ToString() != "0")
                    {

                        DataTable dt = new DataTable();
                        // Apostrophes in the group type text are doubled so the name can sit
                        // inside the quoted gpm_type literal.
                        dt = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%' and cnt_internalid in(select grp_contactid from tbl_trans_group where  grp_groupmaster in(select gpm_id from tbl_master_groupmaster where gpm_type='" + ddlgrouptype.SelectedItem.Text.ToString().Replace("'", "''") + "'))");

                        if (dt.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                if (val == null)
                                {


                                    val = "'" + dt.Rows[i][0].ToString() + "'";

                                }
                                else
                                {

                                    val = val + ",'" + dt.Rows[i][0].ToString() + "'";
                                }

                            }

                        }

                    }
                }
                else
                {
                    DataTable dt = new DataTable();
                    dt = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%' and cnt_internalid in(select grp_contactid from tbl_trans_group where grp_groupmaster in(" + SafeIdList(HiddenField_Group.Value.ToString().Trim()) + "))");

                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (val == null)
                            {


                                val = "'" + dt.Rows[i][0].ToString() + "'";

                            }
                            else
                            {

                                val = val + ",'" + dt.Rows[i][0].ToString() + "'";
                            }

                        }

                    }

                }
            }
            else    //Branch
            {
                if (rdbranchAll.Checked == true)
                {

                    DataTable dt = new DataTable();
                    // The session value userbranchHierarchy goes into the in(...) list unchanged,
                    // so it must already be a comma-separated id list.
                    dt = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%'  and cnt_branchid in(" + Session["userbranchHierarchy"].ToString() + ")");

                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (val == null)
                            {


                                val = "'" + dt.Rows[i][0].ToString() + "'";

                            }
                            else
                            {

                                val = val + ",'" + dt.Rows[i][0].ToString() + "'";
                            }

                        }

                    }

                }
                else
                {
                    DataTable dt = new DataTable();
                    dt = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%' and cnt_branchid in(" + SafeIdList(HiddenField_Branch.Value.ToString().Trim()) + ")");

                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (val == null)
                            {


                                val = "'" + dt.Rows[i][0].ToString() + "'";

                            }
                            else
                            {

                                val = val + ",'" + dt.Rows[i][0].ToString() + "'";
                            }

                        }

                    }

                }

            }
            HiddenField_Client.Value = val;
        }

    }




    private void procedure()
    {

        // fn_Client has to run first, because its result in HiddenField_Client is passed below as
        // @ClientsID.
        fn_Client();

        using (SqlConnection cnn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand myCommand = new SqlCommand();
            myCommand.Connection = cnn;
            myCommand.CommandText = "[ExportPosition_XTS]";
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.AddWithValue("@date", dtDate.Value);
            myCommand.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            myCommand.Parameters.AddWithValue("@companyid", Session["LastCompany"].ToString());
            myCommand.Parameters.AddWithValue("@MasterSegment", System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());
            myCommand.Parameters.AddWithValue("@ClientsID", HiddenField_Client.Value.ToString().Trim());
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = myCommand;
            // A CommandTimeout of 0 lets the procedure run with no time limit.
            myCommand.CommandTimeout = 0;
            // Reset clears the tables and schema from any earlier fill, so indexes 0 and 1 refer
            // to this call's results. The DataSet is then kept in ViewState for CreatetxtFile.
            ds.Reset();
            da.Fill(ds);
            da.Dispose();
            this.ViewState["dataset"] = ds;
            // Table 1 holds the export rows. When it is empty, the NORECORD(1) client script is
            // queued and no file is written.
            if (ds.Tables[1].Rows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "NORECORD3", "NORECORD(1);", true);
                return;
            }
            else
            {
                CreatetxtFile();
                ScriptManager.RegisterStartupScript(this, this.GetType(), "Display", "Display();", true);
            }
        }
    }


    /// <summary>
    /// Takes the DataSet from ViewState and uses row 0 of table 0 for the file name (filename1) and
    /// batch number (rowno). The relative path without an extension goes to ViewState["filespath"]
    /// for filegenerate. filespath is the physical .csv path under ../ExportFiles/POSITION, and
    /// both folders are created if absent.
    /// </summary>
    private void CreatetxtFile()
    {
        ds = (DataSet)this.ViewState["dataset"];
        if (ds.Tables[1].Rows.Count > 0)
        {
            savefilepath = "ExportFiles/POSITION/" + ds.Tables[0].Rows[0]["filename1"].ToString();
            filespath = Server.MapPath("../ExportFiles/POSITION/") + ds.Tables[0].Rows[0]["filename1"].ToString() + ".csv";

            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            }
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles/POSITION")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles/POSITION"));
            }
            this.ViewState["filespath"] = savefilepath.ToString().Trim();
            // The file is overwritten, not appended, and each row becomes one line. Non-null
            // values are followed by "|" except in the last column, and a null writes only "|".
            // Columns A, null, C give "A||C", while A, B, null gives "A|B|".
            using (StreamWriter sw = new StreamWriter(filespath, false))
            {
                int intcol = ds.Tables[1].Columns.Count;

                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    for (int i = 0; i < intcol; i++)
                    {
                        if (!Convert.IsDBNull(dr[i]))
                        {

                            if (i == intcol - 1)
                            {
                                sw.Write(dr[i]);
                            }
                            else
                            {
                                sw.Write(dr[i] + "|");
                            }
                        }
                        else
                        {
                            sw.Write("|");
                        }
                    }
                    sw.Write(sw.NewLine);
                }
            }


            // The export is logged with the segment, user, file name, batch number and relative
            // path, and then the file is streamed. The finally block closes the connection whether
            // the insert or the download throws.
            String strCon = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
            {
                SqlConnection con = new SqlConnection(strCon);
                con.Open();
                try
                {
                    SqlCommand cmd = new SqlCommand("[sp_Insert_ExportFiles]", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@segid", Convert.ToInt32(Session["usersegid"].ToString()));
                    cmd.Parameters.AddWithValue("@file_type", "XTS Position csv");
                    cmd.Parameters.AddWithValue("@file_name", ds.Tables[0].Rows[0]["filename1"].ToString());
                    cmd.Parameters.AddWithValue("@userid", System.Web.HttpContext.Current.Session["userid"]);
                    cmd.Parameters.AddWithValue("@batch_number", ds.Tables[0].Rows[0]["rowno"].ToString());
                    cmd.Parameters.AddWithValue("@file_path", savefilepath);
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();

                    filegenerate();
                }
                finally
                {
                    con.Close();
                }
            }
        }

    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        procedure();
    }

    /// <summary>
    /// Rebuilds the physical path from ViewState["filespath"], which matches the file CreatetxtFile
    /// wrote, and sends it as an attachment. If the file is not found, nothing is sent.
    /// Response.End ends the request once the file has been written out.
    /// </summary>
    private void filegenerate()
    {

        string strFileName = Server.MapPath("..\\" + this.ViewState["filespath"].ToString()) + ".csv";
        FileInfo sFile = new FileInfo(strFileName);
        if (sFile.Exists)
        {
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment;filename=" + sFile.Name);
            Response.AddHeader("Content-Length", sFile.Length.ToString());
            Response.ContentType = "application/octet-stream";
            Response.Flush();
            Response.WriteFile(sFile.FullName);
            Response.End();
        }
    }
}
