-- Export files: the export log, the F&O trades' instrument (XTS position file, custom files), the clients'
-- delivery obligations (NSE shortage reporting), and their procedures.
create table Trans_Exportfiles (
    ExportFiles_ID serial primary key,
    Exportfiles_Segment int,                 -- tbl_master_companyExchange.exch_internalId (Session usersegid)
    ExportFiles_Type varchar(50),            -- XTS Position csv, CUSTOMFILES, ShortageReporting
    ExportFiles_Name varchar(200),
    ExportFiles_BatchNumber varchar(20),
    ExportFiles_Path varchar(300),           -- below the site root, e.g. ExportFiles/POSITION/<name>
    Exportfiles_CreateUser int,
    ExportFiles_CreateDateTime datetime,
    ExportFiles_BatchStatus varchar(1),      -- E (or NULL) exported, C canceled
    ExportFiles_ModifyUser int,
    ExportFiles_ModifyDateTime datetime
);

-- The positions come from the F&O trades (Trans_FOTrades, 54_obligation_fo.sql): a client's open position in a contract
-- on a date is the sum of its trades up to that date, bought (B) + and sold (S) -.
alter table Trans_FOTrades add column FOTrades_Instrument varchar(10);  -- FUTIDX, FUTSTK, OPTIDX, OPTSTK

-- What a client has to deliver in a settlement (securities sold) and what he has delivered so far.
create table Trans_ClientDeliveries (
    ClientDeliveries_ID serial primary key,
    ClientDeliveries_CompanyID varchar(10),
    ClientDeliveries_Segment int,
    ClientDeliveries_SettlementID int,       -- Master_Settlements.Settlements_ID
    ClientDeliveries_CustomerID varchar(10),
    ClientDeliveries_ISIN varchar(12),
    ClientDeliveries_Quantity int,
    ClientDeliveries_Received int default 0
);

create function "sp_Insert_ExportFiles"(segid int, file_type varchar, file_name varchar, userid int, batch_number varchar,
    file_path varchar)
returns void language sql as $$
    insert into Trans_Exportfiles (Exportfiles_Segment, ExportFiles_Type, ExportFiles_Name, ExportFiles_BatchNumber,
        ExportFiles_Path, Exportfiles_CreateUser, ExportFiles_CreateDateTime, ExportFiles_BatchStatus)
    values (segid, file_type, file_name, batch_number, file_path, userid, now(), 'E')
$$;

-- The exchange and segment of a company segment as in file names, e.g. NSEFO.
create function exportfiles_segmentname(segment int) returns varchar language sql as $$
    select exh_shortName || exch_segmentId from tbl_master_companyExchange join tbl_master_exchange on exh_cntId = exch_exchId
    where exch_internalId = segment
$$;

