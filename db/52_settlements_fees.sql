-- Settlements (management/calendar.aspx), clearing-fee set-ups (management/ClearingTax.aspx) and the
-- insurance commission payable set-up (management/frm_insurancecommission_PayableSetup.aspx).
alter table Master_Settlements add column Settlements_LastModifyUser int, add column Settlements_LastModifyDateTime datetime;

-- Adds a settlement; rt = 0 when the segment already has that number and type (suffix), else the new Settlements_ID.
-- Without a number it takes the next one of the segment, type and financial year (<first year>001 for the first).
create function "SettlementInsert"(settlements_exchangesegmentid int, settlements_type varchar, settlements_typesuffix varchar,
    settlements_startdatetime varchar, settlements_enddatetime varchar, settlements_fundspayin varchar,
    settlements_fundspayout varchar, settlements_deliverypayin varchar, settlements_deliverypayout varchar,
    settlements_custconfirmdate varchar, settlements_islocked varchar, settlements_createuser int,
    settlements_createdatetime timestamp, settlements_lastmodifyuser varchar, settlements_finyear varchar,
    settlements_number varchar default null, out rt int)
language plpgsql as $$
#variable_conflict use_variable
declare
    n varchar := nullif(trim(settlements_number), '');
begin
    if n is null then
        select coalesce(max(s.Settlements_Number::int) + 1, (left(settlements_finyear, 4) || '001')::int)::varchar into n
        from Master_Settlements s
        where s.Settlements_ExchangeSegmentID = settlements_exchangesegmentid and s.Settlements_TypeSuffix = settlements_typesuffix
          and s.Settlements_FinYear = settlements_finyear and s.Settlements_Number ~ '^[0-9]+$';
    end if;
    if exists (select 1 from Master_Settlements s where s.Settlements_ExchangeSegmentID = settlements_exchangesegmentid
               and s.Settlements_Number = n and s.Settlements_TypeSuffix = settlements_typesuffix) then
        rt := 0;
        return;
    end if;
    insert into Master_Settlements (Settlements_ExchangeSegmentID, Settlements_FinYear, Settlements_Type, Settlements_Number,
        Settlements_TypeSuffix, Settlements_StartDateTime, Settlements_EndDateTime, Settlements_FundsPayin, Settlements_FundsPayout,
        Settlements_DeliveryPayin, Settlements_DeliveryPayout, Settlements_CustConfirmDate, Settlements_IsLocked,
        Settlements_CreateUser, Settlements_CreateDateTime, Settlements_LastModifyUser)
    values (settlements_exchangesegmentid, settlements_finyear, settlements_type, n, settlements_typesuffix,
        nullif(settlements_startdatetime, '')::timestamp, nullif(settlements_enddatetime, '')::timestamp,
        nullif(settlements_fundspayin, '')::timestamp, nullif(settlements_fundspayout, '')::timestamp,
        nullif(settlements_deliverypayin, '')::timestamp, nullif(settlements_deliverypayout, '')::timestamp,
        nullif(settlements_custconfirmdate, '')::timestamp, settlements_islocked, settlements_createuser,
        settlements_createdatetime, nullif(settlements_lastmodifyuser, '')::int)
    returning Settlements_ID into rt;
end $$;

-- Charge groups (type 2: clearing charges), sub-accounts and the clearing-fee set-ups (main accounts: 55_payout.sql).
create table Master_ChargeGroup (
    ChargeGroup_Code varchar(20) primary key,
    ChargeGroup_Name varchar(100),
    ChargeGroup_Type varchar(2)
);
create table Master_SubAccount (
    SubAccount_Code varchar(20) primary key,
    SubAccount_Name varchar(100)
);

create table Config_ClearingFee (
    ClearingFee_ID serial primary key,
    ClearingFee_CompanyID varchar(10),
    ClearingFee_SegmentID int,                -- tbl_master_companyExchange.exch_internalId (Session usersegid)
    ClearingFee_GroupCode varchar(20),        -- Master_ChargeGroup.ChargeGroup_Code, '' for all
    ClearingFee_BillNarration varchar(100),
    ClearingFee_MainAccount varchar(20),
    ClearingFee_SubAccount varchar(20),
    ClearingFee_ProductType varchar(10),
    ClearingFee_ProductID int,                -- 0: all scrips
    ClearingFee_ExchangeID int,               -- 0: any
    ClearingFee_TradeType varchar(10),
    ClearingFee_TranType varchar(10),
    ClearingFee_Rate numeric(18, 6),
    ClearingFee_RateType int,                 -- 1 per lot/unit, 2 percentage
    ClearingFee_CalculateOn int,
    ClearingFee_Decimals int,
    ClearingFee_RoundOff int,
    ClearingFee_MinPerUnit numeric(18, 6),
    ClearingFee_MaxPerUnit numeric(18, 6),
    ClearingFee_ChargeCurrency int,
    ClearingFee_STApplicable varchar(1),
    ClearingFee_DateFrom datetime,
    ClearingFee_DateTo datetime,
    ClearingFee_CreateUser int,
    ClearingFee_CreateTime datetime,
    ClearingFee_ModifyUser int,
    ClearingFee_ModifyDate datetime
);

