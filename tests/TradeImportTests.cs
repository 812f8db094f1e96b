/*
 * Uploads a member trade file through Tradesiframe.aspx and checks both the page's replies and the
 * rows stored in trans_ExchangeTrades. Open seeds rows keyed by a per-test tag and signs in,
 * Upload posts a three-trade file for that tag, and Count counts that tag's trades. Tests then
 * press the page's follow-up buttons on the same PageClient, one post after another. Each tag
 * gives its own settlement, client, scrip, terminal and trade numbers, so tests don't see each
 * other's rows.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace BackOffice.Tests
{
    public class TradeImportTests
    {
        // Own rows of a test (tag): a BSE-CM settlement on the day, client CLD<tag> (UCC D<tag>U), scrip D<tag>P and
        // terminal D<tag>T of the demo company; then signs in and opens the page.
        static PageClient Open(string tag, string day)
        {
            Db.Execute("delete from Master_Settlements where Settlements_Number = $1", "D" + tag);
            Db.Execute("insert into Master_Settlements (Settlements_ExchangeSegmentID, Settlements_Type, Settlements_Number, "
                + "Settlements_TypeSuffix, Settlements_StartDateTime, Settlements_EndDateTime) values (4, 'Rolling', $1, 'D', $2::date, $2::date)", "D" + tag, day);
            Db.Execute("delete from Tbl_master_Contact where cnt_internalId = $1", "CLD" + tag);
            Db.Execute("insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_ucc, cnt_branchId) values ($1, 'Client', $2, 1)", "CLD" + tag, "D" + tag + "U");
            // The like pattern removes D<tag>P and also a D<tag>Q product that an earlier btnYes
            // run may have added, so the file's second scrip is unknown again on every run.
            Db.Execute("delete from Master_Products where Products_BSECode like $1", "D" + tag + "%");
            Db.Execute("insert into Master_Products (Products_Name, Products_BSECode) values ('Scrip', $1)", "D" + tag + "P");
            Db.Execute("delete from Master_Terminals where Terminals_TerminalID = $1", "D" + tag + "T");
            Db.Execute("insert into Master_Terminals (Terminals_CompanyID, Terminals_Segment, Terminals_TerminalID) values ('COR0000001', 1, $1)", "D" + tag + "T");
            var page = new PageClient().SignIn();
            page.Get("management/Tradesiframe.aspx");
            return page;
        }

        // A BSE member trade file (format 2: terminal,scrip,rate,qty,date,ucc,bs,tradeno): a buy and a sell of the known
        // client, scrip and terminal, and a buy of an unknown client (D<tag>V), scrip (D<tag>Q) and terminal (D<tag>X).
        static void Upload(PageClient page, string tag, string date)
        {
            string file = "Terminal,Scrip,Rate,Qty,Date,Client,BS,TradeNo\n"
                + $"D{tag}T,D{tag}P,100.50,10,{date},D{tag}U,B,D{tag}1\n"
                + $"D{tag}T,D{tag}P,90,4,{date},D{tag}U,S,D{tag}2\n"
                + $"D{tag}X,D{tag}Q,10,1,{date},D{tag}V,B,D{tag}3\n";
            page.PostBack(new Dictionary<string, string> { { "ddlFileList", "2" } }, button: "BtnSave",
                files: new Dictionary<string, (string, byte[])> { { "OFDSelectFile", ($"d_{tag}.csv", Encoding.ASCII.GetBytes(file)) } });
        }

        static int Count(string tag, string condition = "true")
        {
            // The _ wildcard matches exactly one character, so only the tag's trades D<tag>1 to
            // D<tag>3 are counted. Convert.ToInt32 turns the scalar into an int for the asserts.
            return System.Convert.ToInt32(Db.Scalar($"select count(*) from trans_ExchangeTrades where ExchangeTrades_TradeNumber like 'D{tag}_' and " + condition));
        }

        [Fact]
        public void UploadShowsSummaryAndStoresTrades()
        {
            var page = Open("A", "2026-07-06");
            Upload(page, "A", "06/07/2026");
            Assert.Contains("File d_A.csvSuccessfully Uploaded", page.Html);
            // Summary row for settlement DA, suffix D, with 3 trades: buys 10 × 100.50 + 1 × 10 =
            // 1,015.00, sells 4 × 90 = 360.00, and 1,015.00 − 360.00 = 655.00.
            Assert.Contains("<td align=\"left\">DA</td><td align=\"left\">D</td><td align=\"right\">3</td>"
                + "<td align=\"right\">1,015.00</td><td align=\"right\">360.00</td><td align=\"right\" nowrap>655.00</td>", page.Html);
            Assert.Contains("Some ProductIds Are Missing", page.Html);
            Assert.Contains("<td>DAV</td>", page.Html);
            Assert.Contains("<td>DAX</td>", page.Html);
            // The two trades of the seeded client and scrip get resolved ids and the seeded
            // settlement. The third trade, with an unknown UCC and scrip, is stored with both ids
            // null.
            Assert.Equal(2, Count("A", "ExchangeTrades_CustomerID = 'CLDA' and ExchangeTrades_ProductID is not null and ExchangeTrades_SettlementNumber = 'DA'"));
            Assert.Equal(1, Count("A", "ExchangeTrades_CustomerID is null and ExchangeTrades_ProductID is null"));
        }

        [Fact]
        public void LockedOrExpiredTradeDateIsRefused()
        {
            Db.Execute("insert into Master_Settlements (Settlements_ExchangeSegmentID, Settlements_Number, Settlements_TypeSuffix, "
                + "Settlements_StartDateTime, Settlements_EndDateTime, Settlements_IsLocked) values (4, 'DLOCK', 'D', '2020-01-10', '2020-01-10', 'Y')");
            var page = new PageClient().SignIn();
            // The locked settlement is deleted after sign-in but before the upload, yet the lock
            // message is still expected. Deleting it here means it can't lock dates for other
            // tests.
            Db.Execute("delete from Master_Settlements where Settlements_Number = 'DLOCK'");
            page.Get("management/Tradesiframe.aspx");
            Upload(page, "L", "10/01/2020");
            Assert.Contains("Trades up to 10-01-2020 are locked", page.Html);
            // A second file, dated past the licence expiry, is refused with the expiry message.
            // Neither refused upload stores a trade.
            Upload(page, "L", "03/05/2027");
            Assert.Contains("The licence expired on 31-03-2027", page.Html);
            Assert.Equal(0, Count("L"));
        }

        [Fact]
        public void NoThenYesFillsMissingProductsFromScripTxt()
        {
            var page = Open("Y", "2026-07-07");
            // Only the second line's code, DYQ, matches tag Y's unknown scrip; its third field is
            // the name the new product is expected to get.
            File.WriteAllText("/tmp/backoffice/sqlfiles/scrip.txt", "500325,RELIANCE,Reliance Industries Ltd\nDYQ,NEWCO,New Company Ltd\n");
            Upload(page, "Y", "07/07/2026");
            // btnNo dismisses the missing-products prompt without filling anything, so the unknown
            // trade keeps a null product.
            page.PostBack(button: "btnNo");
            Assert.DoesNotContain("Some ProductIds Are Missing", page.Html);
            Assert.Equal(1, Count("Y", "ExchangeTrades_ProductID is null"));
            page.PostBack(button: "btnYes");
            Assert.Contains("Data Updated Successfully", page.Html);
            Assert.Equal(1, Count("Y", "ExchangeTrades_ProductID = (select Products_ID from Master_Products where Products_BSECode = 'DYQ' and Products_Name = 'New Company Ltd')"));
        }

        [Fact]
        public void TradesWithoutClientAreAssignedOrRemoved()
        {
            var page = Open("C", "2026-07-08");
            Upload(page, "C", "08/07/2026");
            // txtClient_hidden carries the client id CLDC. btnCust gives the one client-less trade
            // that client, so all three tag C trades end on CLDC in branch 1.
            page.PostBack(new Dictionary<string, string> { { "txtClient", "Client" }, { "txtClient_hidden", "CLDC" } }, button: "btnCust");
            Assert.Contains("alert('Updated Successfully!')", page.Html);
            Assert.Equal(3, Count("C", "ExchangeTrades_CustomerID = 'CLDC' and ExchangeTrades_BranchID = 1"));
            // After the same file is uploaded again, btnRemove drops the client-less trade,
            // leaving two tag C trades and none without a client.
            Upload(page, "C", "08/07/2026");
            page.PostBack(button: "btnRemove");
            Assert.Contains("alert('Removed Successfully!')", page.Html);
            Assert.Equal(2, Count("C"));
            Assert.Equal(0, Count("C", "ExchangeTrades_CustomerID is null"));
        }

        [Fact]
        public void TradesOfUnknownTerminalsAreDeleted()
        {
            var page = Open("T", "2026-07-09");
            Upload(page, "T", "09/07/2026");
            // btnTerminalYes deletes the trade on the unknown terminal DTX and keeps the two on
            // the seeded terminal.
            page.PostBack(button: "btnTerminalYes");
            Assert.Equal(2, Count("T"));
            Assert.Equal(0, Count("T", "ExchangeTrades_TerminalID = 'DTX'"));
        }
    }
}
