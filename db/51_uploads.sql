-- Uploads: MAREX trades, NSE-CM early pay-in, INPX/INKX closing rates, NMASS margins, trades pulled from a
-- linked company-segment. Trades go to trans_ExchangeTrades (db/50_trades.sql).
alter table trans_ExchangeTrades add column ExchangeTrades_OrderNumber varchar(30), add column ExchangeTrades_FinYear varchar(10);
create table Trans_EarlyPayIn (
    EarlyPayIn_ID serial primary key,
    EarlyPayIn_CompanyID varchar(10),
    EarlyPayIn_SegmentID int,                   -- tbl_master_companyExchange.exch_internalId
    EarlyPayIn_SettlementNumber varchar(7),
    EarlyPayIn_SettlementType varchar(1),
    EarlyPayIn_CustomerID varchar(10),          -- NULL when the client code is unknown
    EarlyPayIn_UCC varchar(20),
    EarlyPayIn_ProductID int,                   -- NULL when the symbol is unknown
    EarlyPayIn_SecurityCode varchar(20),
    EarlyPayIn_Quantity numeric(18, 4),
    EarlyPayIn_CreateUser int,
    EarlyPayIn_CreateDateTime datetime
);

create table Trans_ClosingRates (
    ClosingRates_ID serial primary key,
    ClosingRates_Module varchar(50),            -- whose file: INPXClosingRates, INKXClosingRates
    ClosingRates_Date datetime,
    ClosingRates_ProductID int,
    ClosingRates_Rate numeric(18, 4),
    ClosingRates_CreateUser int,
    ClosingRates_CreateDateTime datetime
);

create table Trans_ScripMargin (
    ScripMargin_ID serial primary key,
    ScripMargin_CompanyID varchar(10),
    ScripMargin_SegmentID int,
    ScripMargin_Date datetime,
    ScripMargin_ProductID int,
    ScripMargin_VaRMargin numeric(18, 4),       -- rates in per cent
    ScripMargin_ELM numeric(18, 4),
    ScripMargin_AppMargin numeric(18, 4),
    ScripMargin_CreateUser int,
    ScripMargin_CreateDateTime datetime
);

-- A client of company TradeCodeLink_CompanyId also trades in another company-segment.
create table CONFIG_TRADECODELINK (
    TradeCodeLink_ID serial primary key,
    TradeCodeLink_CompanyId varchar(10),
    TradeCodeLink_CustomerId varchar(10),       -- Tbl_master_Contact.cnt_internalId
    TradeCodeLink_OtherSegmentID int            -- tbl_master_companyExchange.exch_internalId
);

-- Settings per company-segment, e.g. GS_DEBUGSTATE 1: the imports write their call to ExportFiles/ServerDebugging.
create table Config_GlobalSettings (
    GlobalSettings_SegmentID int,
    GlobalSettings_Name varchar(50),
    GlobalSettings_Value int,
    primary key (GlobalSettings_SegmentID, GlobalSettings_Name)
);

create function "GetGlobalSettingsValue"(segmentid int, settingname varchar) returns int language sql stable as $$
    select coalesce((select GlobalSettings_Value from Config_GlobalSettings
        where GlobalSettings_SegmentID = segmentid and GlobalSettings_Name = settingname), 0)
$$;

-- The comma-separated lines of an uploaded file, fields trimmed; lines not starting with a digit (headers) are left out.
create function upload_csv_rows(filepath varchar) returns table (f text[]) language sql as $$
    select string_to_array(regexp_replace(btrim(l), '\s*,\s*', ',', 'g'), ',')
    from regexp_split_to_table(pg_read_file(filepath), E'\r?\n') l where l ~ '^\s*\d'
$$;

-- The product of a symbol (Products_ShortName).
create function upload_product(symbol text) returns int language sql stable as $$
    select min(Products_ID) from Master_Products where upper(btrim(Products_ShortName)) = upper(symbol)
$$;

