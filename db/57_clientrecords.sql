-- Client records: the clients' pledged stocks (management/PledgeEntry.aspx).
create table Trans_PledgedStocks (
    PledgedStocks_ID serial primary key,
    PledgedStocks_CompanyID varchar(10),
    PledgedStocks_SegmentID int,             -- tbl_master_companyExchange.exch_internalId
    PledgedStocks_CustomerID varchar(10),    -- tbl_master_contact.cnt_internalId
    PledgedStocks_ProductID int,             -- Master_Products.Products_ID
    PledgedStocks_PurchaseDate datetime,
    PledgedStocks_Quantity int,
    PledgedStocks_PledgeDate datetime,
    PledgedStocks_UnPledgeDate datetime,     -- NULL while pledged
    PledgedStocks_Pledgee varchar(100)
);

-- The client's stocks pledged in the financial year (pledged by its end, not released before its start), all of them
-- or the one of pledgedstocksid.
create function "Report_PledgedStocks"(companyid varchar, finyear varchar, client varchar, pledgedstocksid varchar)
returns table ("PledgedStocks_ID" int, "SegmentName" varchar, "ClientName" varchar, "ProductName" varchar,
    "PurchaseDate" text, "Quantity" int, "PledgeDate" text, "UnPledgeDate" text, "Pledgee" varchar)
language sql as $$
    select p.PledgedStocks_ID, x.exh_shortName || '-' || e.exch_segmentId,
        trim(coalesce(c.cnt_firstName, '') || ' ' || coalesce(c.cnt_lastName, '')), m.Products_Name,
        to_char(p.PledgedStocks_PurchaseDate, 'DD-Mon-YYYY'), p.PledgedStocks_Quantity,
        to_char(p.PledgedStocks_PledgeDate, 'DD-Mon-YYYY'), to_char(p.PledgedStocks_UnPledgeDate, 'DD-Mon-YYYY'),
        p.PledgedStocks_Pledgee
    from Trans_PledgedStocks p join Master_FinYear f on f.FinYear_Code = finyear
        left join tbl_master_companyExchange e on e.exch_internalId = p.PledgedStocks_SegmentID
        left join tbl_master_exchange x on x.exh_cntId = e.exch_exchId
        left join tbl_master_contact c on c.cnt_internalId = p.PledgedStocks_CustomerID
        left join Master_Products m on m.Products_ID = p.PledgedStocks_ProductID
    where p.PledgedStocks_CompanyID = companyid and p.PledgedStocks_CustomerID = client
      and (pledgedstocksid = 'All' or p.PledgedStocks_ID::text = pledgedstocksid)
      and p.PledgedStocks_PledgeDate <= f.FinYear_EndDate
      and (p.PledgedStocks_UnPledgeDate is null or p.PledgedStocks_UnPledgeDate >= f.FinYear_StartDate)
    order by p.PledgedStocks_PledgeDate, m.Products_Name
$$;
