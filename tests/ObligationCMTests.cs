/*
 * Tests the cash-market obligation statement page for the users that the static constructor builds
 * once. Open signs a user in and loads the page, and Post sends the form back with the date the
 * page itself showed. The tests then read the screen, the PDF, mail files, or the ledger-style GET
 * that names one client in its query string. Mails are found by scanning the mail folder for files
 * written after a moment taken before the action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BackOffice.Tests
{
    /// <summary>The cash-market obligation statement (bills) of the current BSE-CM settlement.</summary>
    public class ObligationCMTests
    {
        /// <summary>
        /// The form tests and the query-string ledger tests both open this same relative page.
        /// </summary>
        const string Url = "management/ObligationStatementCM.aspx";

        // A user of branch 801 whose clients are Anita (two scrips) and Bharat (one buy), who traded in the
        // current settlement, and Chitra, who did not; a user of branch 802 (no clients), and one of branch 801 on NSE-FO.
        static ObligationCMTests()
        {
            // The deletes match the CLG prefix and the fixed product, user and branch IDs, which
            // clears every row this class adds, so the inserts can reuse fixed keys on every run.
            // The static constructor runs once, before the first test of the class.
            Db.Execute("delete from trans_ExchangeTrades where ExchangeTrades_CustomerID like 'CLG%'; delete from Tbl_master_Contact where cnt_internalId like 'CLG%';"
                + "delete from tbl_master_email where eml_cntId like 'CLG%'; delete from Master_Products where Products_ID in (8801, 8802);"
                + "delete from tbl_trans_access where acc_userid in (811, 812, 813); delete from tbl_master_user where user_id in (811, 812, 813); delete from tbl_master_branch where branch_id in (801, 802)");
            // All three users get access to this page only, found by its lower-case link. The
            // trades are dated at the start of the latest settlement of exchange segment 4 that
            // has already begun, and carry its number and suffix. CLG0000001 buys and sells 60 of
            // 8801, buys 40 more and sells 10 of 8802. CLG0000002 buys 5 of 8801, and CLG0000003
            // has no trades.
            Db.Execute("insert into tbl_master_branch (branch_id, branch_description, branch_parentId) values (801, 'G branch', 0), (802, 'G2 branch', 0);"
                + "insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_branchId, user_lastCompany, user_lastSegement) values (811, 'G', 'gobl', 'gobl811', 801, 'COR0000001', 18),"
                + " (812, 'G2', 'gobl2', 'gobl812', 802, 'COR0000001', 18), (813, 'G3', 'gobl3', 'gobl813', 801, 'COR0000001', 9);"
                + "insert into tbl_trans_access (acc_userid, acc_menuid) select u, mnu_id from tbl_trans_menu, unnest(array[811, 812, 813]) u where mnu_menulink = 'management/obligationstatementcm.aspx';"
                + "insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_ucc, cnt_branchId) values ('CLG0000001', 'Anita', 'Gupta', 'G001', 801),"
                + " ('CLG0000002', 'Bharat', 'Gokhale', 'G002', 801), ('CLG0000003', 'Chitra', 'Ghosh', 'G003', 801);"
                + "insert into tbl_master_email (eml_cntId, eml_email) values ('CLG0000001', 'anita.g@example.com'), ('CLG0000002', 'bharat.g@example.com');"
                + "insert into Master_Products (Products_ID, Products_Name, Products_ShortName, Products_ISIN) values (8801, 'GAMMA STEEL LTD', 'GAMMA', 'INE000G01011'),"
                + " (8802, 'GOLDEN FOODS LTD', 'GOLDEN', 'INE000G01029');"
                + "insert into trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_CustomerID, ExchangeTrades_TradeDate,"
                + " ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType, ExchangeTrades_ProductID, ExchangeTrades_BuySell, ExchangeTrades_Quantity,"
                + " ExchangeTrades_Price, ExchangeTrades_TradeNumber, ExchangeTrades_BranchID)"
                + " select 'COR0000001', 1, c, Settlements_StartDateTime, Settlements_Number, Settlements_TypeSuffix, p, bs, q, r, n, 801"
                + " from (values ('CLG0000001', 8801, 'B', 60, 250.5, '1001'), ('CLG0000001', 8801, 'S', 60, 255.25, '1002'), ('CLG0000001', 8801, 'B', 40, 251, '1003'),"
                + " ('CLG0000001', 8802, 'S', 10, 1000, '1004'), ('CLG0000002', 8801, 'B', 5, 251, '1005')) t (c, p, bs, q, r, n),"
                + " (select * from Master_Settlements where Settlements_ExchangeSegmentID = 4 and Settlements_StartDateTime <= now()"
                + " order by Settlements_StartDateTime desc limit 1) s");
        }

        /// <summary>
        /// Each call makes a new PageClient, so each user gets its own session. The defaults are
        /// the first branch-801 user.
        /// </summary>
        static PageClient Open(string user = "gobl", string password = "gobl811")
        {
            var page = new PageClient().SignIn(user, password);
            page.Get(Url);
            return page;
        }

        // Posts the form as the user left it: the date shown, all clients or the picked one, screen or print
        static string Post(PageClient page, string button = null, string client = null, string output = "rbScreen", string target = null)
        {
            // The inner pattern reads the value attribute of the dtfor input that the outer
            // pattern found. If the page has no such input, both matches fail and the date is
            // posted empty.
            var date = Regex.Match(Regex.Match(page.Html, "<input[^>]*name=\"dtfor\"[^>]*>").Value, "value=\"([^\"]*)\"").Groups[1].Value;
            // rbUser is A for all clients. It is S when one client ID is given, and that ID is
            // then also posted as clientid.
            var fields = new Dictionary<string, string> { ["dtfor"] = date, ["rbUser"] = client == null ? "A" : "S", ["output"] = output };
            if (client != null) fields["clientid"] = client;
            // A target posts a link-style postback instead of a button press, which the email link
            // test uses.
            return page.PostBack(fields, eventTarget: target, button: button);
        }

        /// <summary>
        /// A file counts when it was written at or after since (in UTC) and its text contains the
        /// address anywhere. Each test therefore takes since just before the action whose mails it
        /// counts.
        /// </summary>
        static string[] Mails(DateTime since, string to) => Directory.GetFiles("/tmp/backoffice/mail")
            .Where(f => File.GetLastWriteTimeUtc(f) >= since && File.ReadAllText(f).Contains(to)).ToArray();

        [Fact]
        public void ScreenShowsTheFirstClientsBill()
        {
            var page = Open();
            // Show lists the two clients who traded in the settlement and displays the first
            // client's bill.
            Post(page, "btnScreen");
            Assert.Contains("Anita Gupta", page.Html);
            Assert.Contains("1 of 2 Record.", page.Html);
            Assert.Contains("GAMMA STEEL LTD", page.Html);
            Assert.Contains(">252.2550<", page.Html);       // net rate of the delivery buy: 251 + 0.5% brokerage
            // These are the 40 delivery shares at the net rate: 40 × 252.2550 = 10,090.20.
            Assert.Contains(">10,090.20<", page.Html);
            Assert.Contains("INE000G01011", page.Html);
            Assert.Contains("Net Amount Payable To You", page.Html);
            Assert.Contains(">81.00<", page.Html);
            Assert.Contains("displaydate(", page.Html);
        }

        [Fact]
        public void NavigationStepsThroughTheClients()
        {
            var page = Open();
            Post(page, "btnScreen");
            // ASPxNext and ASPxFirst step through the list kept from the earlier show. Post
            // re-reads the date from each response.
            Post(page, "ASPxNext");
            Assert.Contains("2 of 2 Record.", page.Html);
            Assert.Contains("Bharat Gokhale", page.Html);
            Assert.Contains("Net Amount Receivable By Us", page.Html);
            Assert.Contains(">1,263.00<", page.Html);
            Post(page, "ASPxFirst");
            Assert.Contains("1 of 2 Record.", page.Html);
            Assert.Contains("Anita Gupta", page.Html);
        }

        [Fact]
        public void PrintGivesOnePdfOfAllClients()
        {
            var page = Open();
            // Print needs both rbPrint in output and the btnPrint button. The answer is one PDF
            // that names both client IDs.
            Post(page, "btnPrint", output: "rbPrint");
            Assert.Equal("application/pdf", page.Response.Content.Headers.ContentType.MediaType);
            Assert.Contains("Bill Printing", page.Response.Content.Headers.ContentDisposition.ToString());
            Assert.Contains("%PDF", page.Html);
            Assert.Contains("CLG0000001", page.Html);
            Assert.Contains("CLG0000002", page.Html);
        }

        [Fact]
        public void EmailButtonMailsEachClientsBill()
        {
            var since = DateTime.UtcNow;
            var page = Open();
            // Email from the form needs no show first. The page answers with its Reload(1) script.
            Post(page, "btnemail");
            Assert.Contains("Reload(1);", page.Html);
            // Assert.Single demands exactly one new mail per address. The third client has no
            // trades and no row in tbl_master_email.
            Assert.Contains(">24.46<", File.ReadAllText(Assert.Single(Mails(since, "anita.g@example.com"))));   // total charges, as on screen
            Assert.Single(Mails(since, "bharat.g@example.com"));
        }

        [Fact]
        public void EmailLinkMailsTheListedBillsAndKeepsTheShownOne()
        {
            var page = Open();
            Post(page, "btnScreen");
            // since is taken after the show, so only mails caused by the link are counted.
            var since = DateTime.UtcNow;
            // The link is posted as an event target. Afterwards the page still shows the first
            // client's bill, not the last one mailed.
            Post(page, target: "LinkButton1");
            Assert.Contains("MailsendT();", page.Html);
            Assert.Single(Mails(since, "anita.g@example.com"));
            Assert.Single(Mails(since, "bharat.g@example.com"));
            Assert.Contains("Anita Gupta", page.Html);
            Assert.Contains("GOLDEN FOODS LTD", page.Html);
            Assert.Contains(">81.00<", page.Html);
        }

        [Fact]
        public void LedgerOpensOneClientsBill()
        {
            // SettNo is the current settlement's number and type suffix joined by a dash, the same
            // settlement the trades were dated into.
            var sett = (string)Db.Scalar("select Settlements_Number || '-' || Settlements_TypeSuffix from Master_Settlements where Settlements_ExchangeSegmentID = 4"
                + " and Settlements_StartDateTime <= now() order by Settlements_StartDateTime desc limit 1");
            var page = new PageClient().SignIn("gobl", "gobl811");
            // The ledger GET names the company, segment, settlement and client in the query
            // string.
            page.Get(Url + "?date=x&SegID=1&SettNo=" + sett + "&Compid=COR0000001&ClientID=CLG0000001");
            Assert.Contains("Ledger();", page.Html);
            Assert.Contains("GOLDEN FOODS LTD", page.Html);
            Assert.Contains("SEBI Fee", page.Html);
            Assert.Contains(">81.00<", page.Html);
        }

        [Fact]
        public void AnotherUsersShowLeavesTheListedClientsAlone()
        {
            var page = Open();
            Post(page, "btnScreen");
            // A second user, from a branch with no clients, runs a show in its own session and
            // gets norecord(1). The first session's next step must still reach its second client.
            var other = Open("gobl2", "gobl812");
            Post(other, "btnScreen");
            Assert.Contains("norecord(1);", other.Html);
            Post(page, "ASPxNext");
            Assert.Contains("2 of 2 Record.", page.Html);
            Assert.Contains("Bharat Gokhale", page.Html);
        }

        /// <summary>
        /// Builds the same one-client ledger address as LedgerOpensOneClientsBill, reading the
        /// current settlement each time it is called.
        /// </summary>
        static string LedgerUrl() => Url + "?date=x&SegID=1&SettNo=" + Db.Scalar("select Settlements_Number || '-' || Settlements_TypeSuffix from Master_Settlements"
            + " where Settlements_ExchangeSegmentID = 4 and Settlements_StartDateTime <= now() order by Settlements_StartDateTime desc limit 1")
            + "&Compid=COR0000001&ClientID=CLG0000001";

        [Fact]
        public void LedgerRefusesTheBillOfAClientOfAnotherBranch()
        {
            // The branch-802 user asks by URL for the bill of a branch-801 client and must get no
            // record.
            var page = new PageClient().SignIn("gobl2", "gobl812");
            page.Get(LedgerUrl());
            Assert.Contains("norecord(1);", page.Html);
            Assert.DoesNotContain("GOLDEN FOODS LTD", page.Html);
        }

        [Fact]
        public void LedgerJudgesTheSebiFeeOnTheLedgersSegment()
        {
            var page = new PageClient().SignIn("gobl3", "gobl813");    // signed in on NSE-FO, which charges no SEBI fee
            // SegID=1 in the URL, not the session's segment, is what must decide that the SEBI fee
            // line appears.
            page.Get(LedgerUrl());
            Assert.Contains("GOLDEN FOODS LTD", page.Html);
            Assert.Contains("SEBI Fee", page.Html);
        }

        [Fact]
        public void ClientWithoutTradesGivesNoRecord()
        {
            var page = Open();
            // The third client, who has no trades, is picked alone. Both show and print must
            // answer norecord(1).
            Post(page, "btnScreen", "CLG0000003");
            Assert.Contains("norecord(1);", page.Html);
            Post(page, "btnPrint", "CLG0000003", "rbPrint");
            // With nothing to print, the answer stays an HTML page rather than a PDF.
            Assert.Equal("text/html", page.Response.Content.Headers.ContentType.MediaType);
            Assert.Contains("norecord(1);", page.Html);
        }

        [Fact]
        public void ClientLookupAnswersTheTypeAhead()
        {
            var page = Open();
            Assert.Contains("src=\"../js/lookup.js\"", page.Html);
            // Replacing apostrophes with &#39; lets the check pass whether the page wrote the call
            // with literal or encoded quotes.
            Assert.Contains("CallAjax(this,&#39;SearchForTradeRegister&#39;,event)", page.Html.Replace("'", "&#39;"));
            // The lookup handler answers the typed fragment with one line: the internal ID, a bar,
            // then the display name with the client code in brackets.
            page.Get("Lookup.ashx?kind=SearchForTradeRegister&q=Gokh");
            Assert.Equal("CLG0000002|Bharat Gokhale [G002]", page.Html.Trim());
        }
    }
}
