-- Rows to try the export files and client records pages with: two clients in a group; an NSE F&O user (xts / xts) whose
-- company holds their F&O trades; a short delivery in the seeded BSE settlement, delivery pay-out
-- 2026-12-02; stocks pledged by one of the clients.
insert into tbl_master_contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_ucc, cnt_branchId)
values ('CLX0000001', 'Arjun', 'Mehta', 'AM101', 1), ('CLX0000002', 'Divya', 'Mehta', 'DM102', 1);
insert into tbl_master_groupmaster (gpm_code, gpm_description, gpm_Type) values ('FAM1', 'Mehta family', 'Family');
insert into tbl_trans_group (grp_contactId, grp_groupMaster)
select c, gpm_id from tbl_master_groupmaster, unnest(array['CLX0000001', 'CLX0000002']) c where gpm_code = 'FAM1';

insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_contactId, user_branchId, user_lastCompany, user_lastSegement)
values (56, 'F&O Desk', 'xts', 'xts', 'EMA0000056', 1, 'COR0000001', 9);
insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_branchId) values ('EMA0000056', 'Nikhil', 'Joshi', 1);
insert into tbl_master_email (eml_cntId, eml_email, eml_status) values ('EMA0000056', 'nikhil.joshi@example.com', 'Y');
insert into tbl_trans_access (acc_userid, acc_menuid) select 56, mnu_id from tbl_trans_menu;

insert into Trans_FOTrades (FOTrades_CompanyID, FOTrades_Segment, FOTrades_CustomerID, FOTrades_TradeDate,
    FOTrades_Instrument, FOTrades_Symbol, FOTrades_Expiry, FOTrades_Strike, FOTrades_OptionType,
    FOTrades_BuySell, FOTrades_Quantity, FOTrades_Price)
values ('COR0000001', 3, 'CLX0000001', '2026-12-14', 'FUTIDX', 'NIFTY', '2026-12-31', 0, 'XX', 'B', 75, 24000),
       ('COR0000001', 3, 'CLX0000001', '2026-12-15', 'OPTIDX', 'NIFTY', '2026-12-31', 24500, 'CE', 'S', 75, 120),
       ('COR0000001', 3, 'CLX0000002', '2026-12-15', 'FUTSTK', 'RELIANCE', '2027-01-28', 0, 'XX', 'B', 500, 1300);

insert into Trans_ClientDeliveries (ClientDeliveries_CompanyID, ClientDeliveries_Segment, ClientDeliveries_SettlementID,
    ClientDeliveries_CustomerID, ClientDeliveries_ISIN, ClientDeliveries_Quantity, ClientDeliveries_Received)
select 'COR0000001', 1, Settlements_ID, 'CLX0000002', 'INE002A01018', 100, 40 from Master_Settlements
where Settlements_Number = '2026240' and Settlements_TypeSuffix = 'D';

with m as (insert into Master_Products (Products_Name, Products_ShortName)
    values ('Reliance Industries Ltd', 'RELIANCE'), ('Infosys Ltd', 'INFY') returning Products_ID, Products_ShortName)
insert into Trans_PledgedStocks (PledgedStocks_CompanyID, PledgedStocks_SegmentID, PledgedStocks_CustomerID, PledgedStocks_ProductID,
    PledgedStocks_PurchaseDate, PledgedStocks_Quantity, PledgedStocks_PledgeDate, PledgedStocks_Pledgee)
select 'COR0000001', 2, 'CLX0000001', Products_ID, '2026-05-04', q, '2026-06-01', 'Demo Bank Ltd'
from m join (values ('RELIANCE', 100), ('INFY', 40)) v(s, q) on Products_ShortName = s;
