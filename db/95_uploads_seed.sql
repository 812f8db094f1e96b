-- To try the uploads: two products the rate and margin files can name; a partner company with an NSE-CM
-- segment and its user (partner / partner), who imports trades there (MAREX page); a client whose trade code in the
-- demo company is linked to that segment, so that admin can pull the client's trades from it.
insert into Master_Products (Products_Name, Products_ShortName) values ('Reliance Industries Ltd', 'RELIANCE'), ('Infosys Ltd', 'INFY');

insert into tbl_master_company (cmp_internalId, cmp_Name, cmp_ExpiryDate) values ('COR0000005', 'Partner Securities Ltd', '2027-03-31');
insert into tbl_master_companyExchange (exch_internalId, exch_compId, exch_exchId, exch_segmentId, exch_membershipType)
values (51, 'COR0000005', 'EXN0000002', 'CM', 'Trading Member');
insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_branchId, user_lastCompany, user_lastSegement)
values (51, 'Partner Dealer', 'partner', 'partner', 1, 'COR0000005', 7);
insert into tbl_trans_access (acc_userid, acc_menuid) select 51, mnu_id from tbl_trans_menu where mnu_menulink = 'management/frm_inmxtrades.aspx';

insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_ucc, cnt_branchId) values ('CLE0000001', 'Ravi', 'Mehta', 'RM001', 1);
insert into CONFIG_TRADECODELINK (TradeCodeLink_CompanyId, TradeCodeLink_CustomerId, TradeCodeLink_OtherSegmentID) values ('COR0000001', 'CLE0000001', 51);
