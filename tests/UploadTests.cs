/*
 * Posts files to the import pages and checks the alert each page writes and the rows it stores,
 * then drives the page that pulls a client's trades from a linked company-segment. Upload signs
 * in, opens a management page and presses BtnSave with the file in the named field. Count and
 * Product wrap the SQL used to check and seed rows. The theory test also counts the files in two
 * upload folders before and after a failing import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace BackOffice.Tests
{
    /// <summary>The upload pages and the pull of trades from a linked company-segment.</summary>
    public class UploadTests
    {
        static PageClient Upload(string page, string field, string name, string text)
        {
            var client = new PageClient().SignIn();
            client.Get("management/" + page);
            client.PostBack(button: "BtnSave", files: new Dictionary<string, (string, byte[])> { { field, (name, Encoding.ASCII.GetBytes(text)) } });
            return client;
        }

        /// <summary>
        /// The ::int cast keeps the count a 32-bit integer, so it can equal the int literals the
        /// asserts compare it with as objects.
        /// </summary>
        static object Count(string sql) => Db.Scalar("select count(*)::int from " + sql);

        /// <summary>
        /// Seeds a product whose name and short name are both the symbol, replacing any earlier row
        /// with that short name.
        /// </summary>
        static void Product(string symbol)
        {
            Db.Execute("delete from Master_Products where Products_ShortName = $1", symbol);
            Db.Execute("insert into Master_Products (Products_Name, Products_ShortName) values ($1, $1)", symbol);
        }

        [Fact]
        public void MarexTradesAreImported_ExceptAfterExpiry()
        {
            // Deleting earlier trades of this UCC keeps the exact count of one true on reruns.
            Db.Execute("delete from trans_ExchangeTrades where ExchangeTrades_CustomerUCC = 'TE3UCC'");
            Db.Execute("delete from Tbl_master_Contact where cnt_internalId = 'CLT0000003'");
            Db.Execute("insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_ucc, cnt_branchId) values ('CLT0000003', 'Test E3', 'TE3UCC', 1)");
            // The first row is within the licence; the second is dated after the licence expiry
            // and must not be stored.
            var page = Upload("Frm_INMXTRADES.aspx", "OFDSelectFile", "e3.csv",
                "01-12-2026,E3-1,O1,TE3UCC,T1,E3SYM,B,10,101.5\n01-04-2027,E3-2,O2,TE3UCC,T1,E3SYM,S,4,99\n");
            Assert.Contains("alert('Import Successfully')", page.Html);
            // The UCC in the fourth field resolves to the seeded contact CLT0000003, and the
            // quantity 10 comes from the eighth field.
            Assert.Equal(1, Count("trans_ExchangeTrades where ExchangeTrades_TradeNumber = 'E3-1' and ExchangeTrades_CustomerID = 'CLT0000003'"
                + " and ExchangeTrades_CompanyID = 'COR0000001' and ExchangeTrades_Quantity = 10"));
            Assert.Equal(0, Count("trans_ExchangeTrades where ExchangeTrades_TradeNumber = 'E3-2'"));
        }

        [Fact]
        public void EpiFileIsImported()
        {
            Db.Execute("delete from Trans_EarlyPayIn where EarlyPayIn_UCC = 'TE4UCC'");
            // The asserts tie the first field to the settlement number, the third to the UCC and
            // the fifth, 25, to the quantity.
            var page = Upload("frm_ImportEPI.aspx", "MarketStatsSelectFile", "e4.csv", "2026904,D,TE4UCC,E4SYM,25\n");
            Assert.Contains("alert('File Imported Successfully!')", page.Html);
            Assert.Equal(1, Count("Trans_EarlyPayIn where EarlyPayIn_UCC = 'TE4UCC' and EarlyPayIn_Quantity = 25 and EarlyPayIn_SettlementNumber = '2026904'"));
        }

        [Fact]
        public void EmptyEpiFileIsRefused()
        {
            var page = Upload("frm_ImportEPI.aspx", "MarketStatsSelectFile", "e4empty.csv", "");
            Assert.Contains("alert('Selected File Cannot Be Blank!')", page.Html);
        }

        [Fact]
        public void InpxClosingRates_StoredAndMissingProductsShown()
        {
            Product("E5SYM");
            // One symbol is seeded and one isn't, so the alert reports one rate imported and one
            // product not found. The missing symbol is listed, and the page calls
            // HideShowGrid('1').
            var page = Upload("frm_INPXClosingRates.aspx", "OFDSelectFile", "e5.csv", "11-12-2026,E5SYM,250.75\n11-12-2026,E5MISSING,10\n");
            Assert.Contains("alert('1 closing rate(s) imported, 1 product(s) not found')", page.Html);
            Assert.Contains("E5MISSING", page.Html);
            Assert.Contains("HideShowGrid('1')", page.Html);
            Assert.Equal(1, Count("Trans_ClosingRates join Master_Products on Products_ID = ClosingRates_ProductID where Products_ShortName = 'E5SYM'"
                + " and ClosingRates_Module = 'INPXClosingRates' and ClosingRates_Rate = 250.75"));
        }

        [Fact]
        public void KgiClosingRatesAreStored()
        {
            Product("E6SYM");
            var page = Upload("frm_KGIClosingRates.aspx", "OFDSelectFile", "e6.csv", "11-12-2026,E6SYM,42\n");
            Assert.Contains("alert('1 closing rate(s) imported, 0 product(s) not found')", page.Html);
            // The KGI page stores its rates under the module name INKXClosingRates, unlike
            // INPXClosingRates above.
            Assert.Equal(1, Count("Trans_ClosingRates join Master_Products on Products_ID = ClosingRates_ProductID where Products_ShortName = 'E6SYM'"
                + " and ClosingRates_Module = 'INKXClosingRates' and ClosingRates_Rate = 42"));
        }

        [Fact]
        public void NMassMarginsAreImported()
        {
            Product("E7SYM");
            // Each row is a date, a symbol and three numbers; the last, 16, is asserted as the
            // applied margin. The unknown E7MISSING row is counted as not found and listed.
            var page = Upload("management_frm_ImportNMassMargin.aspx", "OFDSelectFile", "e7.csv", "11-12-2026,E7SYM,12.5,3.5,16\n11-12-2026,E7MISSING,1,1,2\n");
            Assert.Contains("alert(\"1 margin(s) imported, 1 product(s) not found\")", page.Html);
            Assert.Contains("E7MISSING", page.Html);
            Assert.Equal(1, Count("Trans_ScripMargin join Master_Products on Products_ID = ScripMargin_ProductID where Products_ShortName = 'E7SYM'"
                + " and ScripMargin_CompanyID = 'COR0000001' and ScripMargin_AppMargin = 16"));
        }

        // A file with a value that is not a number: the import fails, the user is told why, and neither copy of the upload
        // (the web folder's, the database server's) is left behind.
        [Theory]
        [InlineData("Frm_INMXTRADES.aspx", "OFDSelectFile", "01-12-2026,E3-9,O1,TE3UCC,T1,E3SYM,B,x10,101.5\n", null)]
        [InlineData("frm_ImportEPI.aspx", "MarketStatsSelectFile", "2026904,D,TE4UCC,E4SYM,x25\n", null)]
        [InlineData("frm_INPXClosingRates.aspx", "OFDSelectFile", "11-12-2026,E5SYM,x250\n", null)]
        [InlineData("frm_KGIClosingRates.aspx", "OFDSelectFile", "11-12-2026,E6SYM,x42\n", null)]
        [InlineData("management_frm_ImportNMassMargin.aspx", "OFDSelectFile", "11-12-2026,E7SYM,x12.5,3.5,16\n", null)]
        [InlineData("Tradesiframe.aspx", "OFDSelectFile", "T1,P1,x10,10,06/07/2026,U1,B,N1\n", "2")]
        public void FailedImportIsReportedAndLeavesNoCopy(string page, string field, string text, string format)
        {
            // Each row has a value starting with x where a number belongs, and the asserts expect
            // the numeric parse error text back. The web upload folder is resolved from the test
            // binaries' folder. The file total across it and /tmp/backoffice/sqlfiles must match
            // before and after, so a failed import leaves no copy.
            string webFolder = Path.Combine(AppContext.BaseDirectory, "../../../../src/ExportFiles/Upload");
            int copies = Directory.GetFiles(webFolder).Length + Directory.GetFiles("/tmp/backoffice/sqlfiles").Length;
            var client = new PageClient().SignIn();
            client.Get("management/" + page);
            // format is posted as ddlFileList only for Tradesiframe.aspx, which takes its file
            // format from that list; the other pages get no extra fields.
            client.PostBack(format == null ? null : new Dictionary<string, string> { { "ddlFileList", format } }, button: "BtnSave",
                files: new Dictionary<string, (string, byte[])> { { field, (page + ".csv", Encoding.ASCII.GetBytes(text)) } });
            Assert.Contains("invalid input syntax for type numeric", client.Html);
            Assert.Equal(copies, Directory.GetFiles(webFolder).Length + Directory.GetFiles("/tmp/backoffice/sqlfiles").Length);
        }

        [Fact]
        public void PullPageWithoutSessionSignsOff()
        {
            var page = new PageClient();
            page.Get("management/frmPullOtherMarketTrades.aspx");
            // Without a session this page answers 200 with a SignOff(); script, instead of ending
            // on Login.aspx like the pages in StartTests.
            Assert.Equal(200, (int)page.Response.StatusCode);
            Assert.Contains("SignOff();", page.Html);
        }

        [Fact]
        public void ClientTradesArePulledFromTheLinkedSegment_UpToTheLicenceExpiry()
        {
            // The deletes clear every row that the setup below creates, so reruns start from the
            // same state.
            Db.Execute("delete from trans_ExchangeTrades where ExchangeTrades_CustomerID = 'CLT0000008'");
            Db.Execute("delete from CONFIG_TRADECODELINK where TradeCodeLink_CustomerId = 'CLT0000008'");
            Db.Execute("delete from Tbl_master_Contact where cnt_internalId = 'CLT0000008'");
            Db.Execute("delete from tbl_master_companyExchange where exch_internalId = 81");
            Db.Execute("delete from tbl_master_company where cmp_internalId = 'COT0000008'");
            Db.Execute("insert into tbl_master_company (cmp_internalId, cmp_Name) values ('COT0000008', 'Other E8')");
            Db.Execute("insert into tbl_master_companyExchange (exch_internalId, exch_compId, exch_exchId, exch_segmentId) values (81, 'COT0000008', 'EXN0000002', 'CM')");
            Db.Execute("insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_ucc) values ('CLT0000008', 'Test E8', 'TE8UCC')");
            // The trade-code link ties client CLT0000008 under COR0000001 to segment 81 of the
            // other company. Selecting the client is expected to offer that company-segment.
            Db.Execute("insert into CONFIG_TRADECODELINK (TradeCodeLink_CompanyId, TradeCodeLink_CustomerId, TradeCodeLink_OtherSegmentID) values ('COR0000001', 'CLT0000008', 81)");
            // Three trades in the linked segment: E8-1 inside the first requested range, E8-2
            // before its from date, and E8-3 within the to date but after the licence expiry.
            Db.Execute("insert into trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_CustomerID, ExchangeTrades_TradeDate,"
                + " ExchangeTrades_TradeNumber, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_Price) values"
                + " ('COT0000008', 81, 'CLT0000008', '2026-12-01', 'E8-1', 'B', 7, 10), ('COT0000008', 81, 'CLT0000008', '2026-03-31', 'E8-2', 'S', 7, 10),"
                + " ('COT0000008', 81, 'CLT0000008', '2027-04-01', 'E8-3', 'B', 7, 10)");
            var page = new PageClient().SignIn();
            page.Get("management/frmPullOtherMarketTrades.aspx");
            Assert.Contains("Test E8[TE8UCC]", page.Html);
            var fields = new Dictionary<string, string> { { "cmbTargetCl", "CLT0000008" }, { "dtDate", "01-04-2026" }, { "dtToDate", "30-04-2027" } };
            // Posting with cmbTargetCl as the event target is the client dropdown's postback,
            // which fills the company-segment list.
            page.PostBack(fields, eventTarget: "cmbTargetCl");
            Assert.Contains("Other E8 [NSE-CM]", page.Html);
            // With no cmbCompSeg chosen, the add is refused with ValidateEr(); once segment 81 is
            // chosen, it succeeds with Validate().
            page.PostBack(fields, button: "btnAdd");
            Assert.Contains("ValidateEr();", page.Html);
            fields["cmbCompSeg"] = "81";
            page.PostBack(fields, button: "btnAdd");
            Assert.Contains("Validate();", page.Html);
            // Joins the pulled trade numbers, in order, into one comma-separated string. Only rows
            // copied into COR0000001 with segment 1 and the asserted financial year count.
            const string pulled = "select string_agg(ExchangeTrades_TradeNumber, ',' order by ExchangeTrades_TradeNumber) from trans_ExchangeTrades"
                + " where ExchangeTrades_CustomerID = 'CLT0000008' and ExchangeTrades_CompanyID = 'COR0000001' and ExchangeTrades_Segment = 1 and ExchangeTrades_FinYear = '2026-2027'";
            Assert.Equal("E8-1", Db.Scalar(pulled));
            // A blank from date widens the range, so E8-2 is pulled too. E8-1 appears only once,
            // so the repeat pull doesn't copy it again, and E8-3 stays out as it falls past the
            // expiry.
            fields["dtDate"] = "";
            page.PostBack(fields, button: "btnAdd");
            Assert.Contains("Validate();", page.Html);
            Assert.Equal("E8-1,E8-2", Db.Scalar(pulled));
        }
    }
}
