/*
 * Drives the client-record pages through a signed-in PageClient and checks what each postback
 * leaves behind, either in the re-fetched page HTML or in PostgreSQL through Db. Each test signs
 * in afresh and fetches a page, so the next PostBack carries that page's form state. It then posts
 * named fields with a button and reads the result. The pledge and rights tests first clear earlier
 * rows and add their own, so repeated runs start from the same data.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace BackOffice.Tests
{
    public class ClientRecordsTests
    {
        [Fact]
        public void SecondHolderIsSavedIntoTheDraft()
        {
            // The draft page is fetched first. The assertion below shows that the request ends on
            // the second-holder page of the management area, and the PostBack then submits that
            // page's form.
            var page = new PageClient().SignIn();
            page.Get("OfflineClientDraft.aspx");
            Assert.EndsWith("/management/SecondHolder.aspx", page.Url);
            page.PostBack(new Dictionary<string, string> { { "SecondHolderName", "Asha Rao" }, { "SecondHolderPAN", "ABCDE1234F" },
                { "SecondHolderEmail", "asha@example.com" }, { "SecondHolderSMSFacility", "Y" } }, button: "btnSave");
            // Re-fetching the page, rather than reading the save response, checks that the values
            // were kept between requests.
            page.Get("management/SecondHolder.aspx");
            Assert.Contains("value=\"Asha Rao\"", page.Html);
            Assert.Contains("value=\"ABCDE1234F\"", page.Html);
            Assert.Contains("value=\"asha@example.com\"", page.Html);
            // A select shows its choice through the selected attribute. Here the Y option must
            // carry that attribute and must come right after the N option.
            Assert.Matches("id=\"SecondHolderSMSFacility\">\\s*<option value=\"N\">No</option>\\s*<option selected=\"selected\" value=\"Y\">", page.Html);
        }

        [Fact]
        public void NomineeIsSavedIntoTheDraft()
        {
            var page = new PageClient().SignIn();
            // As in the second-holder test, the draft page is fetched before the nominee page.
            page.Get("OfflineClientDraft.aspx");
            page.Get("management/OfflineClient_Nominee.aspx");
            page.PostBack(new Dictionary<string, string> { { "NomineeGaurdianIndicator", "G" }, { "NomineeGaurdianName", "Mohan Rao" },
                { "NomineeMinorIndicator", "Y" }, { "MinorNomineeGaurdianName", "Lata Rao" }, { "DOBMinor", "05-03-2012" },
                { "DOBMinorNominee", "06-04-2013" }, { "MinorNomGaurdAddPresent", "Y" } }, button: "btnSave");
            page.Get("management/OfflineClient_Nominee.aspx");
            Assert.Contains("value=\"Mohan Rao\"", page.Html);
            Assert.Contains("value=\"Lata Rao\"", page.Html);
            Assert.Contains("value=\"05-03-2012\"", page.Html);
            Assert.Contains("value=\"06-04-2013\"", page.Html);
            // The guardian indicator select is checked loosely: any option with value G that is
            // marked selected passes.
            Assert.Contains("<option selected=\"selected\" value=\"G\">", page.Html);
            Assert.Matches("id=\"MinorNomGaurdAddPresent\">\\s*<option value=\"N\">No</option>\\s*<option selected=\"selected\" value=\"Y\">", page.Html);
        }

        [Fact]
        public void PledgedStocksAreShownExportedEditedAndDeleted()
        {
            // With on conflict do nothing, a contact row left by an earlier run stays in place.
            // This client's pledge rows are deleted, so the screen and the final count see only
            // the row added below.
            Db.Execute("insert into tbl_master_contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_branchId) values ('CLL4000001', 'Kiran', 'Shah', 1) on conflict do nothing");
            Db.Execute("delete from Trans_PledgedStocks where PledgedStocks_CustomerID = 'CLL4000001'");
            // One statement inserts the product, then the pledge that points at it through the
            // CTE. It returns the new pledge ID, which the edit step later expects in the page
            // script.
            var id = Db.Scalar("with m as (insert into Master_Products (Products_Name) values ('L Test Stock') returning Products_ID) "
                + "insert into Trans_PledgedStocks (PledgedStocks_CompanyID, PledgedStocks_SegmentID, PledgedStocks_CustomerID, PledgedStocks_ProductID, "
                + "PledgedStocks_PurchaseDate, PledgedStocks_Quantity, PledgedStocks_PledgeDate, PledgedStocks_Pledgee) "
                + "select 'COR0000001', 2, 'CLL4000001', Products_ID, '2026-05-04', 25, '2026-06-01', 'L Bank' from m returning PledgedStocks_ID");
            var page = new PageClient().SignIn();
            page.Get("management/PledgeEntry.aspx");
            // A show posted without a client chosen must answer with the AlertRecord('2') script.
            page.PostBack(button: "BtnScreen");
            Assert.Contains("AlertRecord('2');", page.Html);
            var client = new Dictionary<string, string> { { "txtClient", "Kiran Shah" }, { "txtClient_hidden", "CLL4000001" } };
            // The export is sent with the Excel media type, but its body is HTML, so the title and
            // table cells are checked as markup.
            page.PostBack(client, button: "BtnExcel");
            Assert.Equal("application/vnd.ms-excel", page.Response.Content.Headers.ContentType.MediaType);
            Assert.Contains("Pledged Portfolio Stocks For Kiran Shah", page.Html);
            Assert.Contains("<td>L Test Stock</td>", page.Html);

            // The page is fetched again after the download, so the next PostBack starts from a
            // real form instead of the export response.
            page.Get("management/PledgeEntry.aspx");
            page.PostBack(client, button: "BtnScreen");
            Assert.Contains("L Bank", page.Html);
            // The grid names its row controls with a generated middle part, so the edit and delete
            // targets are found by pattern in the current HTML. Regex.Match takes the first row,
            // which is the only one for this client.
            page.PostBack(client, Regex.Match(page.Html, @"GrdPledgedStocks\$\w+\$lnkEdit").Value);
            Assert.Contains("OnAddButtonClickMoreInfo('" + id + "');", page.Html);
            page.PostBack(client, Regex.Match(page.Html, @"GrdPledgedStocks\$\w+\$lnkDelete").Value);
            Assert.DoesNotContain("L Bank", page.Html);
            // PostgreSQL returns count(*) as a bigint, hence 0L.
            Assert.Equal(0L, Db.Scalar("select count(*) from Trans_PledgedStocks where PledgedStocks_CustomerID = 'CLL4000001'"));
        }

        [Fact]
        public void PostbackWithoutRightIsRefused()
        {
            // User 923 is removed and recreated with no tbl_trans_access rows, so it holds no menu
            // rights at all.
            Db.Execute("delete from tbl_trans_access where acc_userid = 923; delete from tbl_master_user where user_id = 923");
            Db.Execute("insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_branchId, user_lastCompany, user_lastSegement) "
                + "values (923, 'No pledge right', 'nopledge', 'nopledge', 1, 'COR0000001', 18)");
            // The admin session fetches the page only to supply real hidden form fields. The
            // unprivileged session then posts those fields as if it had loaded the page itself.
            var admin = new PageClient().SignIn();
            admin.Get("management/PledgeEntry.aspx");
            var page = new PageClient().SignIn("nopledge", "nopledge");
            page.Get("management/PledgeEntry.aspx");
            Assert.Equal(403, (int)page.Response.StatusCode);
            var form = PageClient.HiddenFields(admin.Html);
            form["txtClient"] = "Arjun Mehta";
            form["txtClient_hidden"] = "CLX0000001";
            // The plain fetch and the posted export must both be refused with 403, and no export
            // title may appear in the answer.
            page.PostBack(form, button: "BtnExcel");
            Assert.Equal(403, (int)page.Response.StatusCode);
            Assert.DoesNotContain("Pledged Portfolio Stocks", page.Html);
        }
    }
}
