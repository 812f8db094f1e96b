/*
 * Runs the pay-out screen end to end. Each test seeds contacts, ledger credits, settlements or
 * blocking rows straight into the database, then signs in and shows the page for chosen clients
 * and a date. It then checks the rendered HTML, an export or the vouchers written. The helpers
 * delete before inserting, so reruns start from the same rows, and rows that would block other
 * tests are removed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace BackOffice.Tests
{
    public class PayoutTests
    {
        const string PagePath = "management/GeneratePayout_CM.aspx";

        /// <summary>A client of branch 1 with a receipt of <paramref name="credit"/> on 10 April 2026 in BSE-CM.</summary>
        static void Client(string id, string name, decimal credit)
        {
            // The client's ledger rows go before the contact row, so a rerun replaces both instead
            // of adding a second credit.
            Db.Execute("delete from Trans_AccountsLedger where AccountsLedger_SubAccountID = $1", id);
            Db.Execute("delete from Tbl_master_Contact where cnt_internalId = $1", id);
            Db.Execute("insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_ucc, cnt_branchId) values ($1, $2, $1, 1)", id, name);
            Ledger(id, "2026-04-10", credit, "", "");
        }

        static void Ledger(string id, string date, decimal credit, string settNo, string settType)
        {
            // nullif turns the empty settlement number and type passed by Client into NULL, so
            // that credit belongs to no settlement.
            Db.Execute("insert into Trans_AccountsLedger (AccountsLedger_TransactionDate, AccountsLedger_CompanyID, AccountsLedger_ExchangeSegmentID, "
                + "AccountsLedger_FinYear, AccountsLedger_MainAccountID, AccountsLedger_SubAccountID, AccountsLedger_AmountCr, AccountsLedger_SettlementNumber, "
                + "AccountsLedger_SettlementType) values ($1::date, 'COR0000001', 1, '2026-2027', 'SYSTM00001', $2, $3, nullif($4, ''), nullif($5, ''))",
                date, id, credit, settNo, settType);
        }

        static void Settlement(string number, string type, string start, string payout)
        {
            // The delete clears only the same number in segment 4; start and end date both take
            // the start value.
            Db.Execute("delete from Master_Settlements where Settlements_Number = $1 and Settlements_ExchangeSegmentID = 4", number);
            Db.Execute("insert into Master_Settlements (Settlements_ExchangeSegmentID, Settlements_FinYear, Settlements_Type, Settlements_Number, "
                + "Settlements_TypeSuffix, Settlements_StartDateTime, Settlements_EndDateTime, Settlements_FundsPayout) "
                + "values (4, '2026-2027', 'Rolling', $1, $2, $3::date, $3::date, $4::date)", number, type, start, payout);
        }

        /// <summary>The fields a browser posts besides the hidden ones: the checked radio buttons (here: the listed clients) and the given fields.</summary>
        static Dictionary<string, string> Form(params string[] fields)
        {
            var form = new Dictionary<string, string> { { "seg", "rdbSegmentAll" }, { "oth", "RadioBtnOtherGroupBySelected" }, { "grp", "RadioBtnGroupAll" } };
            // Pairs of name and value follow the three default radio selections and may override
            // them; with an odd count the last name is skipped because of the i + 1 bound.
            // Form("DtFor", "15-04-2026") gives four entries.
            for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            return form;
        }

        /// <summary>Signs in, opens the page and shows the pay-outs of the listed clients for the date (dd-MM-yyyy).</summary>
        static PageClient Show(string date, string clients)
        {
            // The clients string is a list of quoted, comma-joined IDs such as
            // "'CLI0000102','CLI0000103'", posted in HiddenField_Client with the screen button.
            var page = new PageClient().SignIn();
            page.Get(PagePath);
            page.PostBack(Form("DtFor", date, "ddlGroupBy", "Clients", "HiddenField_Client", clients), button: "btnScreen");
            return page;
        }

        [Fact]
        public void ShowListsPayoutsLessUnsettledObligations()
        {
            Client("CLI0000101", "Asha Payee", 6000);
            Settlement("2026801", "I", "2026-04-14", "2026-04-16");
            Ledger("CLI0000101", "2026-04-14", 5000, "2026801", "I");
            // Both credits sit on the ledger, 6000 and 5000, but settlement 2026801 pays out on 16
            // April, after the 15 April date, so the expected payable is the 6000 alone.
            var page = Show("15-04-2026", "'CLI0000101'");
            Assert.Contains("Asha Payee", page.Html);
            Assert.Matches("id=\"lblPayableBalance\"[^>]*>6,000.00<", page.Html);
            Assert.Contains("HDFC Bank Current Account", page.Html);
            // The fnRecord code in the page is compared across tests: '2' here, '4' right after
            // vouchers are generated and '1' on the next show.
            Assert.Contains("fnRecord('2')", page.Html);
        }

        [Fact]
        public void RecalculateAddsTheEditedAmounts()
        {
            Client("CLI0000102", "Recalc A", 3000);
            Client("CLI0000103", "Recalc B", 2000);
            var page = Show("15-04-2026", "'CLI0000102','CLI0000103'");
            // Before any edit the two credits add up: 3000 + 2000 = 5000.
            Assert.Matches("id=\"lblPayableBalance\"[^>]*>5,000.00<", page.Html);
            // Row ctl02 is the first grid row; replacing its 3000 with 1500 gives 1500 + 2000 =
            // 3500. The post reuses the hidden fields of the shown page, so the grid recalculated
            // is the one displayed.
            page.PostBack(Form("grdPayout$ctl02$txtPayableAmnt", "1500"), button: "BtnReCalculate");
            Assert.Matches("id=\"lblPayableBalance\"[^>]*>3,500.00<", page.Html);
        }

        [Theory]
        [InlineData("D", "Ledger/Balance", "2500.00")]
        [InlineData("S", "Net Pay", "2,500.00")]
        public void ExportWritesExcel(string kind, string column, string amount)
        {
            Client("CLI0000104", "Export Client", 2500);
            var page = Show("15-04-2026", "'CLI0000104'");
            // The export is chosen by posting cmbExport as event target; the excel body is still
            // decoded into Html, so plain text checks work. Export D writes 2500.00 unformatted,
            // export S writes 2,500.00.
            page.PostBack(Form("cmbExport", kind), eventTarget: "cmbExport");
            Assert.Equal("application/vnd.ms-excel", page.Response.Content.Headers.ContentType.MediaType);
            Assert.Contains(column, page.Html);
            Assert.Contains("Export Client", page.Html);
            Assert.Contains(amount, page.Html);
            Assert.Contains("End Of Report", page.Html);
        }

        [Fact]
        public void GenerateVouchersPaysTheSelectedClients()
        {
            Client("CLI0000105", "Voucher Client", 4000);
            // Earlier vouchers of this client are removed so the scalar query below finds only the
            // one this post writes.
            Db.Execute("delete from Trans_CashBankVouchers where CashBank_SubAccountID = 'CLI0000105'");
            var page = Show("15-04-2026", "'CLI0000105'");
            // Ticking row ctl02 selects the only listed client, and the whole 4000 credit is
            // expected as the withdrawal in cheque mode.
            page.PostBack(Form("grdPayout$ctl02$chkSelected", "on", "ddlPaymentMode", "Cheque", "txtMainNarration", "Pay-out April"), button: "btnProcessing1");
            Assert.Contains("fnRecord('4')", page.Html);
            Assert.Equal(4000m, Db.Scalar("select CashBank_AmountWithdrawl from Trans_CashBankVouchers where CashBank_SubAccountID = 'CLI0000105' "
                + "and CashBank_CashBankAccountID = 'BNK0000001' and CashBank_PaymentMode = 'Cheque'"));
            // A new client signs in and shows the same date again.
            Assert.Contains("fnRecord('1')", Show("15-04-2026", "'CLI0000105'").Html);
        }

        [Fact]
        public void RunningRoutineBlocksThePayout()
        {
            Client("CLI0000106", "Blocked Client", 1000);
            // A current activity row makes the page list no clients; the finally block removes it
            // even when an assertion fails, so later shows are not blocked.
            Db.Execute("insert into Trans_CurrentActivity values (3, 'Bill generation test', 'COR0000001', 1, 2, '2026-04-15 10:00')");
            try
            {
                var page = Show("15-04-2026", "'CLI0000106'");
                Assert.Contains("Routines are live", page.Html);
                Assert.Contains("Bill generation test", page.Html);
                Assert.DoesNotContain("Blocked Client", page.Html);
            }
            finally
            {
                Db.Execute("delete from Trans_CurrentActivity where CurrentActivity_Name = 'Bill generation test'");
            }
        }

        [Fact]
        public void MissingBillBlocksThePayout()
        {
            Client("CLI0000107", "Unbilled Client", 1000);
            Settlement("2026802", "I", "2026-05-11", "2026-05-12");
            // A trade of this client on the settlement's start day, with no bill for it, is what
            // the page must report for the 12 May date.
            Db.Execute("insert into trans_ExchangeTrades (ExchangeTrades_Tradedate, ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_CustomerID) "
                + "values ('2026-05-11', 'COR0000001', 1, 'CLI0000107')");
            try
            {
                var page = Show("12-05-2026", "'CLI0000107'");
                Assert.Contains("Bills for following Settlements not generated", page.Html);
                Assert.Contains("2026802", page.Html);
                Assert.DoesNotContain("Unbilled Client", page.Html);
            }
            finally
            {
                // Only the trade is removed here; the settlement row is deleted again by the
                // Settlement helper on the next run.
                Db.Execute("delete from trans_ExchangeTrades where ExchangeTrades_CustomerID = 'CLI0000107'");
            }
        }

        [Fact]
        public void SettlementLookupOfAGridRow()
        {
            Client("CLI0000108", "Lookup Client", 1000);
            Settlement("2026990", "W", "2027-01-05", "2027-01-06");
            var page = Show("15-04-2026", "'CLI0000108'");
            // The grid row's settlement box carries its lookup query as the fourth CallAjax
            // argument; entities are decoded before matching, and the lazy group stops at the
            // closing ')"'.
            var call = Regex.Match(WebUtility.HtmlDecode(page.Html), "CallAjax\\(this,'GenericAjaxList',event,'(.*?)'\\)\"");
            Assert.True(call.Success, page.Html);
            Assert.Contains("id=\"grdPayout_ctl02_txtSettNoType_hidden\"", page.Html);
            // Escaped quotes (\') are turned back into plain ones and the query is URL-encoded,
            // with q filtering by number; the single answer line joins number~type and its shown
            // text.
            page.Get("Lookup.ashx?kind=GenericAjaxList&query=" + Uri.EscapeDataString(call.Groups[1].Value.Replace("\\'", "'")) + "&q=2026990");
            Assert.Equal("2026990~W|2026990W\n", page.Html);
        }

        [Fact]
        public void ClientListGoesThroughTheCallback()
        {
            var page = new PageClient().SignIn();
            page.Get(PagePath);
            // Posting __CALLBACKID=__Page makes an ASP.NET client callback without a button; the
            // "Clients~id;name,..." list comes back as Clients~ followed by the quoted IDs only.
            page.PostBack(Form("__CALLBACKID", "__Page", "__CALLBACKPARAM", "Clients~CLI0000101;Asha Payee,CLI0000102;Recalc A"));
            Assert.Contains("Clients~'CLI0000101','CLI0000102'", page.Html);
        }
    }
}
