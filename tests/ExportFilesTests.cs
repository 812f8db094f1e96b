/*
 * Checks the F&O export files the site builds: the XTS position file, the custom net and daily
 * files, and the shortage file. Each test clears its client's trades and earlier export rows, then
 * adds trades through Trade or direct inserts. It signs in, posts the report form and reads the
 * download from the response body and its Content-Disposition name. Where a file is written, the
 * matching Trans_Exportfiles row is checked as well.
 */
using System.Collections.Generic;
using Xunit;

namespace BackOffice.Tests
{
    public class ExportFilesTests
    {
        /// <summary>Signs in as a user of the NSE F&amp;O segment (exch_internalId 3) who may open every page.</summary>
        static PageClient SignInFo()
        {
            // User 1107 and its rights are added with on conflict do nothing, so the helper can
            // run before every test without failing on rows left by the last one. The access
            // insert grants every menu in tbl_trans_menu.
            Db.Execute("insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_branchId, user_lastCompany, user_lastSegement) "
                + "values (1107, 'F&O Tester', 'jlfo', 'pw1107', 1, 'COR0000001', 9) on conflict do nothing");
            Db.Execute("insert into tbl_trans_access (acc_userid, acc_menuid) select 1107, mnu_id from tbl_trans_menu on conflict do nothing");
            return new PageClient().SignIn("jlfo", "pw1107");
        }

        /// <summary>
        /// Adds one F&amp;O trade of the company on segment 3, always with the same expiry. The
        /// only things that change between calls are client, day, instrument, symbol, side,
        /// quantity and price.
        /// </summary>
        static void Trade(string client, string date, string instrument, string symbol, string buySell, int quantity, decimal price)
        {
            // Npgsql binds $1 to $7 in the order the values are passed to Db.Execute, and the
            // trade date is cast from its string.
            Db.Execute("insert into Trans_FOTrades (FOTrades_CompanyID, FOTrades_Segment, FOTrades_CustomerID, FOTrades_TradeDate, "
                + "FOTrades_Instrument, FOTrades_Symbol, FOTrades_Expiry, FOTrades_BuySell, FOTrades_Quantity, FOTrades_Price) "
                + "values ('COR0000001', 3, $1, $2::date, $3, $4, '2027-01-28', $5, $6, $7)", client, date, instrument, symbol, buySell, quantity, price);
        }

