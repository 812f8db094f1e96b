-- Seed rows to try the charges pages: a scrip, a charge group, accounts, a duty rate, an insurer
-- (a Relationship Partner contact) with its payable commission set-up.
insert into Master_Products (Products_ID, Products_Name, Products_ShortName) values (9501, 'Infosys Ltd', 'INFY');
insert into Master_ChargeGroup (ChargeGroup_Code, ChargeGroup_Name, ChargeGroup_Type) values ('RETAIL', 'Retail clients', '2');
insert into Master_MainAccount (MainAccount_AccountCode, MainAccount_Name) values ('CLGCHG', 'Clearing charges');
insert into Master_SubAccount (SubAccount_Code, SubAccount_Name) values ('CLGBSE', 'BSE clearing charges');
insert into Trans_IntDutyRates (IntDutyRates_ExchangeSegmentID, IntDutyRates_Date, IntDutyRates_AssetID, IntDutyRates_ExchangeFrom,
    IntDutyRates_ExchangeTo, IntDutyRates_Rate) values (4, '2026-04-01', 9501, 1, 2, 0.0125);
insert into Tbl_master_Contact (cnt_id, cnt_internalId, cnt_firstName, cnt_lastName, cnt_contactType)
values (9501, 'RP00000001', 'Sunrise Life', 'Insurance', 'Relationship Partner');
insert into Config_InsCommissionPayable (InsCommPay_CompanyID, InsCommPay_InsurerID, InsCommPay_Scheme, InsCommPay_PolicyYear,
    InsCommPay_Rate, InsCommPay_DateFrom)
values ('COR0000001', 'RP00000001', 'Term Plan', 1, 25, '2026-04-01'), ('COR0000001', 'RP00000001', 'Term Plan', 2, 7.5, '2026-04-01');
