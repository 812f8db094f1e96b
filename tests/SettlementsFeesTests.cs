/*
 * Covers the settlement calendar, clearing fee, duty rate and insurance commission pages and their
 * look-ups by driving them through PageClient. Unlike the pay-out tests, Form rebuilds each post
 * from the whole rendered page, so a post sends back what a browser would, with only the named
 * fields changed. Each test seeds or clears its own rows through Db. It signs in as the seeded
 * administrator or a user it inserts, then checks the response HTML and the stored rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace BackOffice.Tests
{
    public class SettlementsFeesTests
    {
        /// <summary>What a browser posts from the page: text and hidden inputs, checked boxes, selected options (not disabled ones).</summary>
        static Dictionary<string, string> Form(string html, params string[] changes)
        {
            var form = new Dictionary<string, string>();
            // One match is either a single input tag or a whole select element; Singleline lets
            // the lazy .*? cross line breaks and stop at the first </select>.
            foreach (Match m in Regex.Matches(html, "<input[^>]*>|<select.*?</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                // tag is only the opening tag, so option attributes never count as the select's
                // own; a missing type counts as text.
                string tag = Regex.Match(m.Value, "^<[^>]*>").Value, name = Attr(tag, "name"), type = Attr(tag, "type") ?? "text";
                // Nameless tags and any tag whose text contains "disabled" are left out, as a
                // browser leaves out disabled controls.
                if (name == null || tag.Contains("disabled")) continue;
                if (tag.StartsWith("<select"))
                {
                    var option = Regex.Match(m.Value, "<option[^>]*selected[^>]*>");
                    // The selected option's value is taken, else the first option's; an option
                    // without a value attribute gives null.
                    form[name] = Attr(option.Success ? option.Value : Regex.Match(m.Value, "<option[^>]*>").Value, "value");
                }
                else if (type == "text" || type == "hidden") form[name] = Attr(tag, "value") ?? "";
                else if (tag.Contains(" checked")) form[name] = Attr(tag, "value") ?? "on";
            }
            // Changes are name and value pairs that add to or replace parsed fields; an odd count
            // throws on the missing value.
            for (int i = 0; i < changes.Length; i += 2) form[changes[i]] = changes[i + 1];
            return form;
        }

        static string Attr(string tag, string name)
        {
            // The leading \s keeps the name from matching inside an attribute such as data-name;
            // the name goes into the pattern unescaped, so it must hold no regex characters. A
            // missing attribute gives null.
            var m = Regex.Match(tag ?? "", "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        #region Settlements

        [Fact]
        public void AddsThenEditsSettlement()
        {
            // Both numbers are cleared because the test creates 2026701 and then renumbers it to
            // 2026702.
            Db.Execute("delete from Master_Settlements where Settlements_Number in ('2026701', '2026702')");
            var page = new PageClient().SignIn();
            page.Get("management/calendar.aspx?id=ADD/18");
            // Type and suffix are posted together as the dropdown value "Normal Rolling[W]"; the
            // stored row must split them into type Normal Rolling and suffix W, in segment 4.
            page.PostBack(Form(page.Html, "ddltype", "Normal Rolling[W]", "txtnumber", "2026701", "Dateedit", "2026-12-14"), button: "btnSave");
            // On success the response closes the pop-up through parent.editwin.close().
            Assert.Contains("parent.editwin.close()", page.Html);
            var id = Db.Scalar("select Settlements_ID from Master_Settlements where Settlements_Number = '2026701' and Settlements_TypeSuffix = 'W' "
                + "and Settlements_Type = 'Normal Rolling' and Settlements_ExchangeSegmentID = 4 and Settlements_StartDateTime = '2026-12-14'");

            // another user edits it: the creator stays, the editor is the last modifier
            Db.Execute("update Master_Settlements set Settlements_CreateUser = 56 where Settlements_ID = $1", id);
            page.Get("management/calendar.aspx?id=" + id);
            // Only the number and the lock box change; the parsed dropdown must already hold the
            // stored type and suffix.
            var form = Form(page.Html, "txtnumber", "2026702", "chklock", "on");
            Assert.Equal("Normal Rolling[W]", form["ddltype"]);
            page.PostBack(form, button: "btnSave");
            // The saved row must keep creator 56 and record user 1 as last modifier, along with
            // the new number and the lock.
            Assert.Equal("Y", Db.Scalar("select Settlements_IsLocked from Master_Settlements where Settlements_ID = $1 and Settlements_Number = '2026702' "
                + "and Settlements_CreateUser = 56 and Settlements_LastModifyUser = 1", id));
            // a locked settlement locks the trades up to its end for every later sign-in
            Db.Execute("delete from Master_Settlements where Settlements_ID = $1", id);
        }

        [Fact]
        public void DuplicateNumberAndTypeRefused()
        {
            // 2026711 already exists as Normal Rolling W, so adding the same number and type must
            // be refused.
            Db.Execute("delete from Master_Settlements where Settlements_Number = '2026711'");
            Db.Execute("insert into Master_Settlements (Settlements_ExchangeSegmentID, Settlements_FinYear, Settlements_Type, Settlements_Number, "
                + "Settlements_TypeSuffix) values (4, '2026-2027', 'Normal Rolling', '2026711', 'W')");
            var page = new PageClient().SignIn();
            page.Get("management/calendar.aspx?id=ADD/18");
            page.PostBack(Form(page.Html, "ddltype", "Normal Rolling[W]", "txtnumber", "2026711"), button: "btnSave");
            Assert.Contains("Number And Type Combination Alredy Exists", page.Html);
            // The refusal leaves one row, not two.
            Assert.Equal(1L, Db.Scalar("select count(*) from Master_Settlements where Settlements_Number = '2026711'"));
        }

        [Theory]
        [InlineData("admin", 4, "Normal Rolling(T+1) ", "M", "Normal Rolling(T+1) [M]")]
        [InlineData("admin", 4, "Trade For Trade(T+1) ", "N", "Trade For Trade(T+1) [N]")]
        [InlineData("nsecash", 1, "TFT Auction/BuyBack", "X", "TFT Auction/BuyBack[X]")]
        [InlineData("nsecash", 1, "Normal Rolling(T+0) ", "5", "Normal Rolling(T+0) [5]")]
        public void EditShowsAndKeepsTheStoredType(string user, int segment, string type, string suffix, string shown)
        {
            // The fixed IDs are cleared first so reruns start clean; access rows go before their
            // user row.
            Db.Execute("delete from Master_Settlements where Settlements_Number = '2026731'");
            Db.Execute("delete from tbl_trans_access where acc_userid = 922; delete from tbl_master_user where user_id = 922");
            // A second user with last segment 7 and access to every menu entry; the theory runs
            // each type both as this user and as the administrator.
            Db.Execute("insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_branchId, user_lastCompany, user_lastSegement) "
                + "values (922, 'NSE cash desk', 'nsecash', 'nsecash', 1, 'COR0000001', 7)");
            Db.Execute("insert into tbl_trans_access (acc_userid, acc_menuid) select 922, mnu_id from tbl_trans_menu");
            // Types are stored exactly as given, trailing space included; the returned ID opens
            // the edit page.
            var id = Db.Scalar("insert into Master_Settlements (Settlements_ExchangeSegmentID, Settlements_FinYear, Settlements_Type, Settlements_Number, "
                + "Settlements_TypeSuffix, Settlements_StartDateTime, Settlements_EndDateTime, Settlements_FundsPayin, Settlements_FundsPayout, "
                + "Settlements_DeliveryPayin, Settlements_DeliveryPayout, Settlements_CustConfirmDate) values ($1, '2026-2027', $2, '2026731', $3, "
                + "'2026-12-21', '2026-12-21', '2026-12-22', '2026-12-22', '2026-12-22', '2026-12-22', '2026-12-22') returning Settlements_ID", segment, type, suffix);
            // Example: type "Normal Rolling(T+1) " with suffix M must show as "Normal Rolling(T+1)
            // [M]" and, posted back unchanged, store "Normal Rolling(T+1) |M" with the space kept.
            var page = new PageClient().SignIn(user, user);
            page.Get("management/calendar.aspx?id=" + id);
            var form = Form(page.Html);
            page.PostBack(form, button: "btnSave");
            var saved = Db.Scalar("select Settlements_Type || '|' || Settlements_TypeSuffix from Master_Settlements where Settlements_ID = $1", id);
            // The row is deleted before the asserts, so a failing assertion does not leave it
            // behind.
            Db.Execute("delete from Master_Settlements where Settlements_ID = $1", id);
            Assert.Equal(shown, form["ddltype"]);
            Assert.Equal(type + "|" + suffix, saved);
        }

        [Fact]
        public void FailedAddIsReportedAndTheWindowStaysOpen()
        {
            // the next number after 9999999 does not fit the number column, so the add of an empty number fails
            Db.Execute("delete from Master_Settlements where Settlements_Number = '9999999'");
            Db.Execute("insert into Master_Settlements (Settlements_ExchangeSegmentID, Settlements_FinYear, Settlements_Type, Settlements_Number, "
                + "Settlements_TypeSuffix) values (4, '2026-2027', 'ITP SME Segment', '9999999', 'I')");
            var page = new PageClient().SignIn();
            page.Get("management/calendar.aspx?id=ADD/18");
            page.PostBack(Form(page.Html, "ddltype", "ITP SME Segment[I]", "txtnumber", ""), button: "btnSave");
            // Cleanup happens before the asserts so the preset row never stays.
            Db.Execute("delete from Master_Settlements where Settlements_Number = '9999999'");
            // The failure must appear as an alert script, and the pop-up must not be closed.
            Assert.Contains("<script language='javascript'>alert(\"", page.Html);
            Assert.DoesNotContain("editwin.close()", page.Html);
        }

        [Fact]
        public void ExpiredSessionSignsOff()
        {
            // Without SignIn there is no session cookie; the page still answers 200 and signs off
            // through script.
            var page = new PageClient();
            page.Get("management/calendar.aspx?id=ADD/18");
            Assert.Equal(200, (int)page.Response.StatusCode);
            Assert.Contains("SignOff();", page.Html);
        }

        [Fact]
        public void AddsYearlyFuturesSettlementForNonCashSegment()
        {
            // Both the year's settlements and the year itself are removed so the Master_FinYear
            // insert does not collide on a rerun.
            Db.Execute("delete from Master_Settlements where Settlements_FinYear = '2031-2032'; delete from Master_FinYear where FinYear_Code = '2031-2032'");
            Db.Execute("insert into Master_FinYear values ('2031-2032', '2031-04-01', '2032-03-31')");
            Db.Execute("delete from tbl_trans_access where acc_userid = 907; delete from tbl_master_user where user_id = 907");
            // User 907 has last segment 9 and access to every menu entry, and the add page is
            // opened with ADD/9.
            Db.Execute("insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_branchId, user_lastCompany, user_lastSegement) "
                + "values (907, 'F&O desk', 'fodesk', 'pw907', 1, 'COR0000001', 9)");
            Db.Execute("insert into tbl_trans_access (acc_userid, acc_menuid) select 907, mnu_id from tbl_trans_menu");
            var page = new PageClient().SignIn("fodesk", "pw907");
            page.Get("management/calendar.aspx?id=ADD/9");
            // Posting btnSub with only the year picked must create a Futures settlement with
            // suffix F numbered 2031001 in segment 2, starting on 2031-04-01, the year's first
            // day.
            page.PostBack(Form(page.Html, "cmbFinYear", "2031-2032"), button: "btnSub");
            Assert.Equal(1L, Db.Scalar("select count(*) from Master_Settlements where Settlements_FinYear = '2031-2032' and Settlements_ExchangeSegmentID = 2 "
                + "and Settlements_Number = '2031001' and Settlements_Type = 'Futures' and Settlements_TypeSuffix = 'F' and Settlements_StartDateTime = '2031-04-01'"));
        }

        #endregion

        #region Clearing fees

        [Fact]
        public void AddsThenEditsClearingFee()
        {
            // The row is cleared by narration, the field this test alone uses.
            Db.Execute("delete from Config_ClearingFee where ClearingFee_BillNarration = 'F add'");
            var page = new PageClient().SignIn();
            page.Get("management/ClearingTax.aspx?id=ADD");
            // Look-up boxes post their codes through the _hidden inputs: group RETAIL and exchange
            // 1.
            page.PostBack(Form(page.Html, "txtGroup_hidden", "RETAIL", "TxtNarration", "F add", "ddlProductType", "E", "TxtExchange_hidden", "1",
                "TxtFeeRate", "0.25", "ddlcalculatedOn", "2", "dtFrom", "2026-11-01"), button: "Button1");
            // winclose() in the response marks a successful save.
            Assert.Contains("winclose()", page.Html);
            // The stored row must carry company COR0000001 and segment 1 besides the posted group,
            // rate and calculation basis.
            var id = Db.Scalar("select ClearingFee_ID from Config_ClearingFee where ClearingFee_BillNarration = 'F add' and ClearingFee_CompanyID = 'COR0000001' "
                + "and ClearingFee_SegmentID = 1 and ClearingFee_GroupCode = 'RETAIL' and ClearingFee_Rate = 0.25 and ClearingFee_CalculateOn = 2");

            page.Get("management/ClearingTax.aspx?id=" + id);
            // On edit, the look-ups show name[code] text built from the stored codes.
            Assert.Contains("Retail clients[RETAIL]", page.Html);
            Assert.Contains("Bombay Stock Exchange[BSE]", page.Html);
            // Only the rate changes; every other field comes from the edit page, so exchange and
            // start date must survive the save, with user 1 as modifier.
            page.PostBack(Form(page.Html, "TxtFeeRate", "0.3"), button: "Button1");
            Assert.Equal(1L, Db.Scalar("select count(*) from Config_ClearingFee where ClearingFee_ID = $1 and ClearingFee_Rate = 0.3 "
                + "and ClearingFee_ExchangeID = 1 and ClearingFee_DateFrom = '2026-11-01' and ClearingFee_ModifyUser = 1", id));
        }

        [Fact]
        public void DuplicateClearingFeeRefused()
        {
            // All type O rows go, so the count below sees only the preset row and any duplicate.
            Db.Execute("delete from Config_ClearingFee where ClearingFee_ProductType = 'O'");
            // The preset row's other columns are set to match what the add post below leaves in
            // its untouched fields, so the two collide.
            Db.Execute("insert into Config_ClearingFee (ClearingFee_CompanyID, ClearingFee_SegmentID, ClearingFee_GroupCode, ClearingFee_ProductType, "
                + "ClearingFee_ProductID, ClearingFee_ExchangeID, ClearingFee_TradeType, ClearingFee_TranType, ClearingFee_DateFrom) "
                + "values ('COR0000001', 1, '', 'O', 0, 0, '0', '0', '2026-10-01')");
            var page = new PageClient().SignIn();
            page.Get("management/ClearingTax.aspx?id=ADD");
            page.PostBack(Form(page.Html, "ddlProductType", "O", "TxtFeeRate", "1", "dtFrom", "2026-10-01"), button: "Button1");
            // The refusal shows as ALERT('') and adds no row.
            Assert.Contains("ALERT('')", page.Html);
            Assert.Equal(1L, Db.Scalar("select count(*) from Config_ClearingFee where ClearingFee_ProductType = 'O'"));
        }

        [Fact]
        public void UnreadableFeeRateIsReported()
        {
            Db.Execute("delete from Config_ClearingFee where ClearingFee_BillNarration = 'F rate'");
            var page = new PageClient().SignIn();
            page.Get("management/ClearingTax.aspx?id=ADD");
            // The array ends with the field name TxtFeeRate; Append adds its value without
            // changing the array, so the same prefix serves the bad and the good add.
            var fields = new[] { "TxtNarration", "F rate", "ddlProductType", "F", "dtFrom", "2026-09-07", "TxtFeeRate" };
            // "1.2.5" does not parse as a rate: the page must alert and not close.
            page.PostBack(Form(page.Html, fields.Append("1.2.5").ToArray()), button: "Button1");
            Assert.Contains("<script language='javascript'>alert(\"", page.Html);
            Assert.DoesNotContain("<script>winclose();</script>", page.Html);
            page.Get("management/ClearingTax.aspx?id=ADD");
            // A fresh add page, then the readable rate 0.2, which is stored.
            page.PostBack(Form(page.Html, fields.Append("0.2").ToArray()), button: "Button1");
            var id = Db.Scalar("select ClearingFee_ID from Config_ClearingFee where ClearingFee_BillNarration = 'F rate'");

            page.Get("management/ClearingTax.aspx?id=" + id);
            // On edit, an unreadable "0.3.1" must alert as well and leave the stored rate at 0.2.
            page.PostBack(Form(page.Html, "TxtFeeRate", "0.3.1"), button: "Button1");
            Assert.Contains("<script language='javascript'>alert(\"", page.Html);
            Assert.DoesNotContain("<script>winclose();</script>", page.Html);
            Assert.Equal(0.2m, Db.Scalar("select ClearingFee_Rate from Config_ClearingFee where ClearingFee_ID = $1", id));
        }

        [Fact]
        public void RateTypeRefillsCalculateOn()
        {
            var page = new PageClient().SignIn();
            page.Get("management/ClearingTax.aspx?id=ADD");
            // Changing ddlRateType posts it as event target; value 2 must refill ddlcalculatedOn
            // so that its first option is 3 Market-Value, followed by 4 Unit-Price.
            page.PostBack(Form(page.Html, "ddlRateType", "2"), eventTarget: "ddlRateType");
            Assert.Matches("id=\"ddlcalculatedOn\"[^>]*>\\s*<option[^>]*value=\"3\"[^>]*>Market-Value</option>\\s*<option value=\"4\">Unit-Price", page.Html);
            Assert.Contains("HideAfterReload();", page.Html);
        }

        #endregion

        #region Duty rates, insurance commission

        [Fact]
        public void ListsFiltersExportsAndDeletesDutyRates()
        {
            // Rate rows go before their product row.
            Db.Execute("delete from Trans_IntDutyRates where IntDutyRates_AssetID = 9502; delete from Master_Products where Products_ID = 9502");
            Db.Execute("insert into Master_Products values (9502, 'F duty scrip', 'FDS')");
            // One rate of 0.02 for asset 9502 in segment 4, dated 2 May 2026.
            Db.Execute("insert into Trans_IntDutyRates (IntDutyRates_ExchangeSegmentID, IntDutyRates_Date, IntDutyRates_AssetID, IntDutyRates_ExchangeFrom, "
                + "IntDutyRates_ExchangeTo, IntDutyRates_Rate) values (4, '2026-05-02', 9502, 2, 1, 0.02)");
            var page = new PageClient().SignIn();
            page.Get("management/DutyRatesMaster_Int.aspx");
            // Products are listed as "name [ code ]" and dates as dd MMM yyyy.
            Assert.Contains("F duty scrip [ FDS ]", page.Html);
            Assert.Contains("02 May 2026", page.Html);
            // CB:s goes to the grid as event argument before filtering; each reply replaces Html,
            // whose fields feed the next post.
            page.PostBack(eventTarget: "grid", eventArgument: "CB:s");
            // grid$fr2 set to "F duty" with the FR argument filters the list down to the seeded
            // product.
            page.PostBack(Form(page.Html, "grid$fr2", "F duty"), eventTarget: "grid", eventArgument: "FR");
            Assert.Contains("F duty scrip", page.Html);
            Assert.DoesNotContain("Infosys", page.Html);
            // The export with value 4 must hold the filtered rows only.
            page.PostBack(Form(page.Html, "cmbExport", "4"), eventTarget: "cmbExport");
            Assert.Contains("F duty scrip [ FDS ]", page.Html);
            Assert.DoesNotContain("Infosys", page.Html);
            // A fresh Get drops the filter; DEL:0 deletes the grid's first row, so the count
            // reaching zero needs that row to be the seeded rate.
            page.Get("management/DutyRatesMaster_Int.aspx");
            page.PostBack(eventTarget: "grid", eventArgument: "DEL:0");
            Assert.Equal(0L, Db.Scalar("select count(*) from Trans_IntDutyRates where IntDutyRates_AssetID = 9502"));
        }

        [Fact]
        public void ListsPayableSetupOfPickedInsurer()
        {
            // Only rows of insurer RP00000902 are cleared; one scheme is seeded with policy year
            // 1, rate 30, from 1 June 2026.
            Db.Execute("delete from Config_InsCommissionPayable where InsCommPay_InsurerID = 'RP00000902'");
            Db.Execute("insert into Config_InsCommissionPayable (InsCommPay_CompanyID, InsCommPay_InsurerID, InsCommPay_Scheme, InsCommPay_PolicyYear, "
                + "InsCommPay_Rate, InsCommPay_DateFrom) values ('COR0000001', 'RP00000902', 'F endowment', 1, 30, '2026-06-01')");
            var page = new PageClient().SignIn();
            page.Get("management/frm_insurancecommission_PayableSetup.aspx");
            Assert.Contains("Demo Broking Ltd", page.Html);
            // Picking the insurer sets the look-up's hidden code, and the grid is called back with
            // CB:; the list must then hold the seeded scheme and not Term Plan.
            page.PostBack(Form(page.Html, "txtInsuranceCompany_hidden", "RP00000902"), eventTarget: "grdInsRecSetup", eventArgument: "CB:");
            Assert.Contains("F endowment", page.Html);
            Assert.Contains("01 Jun 2026", page.Html);
            Assert.DoesNotContain("Term Plan", page.Html);
        }

        #endregion

        #region Look-ups and selection list

        [Fact]
        public void GroupHrchyCHLookupOfClearingTax()
        {
            Db.Execute("delete from Master_ChargeGroup where ChargeGroup_Code = 'FGRP'");
            Db.Execute("insert into Master_ChargeGroup values ('FGRP', 'F charge group', '2')");
            var page = new PageClient().SignIn();
            page.Get("management/ClearingTax.aspx?id=ADD");
            // The page must load the shared lookup.js script that holds CallAjax.
            Assert.Contains("src=\"../js/lookup.js\"", page.Html);
            // Apostrophes in the attribute come HTML-encoded as &#39;, so they are replaced before
            // the handler text is matched.
            Assert.Contains("onkeyup=\"CallAjax(this,'GroupHrchyCH',event)\"", page.Html.Replace("&#39;", "'"));
            // The handler's request: kind GroupHrchyCH with "F charge" finds the seeded group,
            // returned as code|name[code] with one line per row.
            page.Get("Lookup.ashx?kind=GroupHrchyCH&q=F%20charge");
            Assert.Equal("FGRP|F charge group[FGRP]\n", page.Html);
        }

        [Fact]
        public void GetAllGroupLookupOfInsuranceSetup()
        {
            Db.Execute("delete from Tbl_master_Contact where cnt_internalId in ('RP00000902', 'CL00000902')");
            // Two contacts share the first name Fair but differ in contact type.
            Db.Execute("insert into Tbl_master_Contact (cnt_id, cnt_internalId, cnt_firstName, cnt_lastName, cnt_contactType) "
                + "values (9902, 'RP00000902', 'Fair', 'Assurance', 'Relationship Partner'), (9903, 'CL00000902', 'Fair', 'Client', 'Customer')");
            var page = new PageClient().SignIn();
            page.Get("management/frm_insurancecommission_PayableSetup.aspx");
            Assert.Contains("src=\"../js/lookup.js\"", page.Html);
            Assert.Contains("ShowInsurerCompany(this,'GetAllGroup',event,'Relationship Partner')", page.Html.Replace("&#39;", "'"));
            // type=Relationship Partner limits the answer to the partner, so the Customer contact
            // must not appear; each line is ID|first and last name.
            page.Get("Lookup.ashx?kind=GetAllGroup&type=Relationship%20Partner&q=Fair");
            Assert.Equal("RP00000902|Fair Assurance\n", page.Html);
        }

        [Fact]
        public void ClearingTaxCallServerEchoesSelectedScrips()
        {
            var page = new PageClient().SignIn();
            page.Get("management/ClearingTax.aspx?id=ADD");
            // The page must render the client callback function and the list's SendList call.
            Assert.Contains("function CallServer(arg, context)", page.Html);
            Assert.Contains("SendList('Scrips','lstScrips')", page.Html);
            // The callback parameter "Scrips~id;name,..." posted with __CALLBACKID __Page must
            // come back exactly as sent.
            page.PostBack(Form(page.Html, "__CALLBACKID", "__Page", "__CALLBACKPARAM", "Scrips~9501;Infosys Ltd,9502;F duty scrip"));
            Assert.Contains("Scrips~9501;Infosys Ltd,9502;F duty scrip", page.Html);
        }

        #endregion
    }
}