        [Fact]
        public void PositionFileOfClientsChosenInTheSelectionList()
        {
            Db.Execute("insert into tbl_master_contact (cnt_internalId, cnt_firstName, cnt_ucc, cnt_branchId) values ('CLJ1000001', 'Ravi', 'JRK01', 1) on conflict do nothing");
            Db.Execute("delete from Trans_FOTrades where FOTrades_CustomerID = 'CLJ1000001'");
            // This user's earlier position files are deleted so that the count at the end finds
            // exactly the file made here.
            Db.Execute("delete from Trans_Exportfiles where Exportfiles_CreateUser = 1107 and ExportFiles_Type = 'XTS Position csv'");
            // Buying 75 and selling 25 leaves a net long of 50. The later 23950 agrees with (75 ×
            // 24000 − 25 × 24100) / 50 = 1,197,500 / 50.
            Trade("CLJ1000001", "2026-11-02", "FUTIDX", "NIFTY", "B", 75, 24000);
            Trade("CLJ1000001", "2026-11-03", "FUTIDX", "NIFTY", "S", 25, 24100);
            var page = SignInFo();
            page.Get("Reports/PositionFileXTS.aspx");
            // This is a page callback, not a button press. __CALLBACKID and __CALLBACKPARAM ask
            // the page to turn the picked id;name pair into the quoted ID list that the generate
            // request later sends in HiddenField_Client.
            page.PostBack(new Dictionary<string, string> { { "c", "rdbClientSel" }, { "g", "rdddlgrouptypeAll" }, { "b", "rdbranchAll" },
                { "__CALLBACKID", "__Page" }, { "__CALLBACKPARAM", "Clients~CLJ1000001;Ravi [JRK01]" } });
            Assert.Contains("Clients~'CLJ1000001'", page.Html);

            // The page is fetched again so that the generate request posts a normal form, not the
            // callback answer.
            page.Get("Reports/PositionFileXTS.aspx");
            page.PostBack(new Dictionary<string, string> { { "dtDate", "18-12-2026" }, { "c", "rdbClientSel" }, { "g", "rdddlgrouptypeAll" },
                { "b", "rdbranchAll" }, { "HiddenField_Client", "'CLJ1000001'" } }, button: "btnGenerate");
            // The download name carries the report date as ddMMyyyy, followed by an underscore and
            // more text.
            Assert.Contains("XTS_POSITION_18122026_", page.Response.Content.Headers.ContentDisposition.ToString());
            Assert.StartsWith("JRK01|NSEFO|FUTIDX|NIFTY|28Jan2027|", page.Html);
            Assert.Contains("|XX|50|23950", page.Html);
            // The underscores are escaped because _ matches any single character in LIKE. The Path
            // test requires the file to sit under ExportFiles/POSITION/ with its stored name.
            Assert.Equal(1L, Db.Scalar("select count(*) from Trans_Exportfiles where ExportFiles_Type = 'XTS Position csv' and Exportfiles_CreateUser = 1107 "
                + "and ExportFiles_Path = 'ExportFiles/POSITION/' || ExportFiles_Name and ExportFiles_Name like 'XTS\\_POSITION\\_18122026\\_%'"));
        }

        [Fact]
        public void GroupWithoutOpenPositionsGivesNoRecord()
        {
            Db.Execute("insert into tbl_master_contact (cnt_internalId, cnt_firstName, cnt_branchId) values ('CLJ1000002', 'Sita', 1) on conflict do nothing");
            // A new group row is inserted on every run, with no conflict clause. Its returned
            // gpm_id is linked to the client and also posted as HiddenField_Group.
            var group = Db.Scalar("insert into tbl_master_groupmaster (gpm_code, gpm_description, gpm_Type) values ('JG1', 'J Family', 'Family') returning gpm_id");
            Db.Execute("insert into tbl_trans_group (grp_contactId, grp_groupMaster) values ('CLJ1000002', $1)", group);
            var page = SignInFo();
            page.Get("Reports/PositionFileXTS.aspx");
            // This asks for all clients of the selected group. Its only member has no trades, so
            // the page answers with its NORECORD(1) script.
            page.PostBack(new Dictionary<string, string> { { "dtDate", "18-12-2026" }, { "c", "rdbClientALL" }, { "ddlGroup", "1" }, { "g", "rdddlgrouptypeSel" },
                { "b", "rdbranchAll" }, { "HiddenField_Group", group.ToString() } }, button: "btnGenerate");
            Assert.Contains("NORECORD(1);", page.Html);
        }

