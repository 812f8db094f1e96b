/*
 * Tests the F&O obligation statement page for users signed in on segment 9. Open(n) rebuilds a
 * full set of rows keyed by n, so each test works on its own number and leaves the others' data
 * alone. Form(n) gives the report form for that client with per-test overrides. Each test posts it
 * with a button and reads the PDF, the Excel HTML or the Trans_Emails rows.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace BackOffice.Tests
{
    /// <summary>The F&amp;O obligation statement of a user signed in on NSE-FO, from its own client's trades.</summary>
    public class ObligationFOTests
    {
        /// <summary>
        /// User n on NSE-FO (seg 9) in its own branch n, employee contact EMHn, client CLHn of that branch in group
        /// GHn (type FOHn): on 16-Nov-2026 it buys 50 TSTn futures at 100 and sells 25 at 110, settling at 105
        /// (MTM 375.00). Signs in and opens the page.
        /// </summary>
        static PageClient Open(int n)
        {
            // All deletes run before the inserts, so calling Open again with the same n replaces
            // the rows instead of failing or doubling them. string.Format fills each template's
            // {0} with n.
            foreach (var sql in new[] { "delete from tbl_master_user where user_id = {0}", "delete from tbl_master_branch where branch_id = {0}",
                "delete from Tbl_master_Contact where cnt_internalId in ('CLH{0}', 'EMH{0}')", "delete from tbl_master_email where eml_cntId in ('CLH{0}', 'EMH{0}')",
                "delete from tbl_trans_group where grp_contactId = 'CLH{0}'", "delete from tbl_master_groupmaster where gpm_Type = 'FOH{0}'",
                "delete from Trans_FOTrades where FOTrades_CustomerID = 'CLH{0}'", "delete from Trans_FOSettlementPrice where FOSettlementPrice_Symbol = 'TST{0}'",
                "delete from Trans_Emails where Emails_RecipientEmail like '%{0}@example.com'",
                "insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_contactId, user_branchId, user_lastCompany, user_lastSegement) "
                    + "values ({0}, 'FO user', 'fo{0}', 'pw', 'EMH{0}', {0}, 'COR0000001', 9)",
                "insert into tbl_master_branch (branch_id, branch_description, branch_parentId, branch_code, branch_cpEmail) values ({0}, 'FO branch', 0, 'FB{0}', 'branch{0}@example.com')",
                "insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_ucc, cnt_branchId) values ('CLH{0}', 'Client', 'H{0}', 'U{0}', {0}), ('EMH{0}', 'Employee', 'H{0}', null, {0})",
                "insert into tbl_master_email (eml_cntId, eml_email) values ('CLH{0}', 'client{0}@example.com'), ('EMH{0}', 'employee{0}@example.com')",
                "insert into tbl_master_groupmaster (gpm_code, gpm_description, gpm_Type, gpm_emailId) values ('GH{0}', 'Group H{0}', 'FOH{0}', 'group{0}@example.com')",
                "insert into tbl_trans_group (grp_contactId, grp_groupMaster) select 'CLH{0}', gpm_id from tbl_master_groupmaster where gpm_Type = 'FOH{0}'",
                "insert into Trans_FOTrades (FOTrades_CompanyID, FOTrades_Segment, FOTrades_CustomerID, FOTrades_TradeDate, FOTrades_Symbol, FOTrades_Expiry, "
                    + "FOTrades_BuySell, FOTrades_Quantity, FOTrades_Price) values ('COR0000001', 3, 'CLH{0}', '2026-11-16', 'TST{0}', '2026-11-26', 'B', 50, 100), "
                    + "('COR0000001', 3, 'CLH{0}', '2026-11-16', 'TST{0}', '2026-11-26', 'S', 25, 110)",
                "insert into Trans_FOSettlementPrice (FOSettlementPrice_Date, FOSettlementPrice_Symbol, FOSettlementPrice_Expiry, FOSettlementPrice_Price) "
                    + "values ('2026-11-16', 'TST{0}', '2026-11-26', 105)" })
                Db.Execute(string.Format(sql, n));
            // The user signs in with its own login, fo followed by n, and its stored last segment
            // is 9.
            var page = new PageClient().SignIn("fo" + n, "pw");
            page.Get("Reports/ObligationStatementFO_Int.aspx");
            return page;
        }

        /// <summary>The form for client CLHn on 16-Nov-2026, PDF, all branches, with the extra name/value pairs on top.</summary>
        static Dictionary<string, string> Form(int n, params string[] extra)
        {
            // HiddenField_Client holds the client ID in single quotes, the same form the selection
            // callback produces.
            var form = new Dictionary<string, string> { { "ddldate", "0" }, { "dtfor", "16-11-2026" }, { "dtColleterate", "16-11-2026" },
                { "seg", "rdbSegmentSelected" }, { "ddlviewby", "1" }, { "cli", "rdbClientSelected" }, { "bro", "rdbbrokerall" }, { "HiddenField_Client", "'CLH" + n + "'" },
                { "ddlGroup", "0" }, { "bra", "rdbranchAll" }, { "grp", "rdddlgrouptypeAll" }, { "fmt", "rbPDF" } };
            // extra is read as name, value pairs, and a later pair overrides an earlier one or a
            // default. An odd last item is ignored because i + 1 must stay below the length.
            for (int i = 0; i + 1 < extra.Length; i += 2) form[extra[i]] = extra[i + 1];
            return form;
        }

        static object Mails(int n, string to)
        {
            // Counts only mails whose attachment is a zip under Documents. The recipient is the
            // prefix, then n, then the test domain, so client and 954 give the client954 mailbox.
            return Db.Scalar("select count(*) from Trans_Emails where Emails_RecipientEmail = $1 and Emails_Attachments like 'Documents%.zip'", to + n + "@example.com");
        }

        [Fact]
        public void ShowGivesPdfOfTheStatement()
        {
            var page = Open(951);
            // The header row is added after Open and picked through txtHeader and its hidden ID,
            // so its text must appear in the PDF.
            Db.Execute("insert into Master_HeaderFooter (HeaderFooter_ID, HeaderFooter_Type, HeaderFooter_Text) values (951, 'H', 'Header H951') on conflict do nothing");
            page.PostBack(Form(951, "txtHeader", "Header H951", "txtHeader_hidden", "951"), button: "btnshow");
            Assert.Equal("application/pdf", page.Response.Content.Headers.ContentType.MediaType);
            Assert.StartsWith("%PDF", page.Html);
            Assert.Contains("CLH951 | Client H951 | U951 | 951 | 951 | TST951 26-Nov-2026 FUT", page.Html);
            Assert.Contains("Header H951", page.Html);
        }

        [Fact]
        public void ExcelGivesXlsOfTheStatement()
        {
            var page = Open(952);
            page.PostBack(Form(952, "fmt", "rbExcel"), button: "btnExcel");
            Assert.Equal("application/vnd.ms-excel", page.Response.Content.Headers.ContentType.MediaType);
            Assert.Contains("<td>TST952 26-Nov-2026 FUT</td>", page.Html);
            // 375.00 is the mark-to-market of Open's trades at 105: 50 × (105 − 100) + 25 × (110 −
            // 105) = 250 + 125.
            Assert.Contains("<td>375.00</td>", page.Html);
        }

        [Fact]
        public void NoTradesGivesNoRecord()
        {
            var page = Open(953);
            // dtfor is moved to a year before the trades, so there is nothing to print.
            page.PostBack(Form(953, "dtfor", "16-11-2025"), button: "btnprint");
            Assert.Contains("NORECORD(1);", page.Html);
        }

        [Fact]
        public void MailPerClient()
        {
            var page = Open(954);
            // ddloptionformail 0 mails the client itself. The tests below use 1 for a group or
            // branch and 2 for an employee.
            page.PostBack(Form(954, "ddloptionformail", "0"), button: "btnSendEmail");
            Assert.Contains("Email Created Successfully!!!", page.Html);
            Assert.Equal(1L, Mails(954, "client"));
        }

        [Fact]
        public void MailedStatementCarriesTheOpenPositionTotals()
        {
            var page = Open(959);
            page.PostBack(Form(959, "ddloptionformail", "0"), button: "btnSendEmail");
            // The stored attachment path uses backslashes. Turning them into slashes makes it a
            // site-relative URL that the client can fetch.
            page.Get(((string)Db.Scalar("select Emails_Attachments from Trans_Emails where Emails_RecipientEmail = 'client959@example.com'")).Replace('\\', '/'));
            // page.Body is read as the zip's bytes, and its first entry is read as text to find
            // the subreport markers.
            using var zip = new ZipArchive(new MemoryStream(page.Body));
            var pdf = new StreamReader(zip.Entries[0].Open()).ReadToEnd();
            Assert.Contains("Subreport OpenPosition:", pdf);
            Assert.Contains("Subreport OpenPositionTotal:", pdf);
        }

        [Fact]
        public void MailPerGroup()
        {
            var page = Open(955);
            // A btnhide postback with ddlGroup 1 comes before the mail request, which then names
            // group type FOH955 with option 1.
            page.PostBack(Form(955, "ddlGroup", "1"), button: "btnhide");
            page.PostBack(Form(955, "ddlGroup", "1", "ddlgrouptype", "FOH955", "ddloptionformail", "1"), button: "btnSendEmail");
            Assert.Contains("Email Created Successfully!!!", page.Html);
            Assert.Equal(1L, Mails(955, "group"));
        }

        [Fact]
        public void MailPerBranch()
        {
            var page = Open(956);
            // With branch n selected and option 1, the single zip mail goes to the branch's
            // mailbox.
            page.PostBack(Form(956, "bra", "rdbranchSelected", "HiddenField_Branch", "956", "ddloptionformail", "1"), button: "btnSendEmail");
            Assert.Contains("Email Created Successfully!!!", page.Html);
            Assert.Equal(1L, Mails(956, "branch"));
        }

        [Fact]
        public void MailToEmployee()
        {
            var page = Open(957);
            // HiddenField_emmail names the employee contact, whose mailbox option 2 uses.
            page.PostBack(Form(957, "HiddenField_emmail", "EMH957", "ddloptionformail", "2"), button: "btnSendEmail");
            Assert.Contains("Email Created Successfully!!!", page.Html);
            Assert.Equal(1L, Mails(957, "employee"));
        }

        [Fact]
        public void SelectionListGoesThroughTheCallback()
        {
            // The callback needs no seeded rows, so it uses the default sign-in without Open.
            var page = new PageClient().SignIn();
            page.Get("Reports/ObligationStatementFO_Int.aspx");
            // The parameter lists id;name pairs separated by commas. The answer keeps only the
            // IDs, each quoted, and drops the -A after CLH958.
            page.PostBack(Form(958, "__CALLBACKID", "__Page", "__CALLBACKPARAM", "Clients~CLH958-A;Client H958,CLF0000001;Anil Shah"));
            Assert.EndsWith("Clients~'CLH958','CLF0000001'", page.Html);
        }
    }
}