-- The settlement of a company-segment's exchange segment that takes the trades of a date.
create function upload_settlement(segment int, tradedate timestamp) returns table (number varchar, suffix varchar)
language sql stable as $$
    select Settlements_Number, Settlements_TypeSuffix from Master_Settlements
    where tradedate::date between Settlements_StartDateTime::date and Settlements_EndDateTime::date
      and Settlements_ExchangeSegmentID = (select seg_ExchangeSegmentID from tbl_master_companyExchange
          join tbl_master_exchange on exh_cntId = exch_exchId join tbl_master_segment on seg_name = exh_shortName || '-' || exch_segmentId
          where exch_internalId = segment)
    order by Settlements_ID limit 1
$$;

-- MAREX trade file, one trade a line:
--   trade date (dd-MM-yyyy), trade number, order number, client code (UCC), terminal id, symbol, B/S, quantity, price
-- Trades dated on or before LckTradeDate (locked) or after ExpireDate are refused (LockMsg tells), trades stored before
-- (same date, number and side) are skipped. Result sets: the counts, the imported trades.
create function "IMPORTMAREXTRADES_New"(filepath varchar, modifyuser varchar, excsegmt int, comexchangetrades_companyid varchar,
    lcktradedate datetime, expiredate datetime, out "LockMsg" varchar, out counts refcursor, out trades refcursor)
language plpgsql as $$
declare total int; locked int; expired int; refused int; ids int[];
begin
    with r as (select to_date(f[1], 'DD-MM-YYYY') as d, f[2] as tradeno, f[3] as orderno, upper(f[4]) as ucc, f[5] as terminal,
            upper(f[6]) as symbol, upper(left(f[7], 1)) as side, f[8]::numeric as qty, f[9]::numeric as price
        from upload_csv_rows(filepath)),
    ins as (insert into trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_CustomerID,
            ExchangeTrades_CustomerUCC, ExchangeTrades_TradeDate, ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType,
            ExchangeTrades_ProductID, ExchangeTrades_SecurityCode, ExchangeTrades_BuySell, ExchangeTrades_Quantity,
            ExchangeTrades_Price, ExchangeTrades_TradeNumber, ExchangeTrades_OrderNumber, ExchangeTrades_TerminalID,
            ExchangeTrades_BranchID, ExchangeTrades_FinYear, ExchangeTrades_CreateUser, ExchangeTrades_CreateDateTime)
        select comexchangetrades_companyid, excsegmt, c.cnt_internalId, r.ucc, r.d, s.number, s.suffix, upload_product(r.symbol),
            r.symbol, r.side, r.qty, r.price, r.tradeno, r.orderno, r.terminal, c.cnt_branchId,
            (select FinYear_Code from Master_FinYear where r.d between FinYear_StartDate and FinYear_EndDate), modifyuser::int, now()
        from r left join lateral (select min(cnt_internalId) as cnt_internalId, min(cnt_branchId) as cnt_branchId
                from Tbl_master_Contact where upper(cnt_ucc) = r.ucc) c on true
            left join lateral upload_settlement(excsegmt, r.d) s on true
        where r.d > lcktradedate and r.d <= expiredate and not exists (select 1 from trans_ExchangeTrades t
            where ExchangeTrades_CompanyID = comexchangetrades_companyid and ExchangeTrades_Segment = excsegmt
              and ExchangeTrades_TradeDate::date = r.d and ExchangeTrades_TradeNumber = r.tradeno and ExchangeTrades_BuySell = r.side)
        returning ExchangeTrades_ID)
    select (select count(*) from r), (select count(*) from r where d <= lcktradedate), (select count(*) from r where d > expiredate),
        (select array_agg(ExchangeTrades_ID) from ins) into total, locked, expired, ids;
    refused := locked + expired;
    if refused > 0 then
        "LockMsg" := refused || ' trade(s) not imported: ' || locked || ' locked (up to ' || to_char(lcktradedate, 'DD-MM-YYYY')
            || '), ' || expired || ' after the expiry date ' || to_char(expiredate, 'DD-MM-YYYY');
    end if;
    open counts for select total as "Records", coalesce(cardinality(ids), 0) as "Imported", refused as "Refused",
        total - refused - coalesce(cardinality(ids), 0) as "AlreadyStored";
    open trades for select ExchangeTrades_TradeDate as "TradeDate", ExchangeTrades_TradeNumber as "TradeNumber",
            ExchangeTrades_CustomerUCC as "UCC", ExchangeTrades_SecurityCode as "Symbol", ExchangeTrades_BuySell as "BuySell",
            ExchangeTrades_Quantity as "Quantity", ExchangeTrades_Price as "Price"
        from trans_ExchangeTrades where ExchangeTrades_ID = any(ids) order by ExchangeTrades_ID;
