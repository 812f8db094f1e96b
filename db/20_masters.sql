-- Masters that the sign-in and most pages read: company, exchanges and segments, financial years,
-- settlements, branches, currencies.
create table tbl_master_company (
    cmp_internalId varchar(10) primary key,
    cmp_Name varchar(100),
    cmp_ExpiryDate datetime                 -- the licence's end: imports refuse trade dates after it
);

create table tbl_master_exchange (
    exh_cntId varchar(10) primary key,       -- EXB0000001 = BSE, EXN0000002 = NSE, ...
    exh_shortName varchar(20)
);

create table tbl_master_segment (
    seg_id int primary key,                  -- 7 NSE-CM, 18 BSE-CM, ...
    seg_name varchar(20),                    -- <exchange short name>-<segment>, e.g. BSE-CM
    seg_ExchangeSegmentID int                -- the master exchange segment: 1 NSE-CM, 4 BSE-CM, ...
);

create table tbl_master_companyExchange (
    exch_internalId int primary key,         -- Session usersegid
    exch_compId varchar(10),
    exch_exchId varchar(10),
    exch_segmentId varchar(10),              -- CM, FO, COMM, CDX, ...
    exch_membershipType varchar(20)
);

create table Master_FinYear (
    FinYear_Code varchar(10) primary key,    -- e.g. 2026-2027
    FinYear_StartDate datetime,
    FinYear_EndDate datetime
);

create table Master_Settlements (
    Settlements_ID serial primary key,
    Settlements_ExchangeSegmentID int,
    Settlements_FinYear varchar(10),
    Settlements_Type varchar(50),
    Settlements_Number varchar(7),
    Settlements_TypeSuffix varchar(1),
    Settlements_StartDateTime datetime,
    Settlements_EndDateTime datetime,
    Settlements_FundsPayin datetime,
    Settlements_FundsPayout datetime,
    Settlements_DeliveryPayin datetime,
    Settlements_DeliveryPayout datetime,
    Settlements_CustConfirmDate datetime,
    Settlements_IsLocked varchar(1) default 'N',  -- Y: its trades are locked (Session LCKTRADE)
    Settlements_CreateUser int,
    Settlements_CreateDateTime datetime,
    Settlements_ModifyUser int,
    Settlements_ModifyDateTime datetime
);

create table tbl_master_branch (
    branch_id int primary key,
    branch_description varchar(100),
    branch_parentId int                      -- 0 for a head office
);

create table Master_Currency (
    Currency_ID int primary key,
    Currency_Name varchar(50),
    Currency_Symbol varchar(10)
);

create table tbl_master_user (
    user_id int primary key,                 -- Session userid
    user_name varchar(100),
    user_loginId varchar(50) unique,
    user_password varchar(50),
    user_contactId varchar(20),
    user_branchId int,
    user_lastCompany varchar(10),            -- Session LastCompany
    user_lastSegement int                    -- tbl_master_segment.seg_id: Session userlastsegment
);

create table Master_Exchange (
    Exchange_ID int primary key,
    Exchange_Name varchar(100),
    Exchange_ShortName varchar(20)
);

create table Master_Products (
    Products_ID serial primary key,
    Products_Name varchar(100),
    Products_ShortName varchar(50)
);

create table Tbl_master_Contact (
    cnt_id serial primary key,
    cnt_internalId varchar(10) unique,       -- CL... clients, EM... employees, ...
    cnt_firstName varchar(50),
    cnt_middleName varchar(50),
    cnt_lastName varchar(50),
    cnt_ucc varchar(20),                     -- the client's code at the exchange
    cnt_branchId int,
    cnt_contactType varchar(50)              -- e.g. Relationship Partner
);

create table tbl_master_email (
    eml_id serial primary key,
    eml_cntId varchar(10),
    eml_email varchar(100),
    eml_ccEmail varchar(100),
    eml_status varchar(1)                    -- N: not to be used
);

create table tbl_master_groupmaster (
    gpm_id serial primary key,
    gpm_code varchar(20),
    gpm_description varchar(100),
    gpm_Type varchar(50),
    gpm_emailId varchar(100)
);

create table tbl_trans_group (
    grp_id serial primary key,
    grp_contactId varchar(10),
    grp_groupMaster int                      -- tbl_master_groupmaster.gpm_id
);

alter table tbl_master_branch add column branch_code varchar(20), add column branch_cpEmail varchar(100);
