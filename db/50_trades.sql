-- Cash-market trades and the BSE trade import of management/Tradesiframe.aspx.

-- trans_ExchangeTrades: one row a trade, as imported from an exchange trade file. Columns: _ID key; _CompanyID
-- company (tbl_master_company); _Segment company segment (tbl_master_companyExchange.exch_internalId, Session
-- usersegid); _SettlementNumber, _SettlementType settlement (Master_Settlements number and type suffix, e.g. 2026240 D);
-- _TradeDate; _TradeNumber exchange trade number; _TerminalID; _CustomerUCC client code in the file; _CustomerID client
-- (Tbl_master_Contact.cnt_internalId, NULL while the UCC is unknown); _BranchID the client's branch; _SecurityCode
-- exchange scrip code; _ProductID Master_Products (NULL while the scrip is unknown); _BuySell B or S; _Quantity;
-- _Price; _CreateUser, _CreateDateTime who imported it and when.
create table trans_ExchangeTrades (
    ExchangeTrades_ID serial primary key,
    ExchangeTrades_CompanyID varchar(10),
    ExchangeTrades_Segment int,
    ExchangeTrades_SettlementNumber varchar(7),
    ExchangeTrades_SettlementType varchar(1),
    ExchangeTrades_TradeDate datetime,
    ExchangeTrades_TradeNumber varchar(20),
    ExchangeTrades_TerminalID varchar(20),
    ExchangeTrades_CustomerUCC varchar(20),
    ExchangeTrades_CustomerID varchar(10),
    ExchangeTrades_BranchID int,
    ExchangeTrades_SecurityCode varchar(20),
    ExchangeTrades_ProductID int,
    ExchangeTrades_BuySell varchar(1),
    ExchangeTrades_Quantity numeric(18, 0),
    ExchangeTrades_Price numeric(18, 4),
    ExchangeTrades_CreateUser int,
    ExchangeTrades_CreateDateTime datetime
);

-- The terminals (trader IDs) of a company segment; trades of other terminals are reported by the import.
create table Master_Terminals (
    Terminals_ID serial primary key,
    Terminals_CompanyID varchar(10),
    Terminals_Segment int,                   -- tbl_master_companyExchange.exch_internalId
    Terminals_TerminalID varchar(20)
);

alter table Master_Products add column Products_BSECode varchar(20);   -- BSE scrip code, e.g. 500325

-- What every BSE trade import answers: the LockMsg output and the five result sets of the page's ShowSummary.
create type bse_import_result as (LockMsg varchar, missingproducts refcursor, unknownclients refcursor,
    summary refcursor, unknownterminals refcursor, tradedate refcursor);

-- The shared BSE cash-market trade import. layout names the comma-separated fields of a line in their order:
-- tradeno, date (yyyy-mm-dd, dd/mm/yyyy, dd-mm-yyyy or dd-Mon-yyyy), terminal, ucc, scrip (BSE code), bs (B/BUY/1 buy,
-- else sell), qty, rate; quotes and blanks are dropped; lines whose qty is not a number (headers) are skipped.
-- Refuses (LockMsg) trade dates on or before lcktradedate, after expiredate or without a settlement; otherwise
-- replaces the company segment's trades of the same date and trade number and answers: trade dates with unknown
-- products, unknown client UCCs, the summary per settlement (net = buy - sell), unknown terminals, the trade date.
-- A file without trades gives an empty summary.
create function bse_import(layout varchar, modifyuser varchar, excsegmt int, filepath varchar, companyid varchar,
    lcktradedate date, expiredate date) returns bse_import_result language plpgsql as $$
declare
    f text[] := string_to_array(layout, ',');
    msg varchar;
    c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor; c4 refcursor;
    d1 date;
    d2 date;