end $$;

-- NSE-CM early pay-in (EPI) file, one client's early pay-in of a security a line:
--   settlement number, settlement type, client code (UCC), symbol, quantity
-- The rows replace those stored for the same company, segment and settlement.
create function "Import_NSECM_EPI"(company_id varchar, segmentid int, modifyuser int, filepath varchar) returns void
language sql as $$
    with r as (select f[1] as settno, upper(f[2]) as setttype, upper(f[3]) as ucc, upper(f[4]) as symbol, f[5]::numeric as qty
        from upload_csv_rows(filepath)),
    old as (delete from Trans_EarlyPayIn where EarlyPayIn_CompanyID = company_id and EarlyPayIn_SegmentID = segmentid
        and (EarlyPayIn_SettlementNumber, EarlyPayIn_SettlementType) in (select settno, setttype from r))
    insert into Trans_EarlyPayIn (EarlyPayIn_CompanyID, EarlyPayIn_SegmentID, EarlyPayIn_SettlementNumber, EarlyPayIn_SettlementType,
        EarlyPayIn_CustomerID, EarlyPayIn_UCC, EarlyPayIn_ProductID, EarlyPayIn_SecurityCode, EarlyPayIn_Quantity,
        EarlyPayIn_CreateUser, EarlyPayIn_CreateDateTime)
    select company_id, segmentid, settno, setttype, (select min(cnt_internalId) from Tbl_master_Contact where upper(cnt_ucc) = ucc),
        ucc, upload_product(symbol), symbol, qty, modifyuser, now()
    from r;
$$;

-- INPX (and INKX, below) closing-rates file, one product a line:
--   date (dd-MM-yyyy), symbol, closing price
-- The rates of the products found replace those stored for the module and date. Result sets: the message, the lines
-- whose symbol is not a product.
create function "Import_INPXClosingRates"(module varchar, filepath varchar, modifyuser varchar) returns setof refcursor
language plpgsql as $$
declare n int; m int; msg refcursor; missing refcursor;
begin
    with r as (select to_date(f[1], 'DD-MM-YYYY') as d, upload_product(f[2]) as product, f[3]::numeric as rate
        from upload_csv_rows(filepath)),
    old as (delete from Trans_ClosingRates using r where ClosingRates_Module = module and ClosingRates_Date = r.d
        and ClosingRates_ProductID = r.product),
    ins as (insert into Trans_ClosingRates (ClosingRates_Module, ClosingRates_Date, ClosingRates_ProductID, ClosingRates_Rate,
            ClosingRates_CreateUser, ClosingRates_CreateDateTime)
        select module, d, product, rate, modifyuser::int, now() from r where product is not null returning 1)
    select (select count(*) from ins), (select count(*) from r where product is null) into n, m;
    open msg for select n || ' closing rate(s) imported, ' || m || ' product(s) not found' as "Message";
    open missing for select f[2] as "Symbol", f[1] as "Date", f[3] as "ClosePrice" from upload_csv_rows(filepath)
        where upload_product(f[2]) is null;
    return next msg;
    return next missing;
end $$;

create function "Import_INKXClosingRates"(module varchar, filepath varchar, modifyuser varchar) returns setof refcursor
language sql as $$ select "Import_INPXClosingRates"(module, filepath, modifyuser) $$;

