-- F&O obligation statement (Reports/ObligationStatementFO_Int.aspx): F&O trades and daily settlement prices,
-- the company's CIN and compliance officer, custom report headers/footers, and the mail queue of GenericEmail.
create table Trans_FOTrades (
    FOTrades_ID serial primary key,
    FOTrades_CompanyID varchar(10),
    FOTrades_Segment int,                    -- tbl_master_companyExchange.exch_internalId, e.g. 3 NSE-FO
    FOTrades_CustomerID varchar(10),         -- the client's cnt_internalId
    FOTrades_TradeDate datetime,
    FOTrades_Symbol varchar(20),
    FOTrades_Expiry datetime,
    FOTrades_Strike numeric(18, 4) default 0,
    FOTrades_OptionType varchar(2) default 'XX',  -- XX futures, CE / PE options
    FOTrades_BuySell varchar(1),             -- B or S
    FOTrades_Quantity numeric(18, 4),
    FOTrades_Price numeric(18, 4)
);

create table Trans_FOSettlementPrice (
    FOSettlementPrice_Date datetime,
    FOSettlementPrice_Symbol varchar(20),
    FOSettlementPrice_Expiry datetime,
    FOSettlementPrice_Strike numeric(18, 4) default 0,
    FOSettlementPrice_OptionType varchar(2) default 'XX',
    FOSettlementPrice_Price numeric(18, 4)
);

alter table tbl_master_company add column cmp_CIN varchar(25);
alter table tbl_master_companyExchange add column exch_complianceName varchar(100),
    add column exch_complianceMobile varchar(20), add column exch_complianceEmail varchar(100);

create table Master_HeaderFooter (
    HeaderFooter_ID serial primary key,
    HeaderFooter_Type varchar(1),            -- H header, F footer
    HeaderFooter_Text varchar(500)
);

create table Trans_Emails (
    Emails_ID serial primary key,
    Emails_ContactID varchar(10),
    Emails_Sequence varchar(10),
    Emails_Subject varchar(300),
    Emails_Body text,
    Emails_Attachments varchar(500),         -- paths below the site root, comma-separated
    Emails_SourcePage varchar(200),
    Emails_RecipientEmail varchar(100),
    Emails_RecipientName varchar(150),
    Emails_CreateUser int,
    Emails_CreateDateTime datetime
);

-- One line per client and contract traded in the period or brought forward into it: the position brought
-- forward, the period's buys and sells, the closing position at the last settlement price, the futures'
-- mark-to-market (sell value - buy value + closing value - opening value) and the options' premium.
-- grptype BRANCH: GRPID is the client's branch; otherwise the client's group (tbl_trans_group) of that type.
create function obligation_fo_lines(fromdate timestamp, todate timestamp, clientsid varchar, selectedsegment varchar,
    companyid varchar, grptype varchar, grpid varchar, userbranchhierarchy varchar)
returns table ("CUSTOMERID" varchar, "ClientName" text, "UCC" varchar, "GRPID" int, "CntBranchID" int, "Contract" text,
    "Expiry" timestamp, "OpenQty" numeric, "PrevSettPrice" numeric, "BuyQty" numeric, "BuyValue" numeric,
    "SellQty" numeric, "SellValue" numeric, "NetQty" numeric, "SettPrice" numeric, "MTM" numeric, "Premium" numeric,
    "NetObligation" numeric)