        [Fact]
        public void CustomFileOfNetPositions()
        {
            Db.Execute("insert into tbl_master_contact (cnt_internalId, cnt_firstName, cnt_ucc, cnt_branchId) values ('CLJ2000001', 'Anil', 'JAN01', 1) on conflict do nothing");
            // Deleting this client's trades and custom files first makes the single export row and
            // the figures below depend only on the two trades added here.
            Db.Execute("delete from Trans_FOTrades where FOTrades_CustomerID = 'CLJ2000001'");
            Db.Execute("delete from Trans_Exportfiles where Exportfiles_CreateUser = 1107 and ExportFiles_Type = 'CUSTOMFILES'");
            Trade("CLJ2000001", "2026-10-05", "FUTSTK", "TCS", "B", 175, 4000);
            Trade("CLJ2000001", "2026-10-06", "FUTSTK", "TCS", "B", 175, 4020);
            var page = SignInFo();
            page.Get("management/customfiles.aspx");
            var fields = new Dictionary<string, string> { { "dtfrom", "01-09-2026" }, { "dtto", "30-09-2026" }, { "txtClient_hidden", "CLJ2000001" }, { "cmbfiletype", "NET" } };
            // The first range ends before both trades, so the answer is norecord(). The range is
            // then moved to cover them.
            page.PostBack(fields, button: "btnshow");
            Assert.Contains("norecord();", page.Html);

            fields["dtfrom"] = "01-10-2026";
            fields["dtto"] = "31-10-2026";
            page.PostBack(fields, button: "btnshow");
            // The name joins the file type, both range ends as ddMMyyyy and the segment. The
            // stored path is the same name without .txt.
            Assert.Contains("CUSTOM_NET_01102026_31102026_NSEFO.txt", page.Response.Content.Headers.ContentDisposition.ToString());
            Assert.StartsWith("31-Oct-2026,JAN01,FUTSTK,TCS,28-Jan-2027,", page.Html);
            // The net file folds the two buys into one line: 175 + 175 = 350 at (175 × 4000 + 175
            // × 4020) / 350 = 4010.
            Assert.Contains(",350,4010", page.Html);
            Assert.Contains("T,1,350", page.Html);
            Assert.Equal(1L, Db.Scalar("select count(*) from Trans_Exportfiles where ExportFiles_Type = 'CUSTOMFILES' and Exportfiles_CreateUser = 1107 "
                + "and ExportFiles_Path = 'ExportFiles/CUSTOMFILES/CUSTOM_NET_01102026_31102026_NSEFO'"));
        }

        [Fact]
        public void FieldWithoutValueKeepsItsPlace()
        {
            Db.Execute("insert into tbl_master_contact (cnt_internalId, cnt_firstName, cnt_ucc, cnt_branchId) values ('CLJ2000002', 'Asha', 'JAS02', 1) on conflict do nothing");
            Db.Execute("delete from Trans_FOTrades where FOTrades_CustomerID = 'CLJ2000002'");
            // FOTrades_Instrument is left out of the insert, so the trade has no instrument value.
            Db.Execute("insert into Trans_FOTrades (FOTrades_CompanyID, FOTrades_Segment, FOTrades_CustomerID, FOTrades_TradeDate, FOTrades_Symbol, "
                + "FOTrades_Expiry, FOTrades_BuySell, FOTrades_Quantity, FOTrades_Price) values ('COR0000001', 3, 'CLJ2000002', '2026-08-04', 'INFY', '2027-01-28', 'B', 400, 1500)");
            var page = SignInFo();
            page.Get("management/customfiles.aspx");
            // A one-day DAILY range is posted so that the file holds just this trade. The empty
            // third field in the expected line shows that the missing instrument keeps its column.
            page.PostBack(new Dictionary<string, string> { { "dtfrom", "04-08-2026" }, { "dtto", "04-08-2026" }, { "txtClient_hidden", "CLJ2000002" },
                { "cmbfiletype", "DAILY" } }, button: "btnshow");
            Assert.StartsWith("04-Aug-2026,JAS02,,INFY,28-Jan-2027,", page.Html);    // a trade without its instrument
        }