-- NMASS margin file, one security a line:
--   date (dd-MM-yyyy), symbol, VaR margin %, extreme loss margin %, applicable margin %
-- The margins of the products found replace those stored for the company, segment and date. Result sets: the message,
-- the lines whose symbol is not a product.
create function "Import_NMass_Margin"(company_id varchar, segmentid int, modifyuser varchar, filepath varchar)
returns setof refcursor language plpgsql as $$
declare n int; m int; msg refcursor; missing refcursor;
begin
    with r as (select to_date(f[1], 'DD-MM-YYYY') as d, upload_product(f[2]) as product, f[3]::numeric as var,
            f[4]::numeric as elm, f[5]::numeric as app
        from upload_csv_rows(filepath)),
    old as (delete from Trans_ScripMargin using r where ScripMargin_CompanyID = company_id and ScripMargin_SegmentID = segmentid
        and ScripMargin_Date = r.d and ScripMargin_ProductID = r.product),
    ins as (insert into Trans_ScripMargin (ScripMargin_CompanyID, ScripMargin_SegmentID, ScripMargin_Date, ScripMargin_ProductID,
            ScripMargin_VaRMargin, ScripMargin_ELM, ScripMargin_AppMargin, ScripMargin_CreateUser, ScripMargin_CreateDateTime)
        select company_id, segmentid, d, product, var, elm, app, modifyuser::int, now() from r where product is not null returning 1)
    select (select count(*) from ins), (select count(*) from r where product is null) into n, m;
    open msg for select n || ' margin(s) imported, ' || m || ' product(s) not found' as "Message";
    open missing for select f[2] as "Symbol", f[1] as "Date" from upload_csv_rows(filepath) where upload_product(f[2]) is null;
    return next msg;
    return next missing;
end $$;

-- Copies the client's trades of the date range from the other company and segment into the current ones, with the
-- current segment's settlement of the trade date (the other one's when it has none); trades pulled before and trades
-- after the current company's licence expiry are skipped. An empty date is 1900-01-01, as in T-SQL.
create function "PULL_OTHERTRADES"(clientid varchar, segment int, companyid varchar, fromdate varchar, todate varchar,
    finyear varchar, othercompanyid varchar, othersegmentid int, creatuser int) returns void language plpgsql as $$
begin
    insert into trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_CustomerID,
        ExchangeTrades_CustomerUCC, ExchangeTrades_TradeDate, ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType,
        ExchangeTrades_ProductID, ExchangeTrades_SecurityCode, ExchangeTrades_BuySell, ExchangeTrades_Quantity,
        ExchangeTrades_Price, ExchangeTrades_TradeNumber, ExchangeTrades_OrderNumber, ExchangeTrades_TerminalID,
        ExchangeTrades_BranchID, ExchangeTrades_FinYear, ExchangeTrades_CreateUser, ExchangeTrades_CreateDateTime)
    select companyid, segment, t.ExchangeTrades_CustomerID, t.ExchangeTrades_CustomerUCC, t.ExchangeTrades_TradeDate,
        coalesce(s.number, t.ExchangeTrades_SettlementNumber), coalesce(s.suffix, t.ExchangeTrades_SettlementType),
        t.ExchangeTrades_ProductID, t.ExchangeTrades_SecurityCode, t.ExchangeTrades_BuySell, t.ExchangeTrades_Quantity,
        t.ExchangeTrades_Price, t.ExchangeTrades_TradeNumber, t.ExchangeTrades_OrderNumber, t.ExchangeTrades_TerminalID,
        t.ExchangeTrades_BranchID, finyear, creatuser, now()
    from trans_ExchangeTrades t left join lateral upload_settlement(segment, t.ExchangeTrades_TradeDate) s on true
    where t.ExchangeTrades_CompanyID = othercompanyid and t.ExchangeTrades_Segment = othersegmentid
      and t.ExchangeTrades_CustomerID = clientid and t.ExchangeTrades_TradeDate::date between tsql_datetime(fromdate)::date and tsql_datetime(todate)::date
      and t.ExchangeTrades_TradeDate::date <= (select c.cmp_ExpiryDate::date from tbl_master_company c where c.cmp_internalId = companyid)
      and not exists (select 1 from trans_ExchangeTrades p where p.ExchangeTrades_CompanyID = companyid
          and p.ExchangeTrades_Segment = segment and p.ExchangeTrades_CustomerID = clientid
          and p.ExchangeTrades_TradeDate = t.ExchangeTrades_TradeDate and p.ExchangeTrades_TradeNumber = t.ExchangeTrades_TradeNumber
          and p.ExchangeTrades_BuySell = t.ExchangeTrades_BuySell);
end $$;
