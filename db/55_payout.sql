-- Cash-market pay-out (management/GeneratePayout_CM.aspx): accounts, the ledger, cash/bank vouchers, live routines,
-- and the procedures Report_CheckCurrentActivity, Report_MissingBills, Report_PayOut and xmlCashBankInsertPayout.
create table if not exists Master_MainAccount (
    MainAccount_ReferenceID serial primary key,
    MainAccount_AccountCode varchar(20) unique,  -- SYSTM00001: the clients' trading account
    MainAccount_Name varchar(100),
    MainAccount_AccountType varchar(10)          -- Bank or Cash: the accounts pay-outs are paid from
);

create table Trans_AccountsLedger (
    AccountsLedger_ID serial primary key,
    AccountsLedger_TransactionType varchar(20),  -- Bill, Cash_Bank, ...
    AccountsLedger_TransactionReferenceID int,   -- Cash_Bank: Trans_CashBankVouchers.CashBank_ID
    AccountsLedger_TransactionDate datetime,
    AccountsLedger_CompanyID varchar(10),
    AccountsLedger_ExchangeSegmentID int,        -- tbl_master_companyExchange.exch_internalId
    AccountsLedger_FinYear varchar(10),
    AccountsLedger_MainAccountID varchar(20),    -- Master_MainAccount.MainAccount_AccountCode
    AccountsLedger_SubAccountID varchar(10),     -- the client (cnt_internalId) under SYSTM00001
    AccountsLedger_AmountDr numeric(18,2) default 0,
    AccountsLedger_AmountCr numeric(18,2) default 0,
    AccountsLedger_SettlementNumber varchar(7),  -- a bill's settlement
    AccountsLedger_SettlementType varchar(1),
    AccountsLedger_Narration varchar(500)
);

create table Trans_CashBankVouchers (
    CashBank_ID serial primary key,
    CashBank_TransactionDate datetime,
    CashBank_CompanyID varchar(10),
    CashBank_ExchangeSegmentID int,
    CashBank_FinYear varchar(10),
    CashBank_CashBankAccountID varchar(20),      -- the bank or cash account paid from
    CashBank_MainAccountID varchar(20),
    CashBank_SubAccountID varchar(10),
    CashBank_AmountWithdrawl numeric(18,2),
    CashBank_AmountDeposit numeric(18,2),
    CashBank_TransactionType varchar(1),         -- P payment
    CashBank_PaymentMode varchar(20),
    CashBank_Purpose varchar(20),
    CashBank_Narration varchar(500),
    CashBank_LineNarration varchar(500),
    CashBank_SettlementNumber varchar(7),
    CashBank_SettlementType varchar(1),
    CashBank_CreateUser int,
    CashBank_CreateDateTime datetime default getdate()
);

-- Routines running at this moment; CurrentActivity_Routine is the position of its flag in the checker's Param.
create table Trans_CurrentActivity (
    CurrentActivity_Routine int,
    CurrentActivity_Name varchar(100),
    CurrentActivity_CompanyID varchar(10),
    CurrentActivity_SegmentID int,
    CurrentActivity_UserID int,
    CurrentActivity_StartTime datetime
);

-- The company's segments of a Segment argument '<ALL or exch_internalId,...>~<segment code>', with their master segment.
create function payout_segments(companyid text, segment text)
returns table (id int, mseg int, name text) language sql stable as $$
    select ce.exch_internalId, s.seg_ExchangeSegmentID, s.seg_name::text
    from tbl_master_companyExchange ce
    join tbl_master_exchange e on e.exh_cntId = ce.exch_exchId
    left join tbl_master_segment s on s.seg_name = e.exh_shortName || '-' || ce.exch_segmentId
    where ce.exch_compId = companyid and ce.exch_segmentId = split_part(segment, '~', 2)
      and (split_part(segment, '~', 1) = 'ALL' or ce.exch_internalId::text = any(string_to_array(split_part(segment, '~', 1), ',')))
$$;

