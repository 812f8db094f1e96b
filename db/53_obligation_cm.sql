-- Cash-market obligation statement (bill) of a settlement (management/ObligationStatementCM.aspx):
-- the charge set-ups it reads and its procedures, computed from the stored trades (trans_ExchangeTrades).
set check_function_bodies = off;

alter table Master_Products add column if not exists Products_ISIN varchar(12);

-- Charge rates of a company's segment from a date on, in per cent of the value
create table config_cmcharges (
    cmcharges_ID serial primary key,
    cmcharges_CompanyID varchar(10),
    cmcharges_ExchangeSegmentID int,          -- company-exchange id (Session usersegid)
    cmcharges_DateFrom datetime,
    cmcharges_BrkgDelivery numeric(18,6),     -- brokerage, delivery quantity
    cmcharges_BrkgSquareOff numeric(18,6),    -- brokerage, squared-off quantity
    cmcharges_SttDelivery numeric(18,6),      -- securities transaction tax, both sides of delivery
    cmcharges_SttSquareOff numeric(18,6),     -- securities transaction tax, sell side of square-off
    cmcharges_TranCharge numeric(18,6),       -- exchange transaction charges on turnover
    cmcharges_StampDuty numeric(18,6),        -- stamp duty on turnover
    cmcharges_ServTax numeric(18,6),          -- service tax on brokerage, transaction charges and SEBI fee
    cmcharges_SBC numeric(18,6),              -- Swachh Bharat cess on brokerage and transaction charges
    cmcharges_KKC numeric(18,6)               -- Krishi Kalyan cess, likewise
);

create table config_sebifee (
    sebifee_ID serial primary key,
    sebifee_CompanyID varchar(10),
    sebifee_ExchangeSegmentID int,            -- company-exchange id
    sebifee_DateFrom datetime,
    sebifee_DateTo datetime,
    sebifee_Applicablefor varchar(20),        -- None / NA: not charged
    sebifee_Rate numeric(18,4)                -- rupees per crore of turnover
);

-- The trade lines of the clients (one id or a quoted comma list) in a settlement, on the bill date when given.
-- The smaller side of a scrip squares off in full, the larger side in trade order; the rest is delivery.
-- Amounts: debits (buys) negative, credits (sells) positive; per-scrip values repeated on each line.
create function obligation_cm_trades(p_segment int, p_company text, p_clients text, p_date timestamp, p_settno text, p_setttype text)
returns table (client varchar, product int, seq bigint, instrument varchar, isin varchar, tradedate timestamp, tradeno varchar, buysell varchar,
    qty numeric, price numeric, sqr numeric, ubrk numeric, netrate numeric, amount numeric, sqrqty numeric, sqramount numeric,
    secsqr numeric, dlvqty numeric, dlvamount numeric, secdlv numeric)
