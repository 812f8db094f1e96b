-- Pay-out seed: the clients' trading account (SYSTM00001), a bank account with its opening balance, and two demo
-- clients whose ledgers hold a bill of settlement 2026240D (BSE-CM) and a receipt, so that a pay-out can be tried.
insert into Master_MainAccount (MainAccount_AccountCode, MainAccount_Name, MainAccount_AccountType)
values ('SYSTM00001', 'Clients - Trading Account', null), ('BNK0000001', 'HDFC Bank Current Account', 'Bank');

insert into Tbl_master_Contact (cnt_internalId, cnt_firstName, cnt_lastName, cnt_ucc, cnt_branchId)
values ('CLP0000001', 'Ravi', 'Kumar', 'RK001', 1), ('CLP0000002', 'Meena', 'Shah', 'MS002', 1);

insert into Trans_AccountsLedger (AccountsLedger_TransactionType, AccountsLedger_TransactionDate, AccountsLedger_CompanyID,
    AccountsLedger_ExchangeSegmentID, AccountsLedger_FinYear, AccountsLedger_MainAccountID, AccountsLedger_SubAccountID,
    AccountsLedger_AmountDr, AccountsLedger_AmountCr, AccountsLedger_SettlementNumber, AccountsLedger_SettlementType, AccountsLedger_Narration)
values ('Opening', '2026-04-01', 'COR0000001', 1, '2026-2027', 'BNK0000001', null, 500000, 0, null, null, 'Opening balance'),
       ('Bill', '2026-12-01', 'COR0000001', 1, '2026-2027', 'SYSTM00001', 'CLP0000001', 0, 25000, '2026240', 'D', 'Bill 2026240D'),
       ('Cash_Bank', '2026-11-20', 'COR0000001', 1, '2026-2027', 'SYSTM00001', 'CLP0000002', 0, 10000, null, null, 'Margin received'),
       ('Bill', '2026-12-01', 'COR0000001', 1, '2026-2027', 'SYSTM00001', 'CLP0000002', 4000, 0, '2026240', 'D', 'Bill 2026240D');

