using System;
using System.Data.SqlClient;
using System.Web;
using System.Xml;

/// <summary>
/// The mail queue: CreateEmailXML adds a mail to the XML of this instance, SaveEmailXML writes the queued
/// mails into Trans_Emails (for the mail sender) and empties the queue.
/// </summary>
public class GenericEmail
{
    #region Fields

    private readonly XmlDocument oEmails = new XmlDocument();

    public GenericEmail()
    {
        oEmails.AppendChild(oEmails.CreateElement("Emails"));
    }

    #endregion

    #region Queue

    /// <summary>
    /// Queues one mail to sRecipientEmail for the contact sContactID (sHasAttachment "Y": aAttachments are sent,
    /// paths below the site root; bIsHtml: the body is HTML). sSourcePage is the page that made it.
    /// </summary>
    public void CreateEmailXML(string sContactID, string sSequence, string sSubject, string sHasAttachment, string[] aAttachments,
        bool bIsHtml, string sBody, string sSourcePage, string sRecipientEmail, string sRecipientName)
    {
        XmlElement oEmail = oEmails.CreateElement("Email");
        oEmail.SetAttribute("ContactID", sContactID);
        oEmail.SetAttribute("Sequence", sSequence);
        oEmail.SetAttribute("Subject", sSubject);
        oEmail.SetAttribute("Body", sBody);
        oEmail.SetAttribute("Attachments", sHasAttachment == "Y" && aAttachments != null ? String.Join(",", aAttachments) : String.Empty);
        oEmail.SetAttribute("SourcePage", sSourcePage);
        oEmail.SetAttribute("RecipientEmail", sRecipientEmail.Trim());
        oEmail.SetAttribute("RecipientName", sRecipientName);
        oEmails.DocumentElement.AppendChild(oEmail);
    }

    /// <summary>Writes the queued mails; "Success", or the database's message.</summary>
    public string SaveEmailXML()
    {
        DBEngine oDBEngine = new DBEngine(null);
        try
        {
            foreach (XmlElement oEmail in oEmails.DocumentElement.ChildNodes)
            {
                SqlCommand oCommand = new SqlCommand("INSERT INTO Trans_Emails (Emails_ContactID, Emails_Sequence, Emails_Subject, Emails_Body,"
                    + " Emails_Attachments, Emails_SourcePage, Emails_RecipientEmail, Emails_RecipientName, Emails_CreateUser, Emails_CreateDateTime)"
                    + " VALUES (@ContactID, @Sequence, @Subject, @Body, @Attachments, @SourcePage, @RecipientEmail, @RecipientName, @user, getdate())");
                foreach (XmlAttribute oField in oEmail.Attributes)
                {
                    oCommand.Parameters.AddWithValue("@" + oField.Name, oField.Value);
                }
                oCommand.Parameters.AddWithValue("@user", Convert.ToInt32(HttpContext.Current.Session["userid"]));
                oDBEngine.ExecuteNonQuery(oCommand);
            }
        }
        catch (SqlException ex)
        {
            return ex.Message;
        }
        oEmails.DocumentElement.RemoveAll();
        return "Success";
    }

    #endregion
}
