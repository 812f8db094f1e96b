-- A small seed so that a person can sign in (admin / admin) and try the pages:
-- one company with its BSE and NSE segments, one financial year, one settlement, one branch, one currency.
insert into tbl_master_company (cmp_internalId, cmp_Name, cmp_ExpiryDate)
values ('COR0000001', 'Demo Broking Ltd', '2027-03-31');

insert into tbl_master_exchange (exh_cntId, exh_shortName)
values ('EXB0000001', 'BSE'), ('EXN0000002', 'NSE');

insert into tbl_master_segment (seg_id, seg_name, seg_ExchangeSegmentID)
values (18, 'BSE-CM', 4), (7, 'NSE-CM', 1), (9, 'NSE-FO', 2);

insert into tbl_master_companyExchange (exch_internalId, exch_compId, exch_exchId, exch_segmentId, exch_membershipType)
values (1, 'COR0000001', 'EXB0000001', 'CM', 'Clearing Member'),
       (2, 'COR0000001', 'EXN0000002', 'CM', 'Clearing Member'),
       (3, 'COR0000001', 'EXN0000002', 'FO', 'Clearing Member');

insert into Master_FinYear (FinYear_Code, FinYear_StartDate, FinYear_EndDate)
values ('2026-2027', '2026-04-01', '2027-03-31 23:59:59');

insert into Master_Settlements (Settlements_ExchangeSegmentID, Settlements_FinYear, Settlements_Type, Settlements_Number,
    Settlements_TypeSuffix, Settlements_StartDateTime, Settlements_EndDateTime, Settlements_FundsPayin,
    Settlements_FundsPayout, Settlements_DeliveryPayin, Settlements_DeliveryPayout, Settlements_CustConfirmDate,
    Settlements_IsLocked)
values (4, '2026-2027', 'Normal Rolling Auction', '2026240', 'D', '2026-12-01', '2026-12-01', '2026-12-02', '2026-12-02',
        '2026-12-02', '2026-12-02', '2026-12-01', 'N');

insert into tbl_master_branch (branch_id, branch_description, branch_parentId, branch_code) values (1, 'Head Office', 0, 'HO');

insert into Master_Currency (Currency_ID, Currency_Name, Currency_Symbol) values (1, 'Indian Rupee', 'INR');

insert into tbl_master_user (user_id, user_name, user_loginId, user_password, user_contactId, user_branchId,
    user_lastCompany, user_lastSegement)
values (1, 'Administrator', 'admin', 'admin', 'EMA0000001', 1, 'COR0000001', 18);
insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_branchId) values ('EMA0000001', 'Kiran', 'Desai', 1);
insert into tbl_master_email (eml_cntId, eml_email, eml_status) values ('EMA0000001', 'kiran.desai@example.com', 'Y');

-- the administrator may open every page
insert into tbl_trans_menu (mnu_id, mnu_menulink)
select row_number() over (order by link), link from unnest(array[
    'management/clearingtax.aspx', 'management/dutyratesmaster_int.aspx', 'management/frm_inmxtrades.aspx',
    'management/generatepayout_cm.aspx', 'management/hrcostemployee.aspx', 'management/obligationstatementcm.aspx',
    'management/offlineclient_nominee.aspx', 'management/pledgeentry.aspx', 'management/secondholder.aspx',
    'management/shortagereportingtonse.aspx', 'management/tradesiframe.aspx', 'management/calendar.aspx',
    'management/customfiles.aspx', 'management/frmnsdlclients_jointholders.aspx',
    'management/frmpullothermarkettrades.aspx', 'management/frm_inpxclosingrates.aspx',
    'management/frm_importepi.aspx', 'management/frm_kgiclosingrates.aspx',
    'management/frm_insurancecommission_payablesetup.aspx', 'management/frm_legendpopup.aspx',
    'management/management_frm_importnmassmargin.aspx', 'reports/obligationstatementfo_int.aspx',
    'reports/positionfilexts.aspx']) as link;
insert into tbl_trans_access (acc_userid, acc_menuid) select 1, mnu_id from tbl_trans_menu;

insert into Master_Exchange (Exchange_ID, Exchange_Name, Exchange_ShortName)
values (1, 'Bombay Stock Exchange', 'BSE'), (2, 'National Stock Exchange', 'NSE');