-- An amount with two decimals and Indian digit grouping: -1,00,000.00.
create function payout_format(a numeric) returns text language sql immutable as $$
    select case when a < 0 then '-' else '' end
        || regexp_replace(trunc(abs(round(a, 2)))::text, '(\d)(?=(\d\d)*\d{3}$)', '\1,', 'g')
        || substr(to_char(abs(round(a, 2)) % 1, 'FM0.00'), 2)
$$;

-- Routines of other users running now in the company's segments, among those whose flag in Param is Y.
create function "Report_CheckCurrentActivity"(companyid text, segment text, param text, createuser text)
returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
    open c for select a.CurrentActivity_Name as "Routine", s.name as "Segment", u.user_name as "User",
            to_char(a.CurrentActivity_StartTime, 'DD-MM-YYYY HH24:MI') as "Started"
        from Trans_CurrentActivity a
        join payout_segments(companyid, segment) s on s.id = a.CurrentActivity_SegmentID
        left join tbl_master_user u on u.user_id = a.CurrentActivity_UserID
        where a.CurrentActivity_CompanyID = companyid and split_part(param, '~', a.CurrentActivity_Routine) = 'Y'
          and a.CurrentActivity_UserID::text <> createuser;
    return next c;
end $$;

-- Settlements up to the date with clients' trades in the segments but no bill posted to the ledger.
create function "Report_MissingBills"(companyid text, segment text, fordate timestamp, finyear text)
returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
    open c for select distinct g.name as "Segment", m.Settlements_Number as "Sett. No", m.Settlements_TypeSuffix as "Sett. Type",
            to_char(m.Settlements_StartDateTime, 'DD-MM-YYYY') as "Start Date"
        from payout_segments(companyid, segment) g
        join Master_Settlements m on m.Settlements_ExchangeSegmentID = g.mseg and m.Settlements_FinYear = finyear
            and m.Settlements_StartDateTime::date <= fordate::date
        join trans_ExchangeTrades t on t.ExchangeTrades_CompanyID = companyid and t.ExchangeTrades_Segment::text = g.id::text
            and t.ExchangeTrades_CustomerID is not null
            and t.ExchangeTrades_Tradedate::date between m.Settlements_StartDateTime::date and m.Settlements_EndDateTime::date
        where not exists (select 1 from Trans_AccountsLedger l where l.AccountsLedger_CompanyID = companyid
            and l.AccountsLedger_ExchangeSegmentID = g.id and l.AccountsLedger_SettlementNumber = m.Settlements_Number
            and l.AccountsLedger_SettlementType = m.Settlements_TypeSuffix)
        order by 2, 3;
    return next c;
end $$;

-- Clients' pay-outs on a date: their ledger balance (SYSTM00001) in the segments up to the date, less the credit
-- of settlements whose funds pay-out comes later, less their F&O and DP debits when asked. Margins are not held here.
-- Tables: detail, bank/cash accounts with balance, payable clients (the grid), total payable.
create function "Report_PayOut"(companyid text, segment text, fordate timestamp, clients text, finyear text, grptype text,
    grpid text, branchhierchy text, obligation text, chkfo text, chkdp text, chkappmargin text, chkcashmargin text,
    reporttype text, amntgreaterthan numeric default null)
