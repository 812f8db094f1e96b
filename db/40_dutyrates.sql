-- Duty rates between exchanges, listed by management/DutyRatesMaster_Int.aspx.
create table Trans_IntDutyRates (
    IntDutyRates_ID serial primary key,
    IntDutyRates_ExchangeSegmentID int,
    IntDutyRates_Date datetime,
    IntDutyRates_AssetID int,
    IntDutyRates_ExchangeFrom int,
    IntDutyRates_ExchangeTo int,
    IntDutyRates_Rate numeric(18, 6)
);