language sql stable as $$
with t as (
    select FOTrades_CustomerID cust, FOTrades_Symbol sym, FOTrades_Expiry expiry, FOTrades_Strike strike, FOTrades_OptionType opt,
        sum(case when FOTrades_TradeDate < fromdate then case FOTrades_BuySell when 'B' then 1 else -1 end * FOTrades_Quantity else 0 end) openqty,
        sum(case when FOTrades_TradeDate >= fromdate and FOTrades_BuySell = 'B' then FOTrades_Quantity else 0 end) buyqty,
        sum(case when FOTrades_TradeDate >= fromdate and FOTrades_BuySell = 'B' then FOTrades_Quantity * FOTrades_Price else 0 end) buyvalue,
        sum(case when FOTrades_TradeDate >= fromdate and FOTrades_BuySell = 'S' then FOTrades_Quantity else 0 end) sellqty,
        sum(case when FOTrades_TradeDate >= fromdate and FOTrades_BuySell = 'S' then FOTrades_Quantity * FOTrades_Price else 0 end) sellvalue
    from Trans_FOTrades
    where FOTrades_CompanyID = companyid and FOTrades_Segment::varchar = any(string_to_array(selectedsegment, ','))
        and FOTrades_TradeDate < todate + interval '1 day' and FOTrades_Expiry >= fromdate
        and (clientsid = 'ALL' or FOTrades_CustomerID = any(string_to_array(replace(clientsid, '''', ''), ',')))
    group by 1, 2, 3, 4, 5
), l as (
    select t.*, openqty + buyqty - sellqty netqty, k.cnt_ucc, k.cnt_branchId,
        trim(coalesce(k.cnt_firstName, '') || ' ' || coalesce(k.cnt_lastName, '')) cname, g.gpm_id,
        (select FOSettlementPrice_Price from Trans_FOSettlementPrice where FOSettlementPrice_Symbol = sym and FOSettlementPrice_Expiry = expiry
            and FOSettlementPrice_Strike = strike and FOSettlementPrice_OptionType = opt and FOSettlementPrice_Date < fromdate
            order by FOSettlementPrice_Date desc limit 1) prevprice,
        (select FOSettlementPrice_Price from Trans_FOSettlementPrice where FOSettlementPrice_Symbol = sym and FOSettlementPrice_Expiry = expiry
            and FOSettlementPrice_Strike = strike and FOSettlementPrice_OptionType = opt and FOSettlementPrice_Date < todate + interval '1 day'
            order by FOSettlementPrice_Date desc limit 1) price
    from t join Tbl_master_Contact k on k.cnt_internalId = t.cust
    left join lateral (select m.gpm_id from tbl_trans_group tg join tbl_master_groupmaster m on m.gpm_id = tg.grp_groupMaster
        where tg.grp_contactId = t.cust and m.gpm_Type = grptype limit 1) g on true
    where (openqty <> 0 or buyqty + sellqty <> 0) and k.cnt_branchId::varchar = any(string_to_array(userbranchhierarchy, ','))
), m as (
    select l.*, case when upper(grptype) = 'BRANCH' then cnt_branchId else gpm_id end grp,
        case when opt = 'XX' then round(sellvalue - buyvalue + netqty * coalesce(price, 0) - openqty * coalesce(prevprice, 0), 2) else 0 end mtm,
        case when opt = 'XX' then 0 else round(sellvalue - buyvalue, 2) end premium
    from l
)
select cust, cname, cnt_ucc, grp, cnt_branchId,
    sym || ' ' || to_char(expiry, 'DD-Mon-YYYY') || case when opt = 'XX' then ' FUT' else ' ' || trim_scale(strike) || ' ' || opt end,
    expiry, openqty, prevprice, buyqty, round(buyvalue, 2), sellqty, round(sellvalue, 2), netqty, price, mtm, premium, mtm + premium
from m
where grp is not null and (grpid = 'ALL' or grp::varchar = any(string_to_array(grpid, ',')))
$$;

-- The statement of the page: [0] the lines, [1] the currency (subreport CurrencyConversion), [2] the open positions
-- after the period (OpenPosition), [3] their totals per client (OpenPositionTotal). Broker, finyear, the master
-- segments, resultmode, the header/footer ids and the collateral, summary and conversion options are not used here.
create function "ObligationStatementCOMM_Int"(fromdate timestamp, todate varchar, segment int, selectedsegment varchar,
    mastersegment int, selectedmasterseg varchar, companyid varchar, finyear varchar, grptype varchar, grpid varchar,
    resultmode varchar, userbranchhierarchy varchar, chkcollateraldeposit varchar, header varchar, footer varchar,
    colleteraldate timestamp, acurrency varchar, showsummary varchar, considerconvertbalance varchar,
    broker varchar default 'NA', clientsid varchar default 'ALL')
returns setof refcursor language plpgsql as $$
declare
    tdate timestamp := case when todate = 'NA' then fromdate else todate::timestamp end;
    r0 refcursor; r1 refcursor; r2 refcursor; r3 refcursor;
begin
    open r0 for select * from obligation_fo_lines(fromdate, tdate, clientsid, selectedsegment, companyid, grptype, grpid,
        userbranchhierarchy) order by 1, 6;
    return next r0;
    open r1 for select Currency_Name "Currency", Currency_Symbol "Symbol" from Master_Currency where Currency_ID::varchar = acurrency;
    return next r1;
    open r2 for select "CUSTOMERID", "ClientName", "Contract", "NetQty", "SettPrice", round("NetQty" * "SettPrice", 2) "Value"
        from obligation_fo_lines(fromdate, tdate, clientsid, selectedsegment, companyid, grptype, grpid, userbranchhierarchy)
        where "NetQty" <> 0 and "Expiry" > tdate order by 1, 3;
    return next r2;
    open r3 for select "CUSTOMERID", count(*) "Contracts", sum(round("NetQty" * "SettPrice", 2)) "Value"
        from obligation_fo_lines(fromdate, tdate, clientsid, selectedsegment, companyid, grptype, grpid, userbranchhierarchy)
        where "NetQty" <> 0 and "Expiry" > tdate group by 1 order by 1;
    return next r3;
end $$;

-- The company's CIN (when comprequired is Y) and name, and the compliance officer of the segment (segment, or othersegment).
create function "Get_CIN_Comlience_Grivinence"(companyid varchar, segment varchar, comprequired varchar, othersegment varchar)
returns table ("CIN" varchar, "CompanyName" varchar, "ComplianceName" varchar, "ComplianceMobile" varchar, "ComplianceEmail" varchar)
language sql stable as $$
    select case when comprequired = 'Y' then c.cmp_CIN end, c.cmp_Name, e.exch_complianceName, e.exch_complianceMobile, e.exch_complianceEmail
    from tbl_master_company c left join tbl_master_companyExchange e on e.exch_compId = c.cmp_internalId
        and e.exch_internalId::varchar = coalesce(nullif(segment, ''), othersegment)
    where c.cmp_internalId = companyid
$$;

-- The texts of the chosen header and footer (NA: none).
create function "Custom_Header_Footer"(headerid varchar, footerid varchar)
returns table ("Header" varchar, "Footer" varchar)
language sql stable as $$
    select (select HeaderFooter_Text from Master_HeaderFooter where HeaderFooter_ID::varchar = headerid),
           (select HeaderFooter_Text from Master_HeaderFooter where HeaderFooter_ID::varchar = footerid)
$$;