        [Fact]
        public void ShortageFileIsBuiltDownloadedAndCanceled()
        {
            // Old export rows for this payout day, this client's deliveries and the test
            // settlement are removed. This way every run builds the same file, and the later
            // lookups by name find one row.
            Db.Execute("delete from Trans_Exportfiles where ExportFiles_Type = 'ShortageReporting' and ExportFiles_Name like '%15062026%'");
            Db.Execute("delete from Trans_ClientDeliveries where ClientDeliveries_CustomerID = 'CLJ3000001'");
            Db.Execute("delete from Master_Settlements where Settlements_Number = '2026J01'");
            Db.Execute("insert into tbl_master_contact (cnt_internalId, cnt_firstName, cnt_ucc, cnt_branchId) values ('CLJ3000001', 'Meena', 'JME01', 1) on conflict do nothing");
            // The settlement's delivery payout day is the day the export form must give, and the
            // returned ID ties the deliveries to the settlement.
            var settlement = Db.Scalar("insert into Master_Settlements (Settlements_ExchangeSegmentID, Settlements_FinYear, Settlements_Number, Settlements_TypeSuffix, "
                + "Settlements_DeliveryPayout) values (4, '2026-2027', '2026J01', 'N', '2026-06-15') returning Settlements_ID");
            // Of 100 shares owed in the first ISIN, only 40 were received, a shortage of 60. The
            // second ISIN was received in full, so it leaves no line in the file.
            Db.Execute("insert into Trans_ClientDeliveries (ClientDeliveries_CompanyID, ClientDeliveries_Segment, ClientDeliveries_SettlementID, ClientDeliveries_CustomerID, "
                + "ClientDeliveries_ISIN, ClientDeliveries_Quantity, ClientDeliveries_Received) values ('COR0000001', 1, $1, 'CLJ3000001', 'INE009A01021', 100, 40), "
                + "('COR0000001', 1, $1, 'CLJ3000001', 'INE002A01018', 20, 20)", settlement);
            var page = new PageClient().SignIn();
            page.Get("management/ShortageReportingToNSE.aspx");
            // A payout day one day early finds nothing to export, so the callback does not set
            // cpBatchData to ClickBtn.
            page.PostBack(new Dictionary<string, string> { { "DtPayOut", "14-06-2026" } }, "gridBatch", "CB:ExportFetch~");
            Assert.DoesNotContain("\"cpBatchData\":\"ClickBtn\"", page.Html);
            page.PostBack(new Dictionary<string, string> { { "DtPayOut", "15-06-2026" } }, "gridBatch", "CB:ExportFetch~");
            // When the payout day matches, the callback sets cpBatchData to ClickBtn. The test
            // then posts btnHideExport directly to get the file.
            Assert.Contains("\"cpBatchData\":\"ClickBtn\"", page.Html);
            page.PostBack(new Dictionary<string, string> { { "DtPayOut", "15-06-2026" } }, button: "btnHideExport");
            Assert.Contains("SHORTAGE_REPORTING_15062026_1.csv", page.Response.Content.Headers.ContentDisposition.ToString());
            // The file is one line: the settlement type suffix, the settlement number, the client
            // code, the ISIN and the 60 short.
            Assert.Equal("N,2026J01,JME01,INE009A01021,60", page.Html.Trim());

            page.Get("management/ShortageReportingToNSE.aspx");
            // BindGrid lists the day's batches, where the exported file now shows its name and
            // Exported status.
            page.PostBack(new Dictionary<string, string> { { "DtPayOut", "15-06-2026" } }, "gridBatch", "CB:BindGrid~");
            Assert.Contains("SHORTAGE_REPORTING_15062026_1.csv", page.Html);
            Assert.Contains("Exported", page.Html);
            // DEL:0 acts on the first grid row, the only batch of that day, and marks it Canceled.
            page.PostBack(new Dictionary<string, string> { { "DtPayOut", "15-06-2026" } }, "gridBatch", "DEL:0");
            Assert.Contains("Canceled", page.Html);
            Assert.Equal("C", Db.Scalar("select ExportFiles_BatchStatus from Trans_Exportfiles where ExportFiles_Name = 'SHORTAGE_REPORTING_15062026_1.csv'"));
            // Once the batch is canceled, the file is no longer served and its URL returns 404.
            page.Get("ExportFiles/ShortageReporting/SHORTAGE_REPORTING_15062026_1.csv");
            Assert.Equal(404, (int)page.Response.StatusCode);
        }
    }
}