create function "ClearingFee_Insert"(clearingfee_companyid varchar, clearingfee_segmentid int, clearingfee_groupcode varchar,
    clearingfee_billnarration varchar, clearingfee_mainaccount varchar, clearingfee_subaccount varchar,
    clearingfee_producttype varchar, clearingfee_productid int, clearingfee_exchangeid int, clearingfee_tradetype varchar,
    clearingfee_trantype varchar, clearingfee_rate numeric, clearingfee_ratetype int, clearingfee_calculateon int,
    clearingfee_decimals int, clearingfee_roundoff int, clearingfee_minperunit numeric, clearingfee_maxperunit numeric,
    clearingfee_chargecurrency int, clearingfee_stapplicable varchar, clearingfee_datefrom varchar,
    clearingfee_createuser int, clearingfee_createtime timestamp, clearingfee_modifyuser int)
returns void language sql as $$
    insert into Config_ClearingFee (ClearingFee_CompanyID, ClearingFee_SegmentID, ClearingFee_GroupCode, ClearingFee_BillNarration,
        ClearingFee_MainAccount, ClearingFee_SubAccount, ClearingFee_ProductType, ClearingFee_ProductID, ClearingFee_ExchangeID,
        ClearingFee_TradeType, ClearingFee_TranType, ClearingFee_Rate, ClearingFee_RateType, ClearingFee_CalculateOn,
        ClearingFee_Decimals, ClearingFee_RoundOff, ClearingFee_MinPerUnit, ClearingFee_MaxPerUnit, ClearingFee_ChargeCurrency,
        ClearingFee_STApplicable, ClearingFee_DateFrom, ClearingFee_CreateUser, ClearingFee_CreateTime, ClearingFee_ModifyUser)
    values (clearingfee_companyid, clearingfee_segmentid, clearingfee_groupcode, clearingfee_billnarration, clearingfee_mainaccount,
        clearingfee_subaccount, clearingfee_producttype, clearingfee_productid, clearingfee_exchangeid, clearingfee_tradetype,
        clearingfee_trantype, clearingfee_rate, clearingfee_ratetype, clearingfee_calculateon, clearingfee_decimals,
        clearingfee_roundoff, clearingfee_minperunit, clearingfee_maxperunit, clearingfee_chargecurrency, clearingfee_stapplicable,
        nullif(clearingfee_datefrom, '')::timestamp, clearingfee_createuser, clearingfee_createtime, clearingfee_modifyuser)
$$;

create function "ClearingFee_Update"(clearingfee_companyid varchar, clearingfee_segmentid int, clearingfee_groupcode varchar,
    clearingfee_billnarration varchar, clearingfee_mainaccount varchar, clearingfee_subaccount varchar,
    clearingfee_producttype varchar, clearingfee_productid int, clearingfee_exchangeid int, clearingfee_tradetype varchar,
    clearingfee_trantype varchar, clearingfee_rate numeric, clearingfee_ratetype int, clearingfee_calculateon int,
    clearingfee_decimals int, clearingfee_roundoff int, clearingfee_minperunit numeric, clearingfee_maxperunit numeric,
    clearingfee_chargecurrency int, clearingfee_stapplicable varchar, clearingfee_datefrom varchar,
    clearingfee_modifyuser int, clearingfee_modifydate timestamp, clearingfee_id int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    update Config_ClearingFee c set ClearingFee_CompanyID = clearingfee_companyid, ClearingFee_SegmentID = clearingfee_segmentid,
        ClearingFee_GroupCode = clearingfee_groupcode, ClearingFee_BillNarration = clearingfee_billnarration,
        ClearingFee_MainAccount = clearingfee_mainaccount, ClearingFee_SubAccount = clearingfee_subaccount,
        ClearingFee_ProductType = clearingfee_producttype, ClearingFee_ProductID = clearingfee_productid,
        ClearingFee_ExchangeID = clearingfee_exchangeid, ClearingFee_TradeType = clearingfee_tradetype,
        ClearingFee_TranType = clearingfee_trantype, ClearingFee_Rate = clearingfee_rate, ClearingFee_RateType = clearingfee_ratetype,
        ClearingFee_CalculateOn = clearingfee_calculateon, ClearingFee_Decimals = clearingfee_decimals,
        ClearingFee_RoundOff = clearingfee_roundoff, ClearingFee_MinPerUnit = clearingfee_minperunit,
        ClearingFee_MaxPerUnit = clearingfee_maxperunit, ClearingFee_ChargeCurrency = clearingfee_chargecurrency,
        ClearingFee_STApplicable = clearingfee_stapplicable,
        ClearingFee_DateFrom = nullif(clearingfee_datefrom, '')::timestamp,
        ClearingFee_ModifyUser = clearingfee_modifyuser, ClearingFee_ModifyDate = clearingfee_modifydate
    where c.ClearingFee_ID = clearingfee_id;
end $$;

-- Commission the company pays on an insurer's (a Relationship Partner contact's) policies.
create table Config_InsCommissionPayable (
    InsCommPay_ID serial primary key,
    InsCommPay_CompanyID varchar(10),
    InsCommPay_InsurerID varchar(10),         -- Tbl_master_Contact.cnt_internalId
    InsCommPay_Scheme varchar(100),
    InsCommPay_PolicyYear int,                -- 1 first year, 2 second, ...
    InsCommPay_Rate numeric(10, 4),           -- percent of the premium
    InsCommPay_DateFrom datetime
);