returns setof refcursor language plpgsql as $$
declare c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor; ids text[] := string_to_array(grpid, ',');
begin
    drop table if exists tmp_payout;
    create temp table tmp_payout as
    with cl as (
        select c.cnt_internalId as id, trim(coalesce(c.cnt_firstName, '') || ' ' || coalesce(c.cnt_lastName, '')) as nm,
            c.cnt_ucc as ucc, coalesce(g.gpm_description, b.branch_description) as gname,
            coalesce(g.gpm_code, b.branch_id::text) as gid, coalesce(g.gpm_emailId, b.branch_cpEmail) as gmail
        from Tbl_master_Contact c
        left join tbl_master_branch b on b.branch_id = c.cnt_branchId
        left join lateral (select m.* from tbl_trans_group t join tbl_master_groupmaster m on m.gpm_id = t.grp_groupMaster
            where t.grp_contactId = c.cnt_internalId and m.gpm_Type = grptype and (grpid = 'ALL' or m.gpm_code = any(ids))
            limit 1) g on true
        where c.cnt_internalId like 'CL%' and c.cnt_branchId::text = any(string_to_array(branchhierchy, ','))
          and (clients = 'ALL' or c.cnt_internalId = any(string_to_array(replace(clients, '''', ''), ',')))
          and case grptype when 'BRANCH' then grpid = 'ALL' or b.branch_id::text = any(ids)
              when 'BRANCHGROUP' then grpid = 'ALL' or b.branch_id::text = any(ids) or b.branch_parentId::text = any(ids)
              else g.gpm_id is not null end),
    bal as (
        select l.AccountsLedger_SubAccountID as id,
            coalesce(sum(l.AccountsLedger_AmountCr - l.AccountsLedger_AmountDr) filter (where s.id is not null), 0) as ledger,
            greatest(coalesce(sum(l.AccountsLedger_AmountCr - l.AccountsLedger_AmountDr)
                filter (where m.Settlements_FundsPayout::date > fordate::date), 0), 0) as unsettled,
            least(coalesce(sum(l.AccountsLedger_AmountCr - l.AccountsLedger_AmountDr) filter (where chkfo = 'True'
                and ce.exch_segmentId like 'FO%'), 0), 0) as fo,
            least(coalesce(sum(l.AccountsLedger_AmountCr - l.AccountsLedger_AmountDr) filter (where chkdp = 'True'
                and (ce.exch_membershipType like 'NSDL%' or ce.exch_membershipType like 'CDSL%')), 0), 0) as dp
        from Trans_AccountsLedger l
        join tbl_master_companyExchange ce on ce.exch_internalId = l.AccountsLedger_ExchangeSegmentID
        left join payout_segments(companyid, segment || '~CM') s on s.id = l.AccountsLedger_ExchangeSegmentID
        left join Master_Settlements m on s.id is not null and m.Settlements_ExchangeSegmentID = s.mseg
            and m.Settlements_Number = l.AccountsLedger_SettlementNumber and m.Settlements_TypeSuffix = l.AccountsLedger_SettlementType
        where l.AccountsLedger_CompanyID = companyid and l.AccountsLedger_MainAccountID = 'SYSTM00001'
          and l.AccountsLedger_FinYear = finyear and l.AccountsLedger_TransactionDate::date <= fordate::date
        group by l.AccountsLedger_SubAccountID)
    select cl.*, bal.ledger::numeric(18,2) as ledger, bal.unsettled::numeric(18,2) as unsettled, bal.fo::numeric(18,2) as fo,
        bal.dp::numeric(18,2) as dp, (bal.ledger - bal.unsettled + bal.fo + bal.dp)::numeric(18,2) as net
    from cl join bal on bal.id = cl.id;
    delete from tmp_payout where not ((net > 0 or obligation <> 'Payable  Only') and abs(net) > coalesce(amntgreaterthan, 0));

    open c0 for select gname as "GrpName", gid as "GrpId", gmail as "GrpEmail", dense_rank() over (order by gname) as "StOrder",
            id as "Clientid", nm as "ClientName", nm || ' [' || coalesce(ucc, '') || ']' as "Client", ledger as "Ledger</BR>Balance",
            unsettled as "Unsettled</BR>Obligation", fo as "F&O</BR>Debit", dp as "DP</BR>Debit", net as "Net</BR>Payable", net as "NetPayCal"
        from tmp_payout order by gname, nm;
    return next c0;
    open c1 for select a.MainAccount_AccountCode || '~' || a.MainAccount_ReferenceID || '~' || case when b.amt > 0 then 1 else 0 end as "Id",
            a.MainAccount_Name as "MainAcName", payout_format(abs(b.amt)) || case when b.amt < 0 then ' Cr' else ' Dr' end as "Balance"
        from Master_MainAccount a
        cross join lateral (select coalesce(sum(l.AccountsLedger_AmountDr - l.AccountsLedger_AmountCr), 0) as amt
            from Trans_AccountsLedger l where l.AccountsLedger_MainAccountID = a.MainAccount_AccountCode
            and l.AccountsLedger_CompanyID = companyid and l.AccountsLedger_FinYear = finyear
            and l.AccountsLedger_TransactionDate::date <= fordate::date) b
        where a.MainAccount_AccountType in ('Bank', 'Cash') order by a.MainAccount_Name;
    return next c1;
    open c2 for select id as "Clientid", nm as "Client Name", ucc as "UCC", net as "PayableAmnt", payout_format(net) as "PayableFormat"
        from tmp_payout order by gname, nm;
    return next c2;
    open c3 for select payout_format(coalesce(sum(net), 0)) as "Total" from tmp_payout;
    return next c3;
end $$;

-- Stores the pay-out vouchers: one payment line per client row of the XML (<NewDataSet><Table>...</Table></NewDataSet>,
-- the page's DTCashBank), posted to the ledger as a debit to the client and a credit to the bank or cash account.
create function "xmlCashBankInsertPayout"(cashbankdata text, createuser text, finyear text, compid text, cashbankname text,
    tdate timestamp, brs text, mode text, purpose text)
returns void language sql as $$
    with x as (
        select * from xmltable('/NewDataSet/Table' passing cast(cashbankdata as xml) columns
            main text path 'CashBank_MainAccountID', sub text path 'SubAccountID', wd numeric path 'CashBank_AmountWithdrawl',
            dep numeric path 'CashBank_AmountDeposit', linenar text path 'LineNarration', typ text path 'Type',
            seg int path 'Segement', bank text path 'CashBankAccount', sno text path 'SettlementNo',
            stype text path 'SettlementType', nar text path 'Narration')),
    v as (
        insert into Trans_CashBankVouchers (CashBank_TransactionDate, CashBank_CompanyID, CashBank_ExchangeSegmentID, CashBank_FinYear,
            CashBank_CashBankAccountID, CashBank_MainAccountID, CashBank_SubAccountID, CashBank_AmountWithdrawl, CashBank_AmountDeposit,
            CashBank_TransactionType, CashBank_PaymentMode, CashBank_Purpose, CashBank_Narration, CashBank_LineNarration,
            CashBank_SettlementNumber, CashBank_SettlementType, CashBank_CreateUser)
        select tdate, compid, x.seg, finyear, x.bank, m.MainAccount_AccountCode, x.sub, x.wd, x.dep, x.typ, mode, purpose,
            x.nar, x.linenar, nullif(x.sno, ''), nullif(x.stype, ''), createuser::int
        from x join Master_MainAccount m on m.MainAccount_ReferenceID::text = x.main
        returning *)
    insert into Trans_AccountsLedger (AccountsLedger_TransactionType, AccountsLedger_TransactionReferenceID, AccountsLedger_TransactionDate,
        AccountsLedger_CompanyID, AccountsLedger_ExchangeSegmentID, AccountsLedger_FinYear, AccountsLedger_MainAccountID,
        AccountsLedger_SubAccountID, AccountsLedger_AmountDr, AccountsLedger_AmountCr, AccountsLedger_SettlementNumber,
        AccountsLedger_SettlementType, AccountsLedger_Narration)
    select 'Cash_Bank', CashBank_ID, CashBank_TransactionDate, CashBank_CompanyID, CashBank_ExchangeSegmentID, CashBank_FinYear,
        CashBank_MainAccountID, CashBank_SubAccountID, CashBank_AmountWithdrawl, CashBank_AmountDeposit, CashBank_SettlementNumber,
        CashBank_SettlementType, coalesce(CashBank_LineNarration, '') || ' ' || coalesce(CashBank_Narration, '') from v
    union all
    select 'Cash_Bank', CashBank_ID, CashBank_TransactionDate, CashBank_CompanyID, CashBank_ExchangeSegmentID, CashBank_FinYear,
        CashBank_CashBankAccountID, null, CashBank_AmountDeposit, CashBank_AmountWithdrawl, null, null, CashBank_LineNarration from v
$$;
