-- A small F&O seed for the F&O obligation statement: the company's CIN, the NSE-FO compliance officer, a header
-- and a footer, two clients (one in group FAM01 of type Family) with NIFTY futures and option trades on
-- 01-Dec-2026 and 02-Dec-2026 and the settlement prices of those days.
update tbl_master_company set cmp_CIN = 'U67120MH2020PLC000001' where cmp_internalId = 'COR0000001';
update tbl_master_companyExchange set exch_complianceName = 'R. Mehta', exch_complianceMobile = '9820000001',
    exch_complianceEmail = 'compliance@example.com' where exch_internalId = 3;
update tbl_master_branch set branch_cpEmail = 'ho@example.com' where branch_id = 1;

insert into Master_HeaderFooter (HeaderFooter_Type, HeaderFooter_Text)
values ('H', 'Demo Broking Ltd - Member NSE F&O'), ('F', 'Please report discrepancies within 7 days.');

insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_ucc, cnt_branchId)
values ('CLF0000001', 'Anil', 'Shah', 'FO001', 1), ('CLF0000002', 'Meena', 'Iyer', 'FO002', 1);
insert into tbl_master_email (eml_cntId, eml_email, eml_status)
values ('CLF0000001', 'anil.shah@example.com', 'Y'), ('CLF0000002', 'meena.iyer@example.com', 'Y');
insert into tbl_master_groupmaster (gpm_code, gpm_description, gpm_Type, gpm_emailId)
values ('FAM01', 'Shah family', 'Family', 'shah.family@example.com');
insert into tbl_trans_group (grp_contactId, grp_groupMaster) select 'CLF0000001', gpm_id from tbl_master_groupmaster where gpm_code = 'FAM01';

insert into Trans_FOTrades (FOTrades_CompanyID, FOTrades_Segment, FOTrades_CustomerID, FOTrades_TradeDate, FOTrades_Symbol,
    FOTrades_Expiry, FOTrades_Strike, FOTrades_OptionType, FOTrades_BuySell, FOTrades_Quantity, FOTrades_Price, FOTrades_Instrument)
values ('COR0000001', 3, 'CLF0000001', '2026-12-01', 'NIFTY', '2026-12-31', 0, 'XX', 'B', 75, 26000, 'FUTIDX'),
       ('COR0000001', 3, 'CLF0000001', '2026-12-02', 'NIFTY', '2026-12-31', 0, 'XX', 'S', 25, 26150, 'FUTIDX'),
       ('COR0000001', 3, 'CLF0000002', '2026-12-01', 'NIFTY', '2026-12-31', 26000, 'CE', 'B', 150, 120, 'OPTIDX'),
       ('COR0000001', 3, 'CLF0000002', '2026-12-02', 'NIFTY', '2026-12-31', 26000, 'CE', 'S', 75, 135.5, 'OPTIDX');
insert into Trans_FOSettlementPrice (FOSettlementPrice_Date, FOSettlementPrice_Symbol, FOSettlementPrice_Expiry,
    FOSettlementPrice_Strike, FOSettlementPrice_OptionType, FOSettlementPrice_Price)
values ('2026-12-01', 'NIFTY', '2026-12-31', 0, 'XX', 26080), ('2026-12-02', 'NIFTY', '2026-12-31', 0, 'XX', 26120),
       ('2026-12-01', 'NIFTY', '2026-12-31', 26000, 'CE', 128), ('2026-12-02', 'NIFTY', '2026-12-31', 26000, 'CE', 131);