begin
    create temp table if not exists bse_file (tradeno varchar(20), tradedate date, terminal varchar(20), ucc varchar(20),
        scrip varchar(20), bs varchar(1), qty numeric, price numeric, customer varchar(10), branch int, product int,
        settno varchar(7), setttype varchar(1)) on commit drop;
    delete from bse_file;
    insert into bse_file (tradeno, tradedate, terminal, ucc, scrip, bs, qty, price)
    select j->>'tradeno', case when j->>'date' ~ '^\d{1,2}[/-]\d{1,2}[/-]\d{4}$' then to_date(j->>'date', 'DD/MM/YYYY')
        else (j->>'date')::date end, j->>'terminal', j->>'ucc', j->>'scrip',
        case when upper(j->>'bs') in ('B', 'BUY', '1') then 'B' else 'S' end, (j->>'qty')::numeric, (j->>'rate')::numeric
    from (select jsonb_object(f[1:n], v[1:n]) j
          from (select string_to_array(regexp_replace(l, '[\s"]', '', 'g'), ',') v
                from regexp_split_to_table(pg_read_file(filepath), E'\n') l) a,
          lateral (select least(cardinality(f), cardinality(v)) n) b) c
    where j->>'qty' ~ '^\d+(\.\d*)?$';

    update bse_file set customer = cnt_internalId, branch = cnt_branchId from Tbl_master_Contact where cnt_ucc = ucc;
    update bse_file set product = Products_ID from Master_Products where Products_BSECode = scrip;
    update bse_file set settno = Settlements_Number, setttype = Settlements_TypeSuffix from Master_Settlements
    where Settlements_ExchangeSegmentID = (select seg_ExchangeSegmentID from tbl_master_companyExchange
            join tbl_master_exchange on exh_cntId = exch_exchId join tbl_master_segment on seg_name = exh_shortName || '-' || exch_segmentId
            where exch_internalId = excsegmt)
        and tradedate between Settlements_StartDateTime::date and Settlements_EndDateTime::date;

    select min(tradedate), max(tradedate) into d1, d2 from bse_file;
    msg := case
        when d1 <= lcktradedate then 'Trades up to ' || to_char(lcktradedate, 'DD-MM-YYYY') || ' are locked: the file has trades of ' || to_char(d1, 'DD-MM-YYYY') || '.'
        when d2 > expiredate then 'The licence expired on ' || to_char(expiredate, 'DD-MM-YYYY') || ': the file has trades of ' || to_char(d2, 'DD-MM-YYYY') || '.'
        when exists (select from bse_file where settno is null) then 'No settlement found for trade date '
            || (select to_char(min(tradedate), 'DD-MM-YYYY') from bse_file where settno is null) || '.'
        else '' end;
    if msg = '' then
        delete from trans_ExchangeTrades using bse_file where ExchangeTrades_CompanyID = companyid
            and ExchangeTrades_Segment = excsegmt and ExchangeTrades_TradeDate = tradedate and ExchangeTrades_TradeNumber = tradeno;
        insert into trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_SettlementNumber,
            ExchangeTrades_SettlementType, ExchangeTrades_TradeDate, ExchangeTrades_TradeNumber, ExchangeTrades_TerminalID,
            ExchangeTrades_CustomerUCC, ExchangeTrades_CustomerID, ExchangeTrades_BranchID, ExchangeTrades_SecurityCode,
            ExchangeTrades_ProductID, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_Price,
            ExchangeTrades_CreateUser, ExchangeTrades_CreateDateTime)
        select companyid, excsegmt, settno, setttype, tradedate, tradeno, terminal, ucc, customer, branch, scrip, product,
            bs, qty, price, modifyuser::int, now() from bse_file;
    else
        delete from bse_file;
    end if;

    open c0 for select distinct tradedate as "TradeDate" from bse_file where product is null;
    open c1 for select distinct ucc as "EXCHANGETRADES_CUSTOMERUCC" from bse_file where customer is null order by 1;
    open c2 for select settno as "Sett.No", setttype as "Sett.Type", count(*) as "Records",
        sum(case when bs = 'B' then qty * price else 0 end) as "Buy Obligation",
        sum(case when bs = 'S' then qty * price else 0 end) as "Sell Obligation",
        sum(case when bs = 'B' then qty * price else -qty * price end) as "Net Obligation"
        from bse_file group by settno, setttype order by 1, 2;
    open c3 for select distinct terminal as "TerminalID" from bse_file where not exists (select from Master_Terminals
        where Terminals_CompanyID = companyid and Terminals_Segment = excsegmt and Terminals_TerminalID = terminal) order by 1;
    open c4 for select min(tradedate) as "TradeDate" from bse_file having count(*) > 0;
    return (msg, c0, c1, c2, c3, c4);
end $$;