-- Reports/PositionFileXTS.aspx: the open positions on the date (contracts not yet expired, net quantity not 0) of
-- the clients in clientsid ('CL..','CL..'; empty: none), one line each, written pipe-delimited:
-- client code|exchange segment|instrument|symbol|expiry|strike|option type|net quantity|net price.
-- Result sets: filename1 (XTS_POSITION_<ddMMyyyy>_<rowno>) and rowno (the segment's XTS files of that day + 1); the lines.
create function "ExportPosition_XTS"(date timestamp, segment int, companyid varchar, mastersegment varchar, clientsid varchar)
returns setof refcursor language plpgsql as $$
declare
    day date := "ExportPosition_XTS".date;
    batch int := (select count(*) + 1 from Trans_Exportfiles where ExportFiles_Type = 'XTS Position csv'
        and Exportfiles_Segment = segment and ExportFiles_Name like 'XTS\_POSITION\_' || to_char(day, 'DDMMYYYY') || '%');
    head refcursor;
    lines refcursor;
begin
    open head for select 'XTS_POSITION_' || to_char(day, 'DDMMYYYY') || '_' || batch as "filename1", batch as "rowno";
    return next head;
    open lines for
        select coalesce(c.cnt_ucc, p.FOTrades_CustomerID) as "ClientCode", exportfiles_segmentname(segment) as "Exchange",
            p.FOTrades_Instrument as "Instrument", p.FOTrades_Symbol as "Symbol",
            to_char(p.FOTrades_Expiry, 'DDMonYYYY') as "Expiry", p.FOTrades_Strike::numeric(18,2) as "Strike",
            p.FOTrades_OptionType as "OptionType", sum(p.qty)::bigint as "NetQty",
            round(sum(p.qty * p.FOTrades_Price) / sum(p.qty), 2) as "NetPrice"
        from (select *, case FOTrades_BuySell when 'B' then 1 else -1 end * FOTrades_Quantity qty from Trans_FOTrades) p
            left join tbl_master_contact c on c.cnt_internalId = p.FOTrades_CustomerID
        where p.FOTrades_CompanyID = companyid and p.FOTrades_Segment = segment
          and p.FOTrades_TradeDate::date <= day and p.FOTrades_Expiry::date >= day
          and p.FOTrades_CustomerID = any (string_to_array(replace(replace(clientsid, '''', ''), ' ', ''), ','))
        group by 1, 3, 4, p.FOTrades_Expiry, 6, 7
        having sum(p.qty) <> 0
        order by 1, 4, p.FOTrades_Expiry, 6, 7;
    return next lines;
end $$;

-- The lines of a custom file: the clients' positions between the dates, per day (DAILY) or over the period (NET).
create function customfiles_lines(companyid varchar, segment int, fromdate timestamp, todate timestamp, clients varchar,
    filetype varchar)
returns table ("Date" text, "ClientCode" varchar, "Instrument" varchar, "Symbol" varchar, "Expiry" text,
    "Strike" numeric, "OptionType" varchar, "Quantity" bigint, "Price" numeric)
language sql as $$
    select case when filetype = 'NET' then to_char(todate, 'DD-Mon-YYYY') else to_char(p.FOTrades_TradeDate, 'DD-Mon-YYYY') end,
        coalesce(c.cnt_ucc, p.FOTrades_CustomerID), p.FOTrades_Instrument, p.FOTrades_Symbol,
        to_char(p.FOTrades_Expiry, 'DD-Mon-YYYY'), p.FOTrades_Strike::numeric(18,2), p.FOTrades_OptionType,
        sum(p.qty)::bigint, coalesce(round(sum(p.qty * p.FOTrades_Price) / nullif(sum(p.qty), 0), 2), 0)
    from (select *, case FOTrades_BuySell when 'B' then 1 else -1 end * FOTrades_Quantity qty from Trans_FOTrades) p
        left join tbl_master_contact c on c.cnt_internalId = p.FOTrades_CustomerID
    where p.FOTrades_CompanyID = companyid and p.FOTrades_Segment = segment
      and p.FOTrades_TradeDate::date between fromdate::date and todate::date
      and (trim(clients) = '' or p.FOTrades_CustomerID = any (string_to_array(replace(replace(clients, '''', ''), ' ', ''), ',')))
    group by 1, 2, 3, 4, p.FOTrades_Expiry, 6, 7
    order by 2, min(p.FOTrades_TradeDate), 4, p.FOTrades_Expiry, 6, 7
$$;

-- management/customfiles.aspx: a custom file of the type (DAILY: one line per client, day and contract; NET: one per
-- client and contract for the period, dated todate) for the clients (ids, comma-separated; empty: all) between the
-- dates: date,client code,instrument,symbol,expiry,strike,option type,quantity,price.
-- Result sets: the lines; the trailer line (T,line count,total quantity); the name row (file1, FROMDATE, TODATE, SEGMENTNAME).
create function "Customfiles"(companyid varchar, segment int, fromdate timestamp, todate timestamp, clients varchar,
    mastersegment varchar, filetype varchar)
returns setof refcursor language plpgsql as $$
declare
    lines refcursor;
    trailer refcursor;
    name refcursor;
begin
    open lines for select * from customfiles_lines(companyid, segment, fromdate, todate, clients, filetype);
    return next lines;
    open trailer for select 'T' as "Record", count(*) as "Lines", coalesce(sum("Quantity"), 0) as "Quantity"
        from customfiles_lines(companyid, segment, fromdate, todate, clients, filetype);
    return next trailer;
    open name for select 'CUSTOM_' || filetype as "file1", to_char(fromdate, 'DDMMYYYY') as "FROMDATE",
        to_char(todate, 'DDMMYYYY') as "TODATE", exportfiles_segmentname(segment) as "SEGMENTNAME";
    return next name;
end $$;

-- The short deliveries of the company's settlements of the financial year whose delivery pay-out is on sdate.
create function shortage_lines(finyear varchar, companyid varchar, segment int, sdate timestamp)
returns table ("SettlementType" varchar, "SettlementNumber" varchar, "ClientCode" varchar, "ISIN" varchar, "ShortQuantity" int)
language sql as $$
    select s.Settlements_TypeSuffix, s.Settlements_Number, coalesce(c.cnt_ucc, d.ClientDeliveries_CustomerID),
        d.ClientDeliveries_ISIN, d.ClientDeliveries_Quantity - coalesce(d.ClientDeliveries_Received, 0)
    from Trans_ClientDeliveries d join Master_Settlements s on s.Settlements_ID = d.ClientDeliveries_SettlementID
        left join tbl_master_contact c on c.cnt_internalId = d.ClientDeliveries_CustomerID
    where d.ClientDeliveries_CompanyID = companyid and d.ClientDeliveries_Segment = segment and s.Settlements_FinYear = finyear
      and s.Settlements_DeliveryPayout::date = sdate::date
      and d.ClientDeliveries_Quantity > coalesce(d.ClientDeliveries_Received, 0)
    order by 2, 1, 3, 4
$$;

-- management/ShortageReportingToNSE.aspx: the clients' short deliveries (to deliver less delivered) of the settlements
-- whose delivery pay-out is on sdate, one line each: settlement type,settlement number,client code,ISIN,short quantity.
-- When there are any, the batch is logged in Trans_Exportfiles (type ShortageReporting, status E) as
-- SHORTAGE_REPORTING_<ddMMyyyy>_<batch>.csv in ExportFiles/ShortageReporting/. Result sets: the lines; the file name.
create function "Export_ShortageReportingToNSE"(finyear varchar, companyid varchar, segment int, sdate timestamp, userid int)
returns setof refcursor language plpgsql as $$
declare
    batch int := (select count(*) + 1 from Trans_Exportfiles where ExportFiles_Type = 'ShortageReporting'
        and substr(ExportFiles_Name, 20, 8) = to_char(sdate, 'DDMMYYYY'));
    fname varchar := 'SHORTAGE_REPORTING_' || to_char(sdate, 'DDMMYYYY') || '_' || batch || '.csv';
    lines refcursor;
    name refcursor;
begin
    if exists (select from shortage_lines(finyear, companyid, segment, sdate)) then
        insert into Trans_Exportfiles (Exportfiles_Segment, ExportFiles_Type, ExportFiles_Name, ExportFiles_BatchNumber,
            ExportFiles_Path, Exportfiles_CreateUser, ExportFiles_CreateDateTime, ExportFiles_BatchStatus)
        values (segment, 'ShortageReporting', fname, batch, 'ExportFiles/ShortageReporting/' || fname, userid, now(), 'E');
    end if;
    open lines for select * from shortage_lines(finyear, companyid, segment, sdate);
    return next lines;
    open name for select fname as "FileName";
    return next name;
end $$;
