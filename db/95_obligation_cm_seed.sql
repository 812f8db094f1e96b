-- Charge set-ups of the demo company's cash-market segments (BSE-CM 1, NSE-CM 2) for the obligation statement.
insert into config_cmcharges (cmcharges_CompanyID, cmcharges_ExchangeSegmentID, cmcharges_DateFrom, cmcharges_BrkgDelivery,
    cmcharges_BrkgSquareOff, cmcharges_SttDelivery, cmcharges_SttSquareOff, cmcharges_TranCharge, cmcharges_StampDuty,
    cmcharges_ServTax, cmcharges_SBC, cmcharges_KKC)
select 'COR0000001', s, '2026-04-01', 0.5, 0.05, 0.1, 0.025, 0.00325, 0.01, 14, 0.5, 0.5 from unnest(array[1, 2]) s;

insert into config_sebifee (sebifee_CompanyID, sebifee_ExchangeSegmentID, sebifee_DateFrom, sebifee_Applicablefor, sebifee_Rate)
select 'COR0000001', s, '2026-04-01', 'Client', 15 from unnest(array[1, 2]) s;