language sql stable as $$
with k as (
    select * from config_cmcharges where cmcharges_CompanyID = p_company and cmcharges_ExchangeSegmentID = p_segment
        and cmcharges_DateFrom <= coalesce(p_date, now()) order by cmcharges_DateFrom desc limit 1
), t as (
    select e.*, least(coalesce(sum(ExchangeTrades_Quantity) filter (where ExchangeTrades_BuySell = 'B') over w, 0),
            coalesce(sum(ExchangeTrades_Quantity) filter (where ExchangeTrades_BuySell = 'S') over w, 0)) sq,
        sum(ExchangeTrades_Quantity) over (partition by ExchangeTrades_CustomerID, ExchangeTrades_ProductID, ExchangeTrades_BuySell
            order by ExchangeTrades_TradeDate, ExchangeTrades_TradeNumber, ExchangeTrades_ID) - ExchangeTrades_Quantity prior_qty
    from trans_ExchangeTrades e
    where ExchangeTrades_Segment = p_segment and ExchangeTrades_CompanyID = p_company
        and ExchangeTrades_SettlementNumber = p_settno and ExchangeTrades_SettlementType = p_setttype
        and (p_date is null or ExchangeTrades_TradeDate::date = p_date::date)
        and ExchangeTrades_CustomerID = any (string_to_array(replace(p_clients, '''', ''), ','))
    window w as (partition by ExchangeTrades_CustomerID, ExchangeTrades_ProductID)
), s as (
    select t.*, greatest(0, least(ExchangeTrades_Quantity, sq - prior_qty)) sqr,
        case ExchangeTrades_BuySell when 'S' then 1 else -1 end sign
    from t
), r as (
    select s.*, round(ExchangeTrades_Price * (sqr * coalesce(cmcharges_BrkgSquareOff, 0)
            + (ExchangeTrades_Quantity - sqr) * coalesce(cmcharges_BrkgDelivery, 0)) / ExchangeTrades_Quantity / 100, 4) ubrk,
        ExchangeTrades_Price * case when sign = 1 then sqr * coalesce(cmcharges_SttSquareOff, 0) else 0 end / 100 stt_sqr,
        ExchangeTrades_Price * (ExchangeTrades_Quantity - sqr) * coalesce(cmcharges_SttDelivery, 0) / 100 stt_dlv
    from s left join k on true
), n as (
    select r.*, ExchangeTrades_Price - sign * ubrk netrate from r
)
select ExchangeTrades_CustomerID, ExchangeTrades_ProductID, row_number() over (p order by ExchangeTrades_TradeDate,
    ExchangeTrades_TradeNumber, ExchangeTrades_ID), Products_Name, Products_ISIN, ExchangeTrades_TradeDate,
    ExchangeTrades_TradeNumber::varchar, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_Price, sqr, ubrk, netrate,
    sign * round(ExchangeTrades_Quantity * netrate, 2),
    sq, round(sum(sign * sqr * netrate) over p, 2), round(sum(stt_sqr) over p, 2),
    sum(sign * ExchangeTrades_Quantity) over p, round(sum(sign * (ExchangeTrades_Quantity - sqr) * netrate) over p, 2),
    round(sum(stt_dlv) over p, 2)
from n left join Master_Products on Products_ID = ExchangeTrades_ProductID
window p as (partition by ExchangeTrades_CustomerID, ExchangeTrades_ProductID)
$$;

-- The bill totals of each client: charges, gross bill, round-off to the rupee and net amount (negative: receivable by us)
create function obligation_cm_bills(p_segment int, p_company text, p_clients text, p_date timestamp, p_settno text, p_setttype text)
returns table (client varchar, brkgtax numeric, trancharge numeric, trantax numeric, stampduty numeric, sbc numeric, kkc numeric,
    sttroundoff numeric, sebifee numeric, sebitax numeric, totalcharges numeric, scripnet numeric, gross numeric, roundoff numeric, net numeric)
language sql stable as $$
with k as (
    select * from config_cmcharges where cmcharges_CompanyID = p_company and cmcharges_ExchangeSegmentID = p_segment
        and cmcharges_DateFrom <= coalesce(p_date, now()) order by cmcharges_DateFrom desc limit 1
), f as (
    select sebifee_Rate from config_sebifee where sebifee_CompanyID = p_company and sebifee_ExchangeSegmentID = p_segment
        and coalesce(p_date, now())::date between sebifee_DateFrom::date and coalesce(sebifee_DateTo, '2100-01-01')::date
        and sebifee_Applicablefor not in ('None', 'NA') limit 1
), c as (
    select client, sum(b) brkg, sum(v) turnover, sum(st) stt, sum(am) - sum(st) scripnet
    from (select client, product, sum(qty * ubrk) b, sum(qty * price) v, sum(amount) am, max(secsqr + secdlv) st
          from obligation_cm_trades(p_segment, p_company, p_clients, p_date, p_settno, p_setttype) group by client, product) x
    group by client
), a as (
    select c.*, round(brkg * cmcharges_ServTax / 100, 2) brkgtax, round(turnover * cmcharges_TranCharge / 100, 2) tran,
        round(turnover * cmcharges_StampDuty / 100, 2) stamp, round(stt, 0) - stt sttro,
        round(turnover * (select sebifee_Rate from f) / 10000000, 2) sebi, k.*
    from c left join k on true
), b as (
    select a.*, round(tran * cmcharges_ServTax / 100, 2) trantax, round((brkg + tran) * cmcharges_SBC / 100, 2) sbc,
        round((brkg + tran) * cmcharges_KKC / 100, 2) kkc, round(sebi * cmcharges_ServTax / 100, 2) sebitax from a
), g as (
    select b.*, coalesce(brkgtax, 0) + coalesce(tran, 0) + coalesce(trantax, 0) + coalesce(stamp, 0) + coalesce(sbc, 0)
        + coalesce(kkc, 0) + sttro + coalesce(sebi, 0) + coalesce(sebitax, 0) total from b
)
select client, brkgtax, tran, trantax, stamp, sbc, kkc, sttro, sebi, sebitax, total, scripnet, scripnet - total,
    round(scripnet - total, 0) - (scripnet - total), round(scripnet - total, 0)
from g
$$;

-- The clients of the settlement that have trades (all, or the given one), in the user's branches: Name, CustomerTrades_CustomerID
create function "Sp_ObligationStatementCMCLIENT"(fordate timestamp, segment int, companyid text, branchid text, settno text,
    setttype text, clientsid text)
returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
    open c for select trim(coalesce(cnt_firstName, '') || ' ' || coalesce(cnt_lastName, '')) as "Name", cnt_internalId as "CustomerTrades_CustomerID"
        from Tbl_master_Contact
        where (clientsid = 'NA' or cnt_internalId = clientsid)
            and (branchid is null or cnt_branchId::text = any (string_to_array(branchid, ',')))
            and exists (select from trans_ExchangeTrades where ExchangeTrades_CustomerID = cnt_internalId
                and ExchangeTrades_Segment = segment and ExchangeTrades_CompanyID = companyid
                and ExchangeTrades_SettlementNumber = settno and ExchangeTrades_SettlementType = setttype
                and (fordate is null or ExchangeTrades_TradeDate::date = fordate::date))
        order by 1, 2;
    return next c;
end $$;

-- The bill of one client: trade lines, charges, net amount and round-off, delivery position summary
create function "Sp_ObligationStatementCM"(segment int, companyid text, clientsid text, fordate timestamp, settno text,
    setttype text, mastersegment text default null)
returns setof refcursor language plpgsql as $$
declare c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor;
begin
    open c0 for select product as "ProductSeriesID", instrument as "Instrument", to_char(tradedate, 'DD-MM-YYYY') as "Tradedate",
            tradeno as "Tradeno", case buysell when 'B' then qty end as "BuyQuantity", case buysell when 'S' then qty end as "SellQuantity",
            case sqr when qty then 'Sqr' when 0 then 'Dlv' else 'Sqr/Dlv' end as "BrokerageType", price as "UnitPrice",
            ubrk as "UnitBrokerage", netrate as "NetRatePerUnit", case buysell when 'B' then amount end as "AmountDr",
            case buysell when 'S' then amount end as "AmountCr", sqrqty as "SqrPrLosQty", sqramount as "SqrPrLosQtyAmount",
            secsqr as "SecSqr", dlvqty as "DelobligationQty", dlvamount as "DelobligationAmount", secdlv as "SecDlv"
        from obligation_cm_trades(segment, companyid, clientsid, fordate, settno, setttype)
        order by instrument, product, seq;
    return next c0;
    open c1 for select brkgtax as "Servicetaxonbrkg", trancharge as "Temp_TranCharge", trantax as "charges", stampduty as "Temp_TotalStamduty",
            sbc as "Temp_SBCAmount", kkc as "Temp_KKCAmount", sttroundoff as "SttaxSummary_RoundOffAmount", sebifee as "sebifee",
            sebitax as "Temp_ServicTaxSebi"
        from obligation_cm_bills(segment, companyid, clientsid, fordate, settno, setttype);
    return next c1;
    open c2 for select roundoff as "roundoff", net as "sumnetamount" from obligation_cm_bills(segment, companyid, clientsid, fordate, settno, setttype);
    return next c2;
    open c3 for select distinct instrument as "Instrument", isin as "isin_number", case when dlvqty > 0 then dlvqty end as "receivablefru",
            case when dlvqty < 0 then -dlvqty end as "paybletou"
        from obligation_cm_trades(segment, companyid, clientsid, fordate, settno, setttype) where dlvqty <> 0 order by 1;
    return next c3;
end $$;

-- The printed bills of the listed clients ('ID1','ID2',...): the trade lines with the bill's figures split into
-- debit (BUY) and credit (SELL) columns, and the delivery position summary (subreport); as text, which the page formats
create function "Sp_ObligationStatementCM_CRYSTAL"(segment int, companyid text, clientsid text, fordate timestamp, settno text,
    setttype text, mastersegment text default null)
returns setof refcursor language plpgsql as $$
declare c0 refcursor; c1 refcursor;
begin
    open c0 for select t.client as "ClientID", trim(coalesce(cnt_firstName, '') || ' ' || coalesce(cnt_lastName, '')) as "ClientName",
            settno || setttype as "SettNo", instrument as "Instrument", to_char(tradedate, 'DD-MM-YYYY') as "Tradedate", tradeno as "Tradeno",
            case buysell when 'B' then qty end::text as "BuyQuantity", case buysell when 'S' then qty end::text as "SellQuantity",
            case sqr when qty then 'Sqr' when 0 then 'Dlv' else 'Sqr/Dlv' end as "BrokerageType", price::text as "UnitPrice", ubrk::text as "UnitBrokerage",
            netrate::text as "NetRatePerUnit", case buysell when 'B' then amount end::text as "AmountDr", case buysell when 'S' then amount end::text as "AmountCr",
            null::text as "SqrPrLosQtyBUY", nullif(sqrqty, 0)::text as "SqrPrLosQtySELL",
            case when dlvqty < 0 then -dlvqty end::text as "DelobligationQtyBUY", case when dlvqty > 0 then dlvqty end::text as "DelobligationQtySELL",
            case when sqramount < 0 then -sqramount end::text as "SqrPrLosQtyAmountBUY", case when sqramount > 0 then sqramount end::text as "SqrPrLosQtyAmountSELL",
            case when dlvamount < 0 then -dlvamount end::text as "DelobligationAmountBUY", case when dlvamount > 0 then dlvamount end::text as "DelobligationAmountSELL",
            secsqr::text as "SecSqr", secdlv::text as "SecDlv",
            case when sn < 0 then -sn end::text as "scripnetBUY", case when sn >= 0 then sn end::text as "scripnetSELL",
            (sum(case buysell when 'B' then qty end) over p)::text as "scripnetqtybuy", (sum(case buysell when 'S' then qty end) over p)::text as "scripnetqtysell",
            brkgtax::text as "Servicetaxonbrkg", trancharge::text as "TranCharge", trantax::text as "SrvTaxTranCharges", stampduty::text as "TotalStamduty",
            b.sbc as "SBCAmount", b.kkc as "KKCAmount", sttroundoff::text as "SttaxRoundOffAmount", b.sebifee::text as "sebifee", sebitax as "ServicTaxSebi",
            totalcharges::text as "totalchrg", case when gross < 0 then -gross end::text as "grossbillBUY", case when gross >= 0 then gross end::text as "grossbillSELL",
            case when roundoff < 0 then -roundoff end::text as "roundoffadjustBUY", case when roundoff >= 0 then roundoff end::text as "roundoffadjustSELL",
            case when net < 0 then -net end::text as "netBUY", case when net >= 0 then net end::text as "netSELL"
        from (select *, sum(amount) over (partition by client, product) - secsqr - secdlv sn
              from obligation_cm_trades(segment, companyid, clientsid, fordate, settno, setttype)) t
            join obligation_cm_bills(segment, companyid, clientsid, fordate, settno, setttype) b on b.client = t.client
            left join Tbl_master_Contact on cnt_internalId = t.client
        window p as (partition by t.client, product)
        order by 2, 1, instrument, product, seq;
    return next c0;
    open c1 for select distinct client as "ClientID", instrument as "Instrument", isin as "isin_number",
            case when dlvqty > 0 then dlvqty end::text as "receivablefru", case when dlvqty < 0 then -dlvqty end::text as "paybletou"
        from obligation_cm_trades(segment, companyid, clientsid, fordate, settno, setttype) where dlvqty <> 0 order by 1, 2;
    return next c1;
end $$;