-- The 16 imports of Tradesiframe's ddlFileList (its number and format in the comment), each bse_import with the
-- layout of its file: the fields of a line, in order.
do $$
declare p record;
begin
    for p in select split_part(x, ' ', 1) as name, split_part(x, ' ', 2) as layout from unnest(array[
        'SP_INSUP_BSE_Trade tradeno,date,terminal,ucc,scrip,bs,qty,rate',               --  1 CSE-BSE
        'SP_INSUP_BSE_Trade2 terminal,scrip,rate,qty,date,ucc,bs,tradeno',              --  2 BSE member trade file
        'SP_INSUP_BSE_Trade3 terminal,tradeno,date,scrip,bs,qty,rate,ucc',              --  3 BSE TWS
        'Import_BSETradeODIN tradeno,terminal,ucc,scrip,bs,qty,rate,date',              --  4 ODIN
        'Import_BSETrades_NOW date,tradeno,ucc,scrip,bs,qty,rate,terminal',             --  5 NOW
        'SP_INSUP_BSE_TradeAuctionSell scrip,ucc,qty,rate,bs,tradeno,date,terminal',    --  6 auction offeror (sell)
        'SP_INSUP_BSE_Trade4 date,terminal,ucc,tradeno,scrip,bs,qty,rate',              --  7 FastTrade
        'ImportTrade_BSECM_Class ucc,scrip,bs,qty,rate,tradeno,date,terminal',          --  8 Class
        'SP_INSUP_BSE_OFSTrades tradeno,date,scrip,ucc,bs,qty,rate,terminal',           --  9 offer for sale
        'SP_INSUP_BSE_BBTrades tradeno,date,scrip,ucc,qty,rate,bs,terminal',            -- 10 buy-back
        'Import_BSETradeODIN_Report date,terminal,tradeno,ucc,scrip,bs,qty,rate',       -- 11 ODIN CSV report
        'Import_BSECMTrades_Influx tradeno,scrip,bs,qty,rate,ucc,terminal,date',        -- 12 Influx
        'Tradeimport_BseCMAtin ucc,tradeno,date,terminal,scrip,bs,qty,rate',            -- 13 Atin
        'Import_BSETrades_BEST terminal,ucc,scrip,bs,qty,rate,tradeno,date',            -- 14 BEST (txt)
        'Import_TradeBSECM_MOSL date,ucc,scrip,bs,qty,rate,tradeno,terminal',           -- 15 MOSL
        'Import_TradeBSECM_Other date,tradeno,terminal,ucc,scrip,bs,qty,rate']) x       -- 16 other
    loop
        execute format('create function %I(modifyuser varchar, excsegmt int, filepath varchar, exchangetrades_companyid varchar,'
            ' lcktradedate date, expiredate date) returns bse_import_result language sql as $f$ select * from bse_import(%L,'
            ' modifyuser, excsegmt, filepath, exchangetrades_companyid, lcktradedate, expiredate) $f$', p.name, p.layout);
    end loop;
end $$;

-- Yes on the page: the BSE codes of the segment's trades of a day whose product is unknown.
create function "SP_SelectTradeProductBSE"(module varchar, segment varchar, tradedate varchar)
returns table ("exchangetrades_securityCode" varchar) language sql as $$
    select distinct ExchangeTrades_SecurityCode from trans_ExchangeTrades
    where ExchangeTrades_ProductID is null and ExchangeTrades_Segment = segment::int and ExchangeTrades_TradeDate = tradedate::date
$$;

-- Yes on the page, once a BSE code: adds the product from BSE's scrip.txt at filepath (layout: scrip code, scrip ID,
-- scrip name) unless it is there, and puts it on the company segment's trades of that code and day without a product.
create function "SP_INSUP_BSESCRIPT"(module varchar, modifyuser varchar, excsegmt varchar, filepath varchar,
    tickercode varchar, companyid varchar, tradedate varchar) returns void language sql as $$
    insert into Master_Products (Products_Name, Products_ShortName, Products_BSECode)
    select trim(v[3]), trim(v[2]), tickercode
    from (select string_to_array(regexp_replace(l, '[\r"]', '', 'g'), ',') v
          from regexp_split_to_table(pg_read_file(filepath), E'\n') l) a
    where trim(v[1]) = tickercode and not exists (select from Master_Products where Products_BSECode = tickercode)
    limit 1;
    update trans_ExchangeTrades set ExchangeTrades_ProductID = (select min(Products_ID) from Master_Products where Products_BSECode = tickercode)
    where ExchangeTrades_SecurityCode = tickercode and ExchangeTrades_ProductID is null and ExchangeTrades_CompanyID = companyid
        and ExchangeTrades_Segment = excsegmt::int and ExchangeTrades_TradeDate = tradedate::date;
$$;
