-- Seed for trying the BSE trade import (management/Tradesiframe.aspx): two clients with UCCs, two BSE scrips and a
-- terminal of the demo company's BSE-CM segment (exch_internalId 1). Trades of 01-12-2026 fall in settlement 2026240 D.
insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_ucc, cnt_branchId)
values ('CLD0000001', 'Anil', 'Patel', 'AP003', 1), ('CLD0000002', 'Vidya', 'Nair', 'VN004', 1);

insert into Master_Products (Products_Name, Products_ShortName, Products_BSECode)
values ('Reliance Industries Ltd', 'RELIANCE', '500325'), ('Tata Consultancy Services Ltd', 'TCS', '532540');

insert into Master_Terminals (Terminals_CompanyID, Terminals_Segment, Terminals_TerminalID) values ('COR0000001', 1, '1001');
