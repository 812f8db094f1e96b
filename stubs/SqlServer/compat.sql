-- Stand-in for SQL Server, which cannot be had here: the PostgreSQL objects that let the TDS stand-in hand the
-- pages' T-SQL on to PostgreSQL with few rewrites. db/load.sh runs this file first; it can be run again.

-- T-SQL's datetime type (table columns, casts inside functions).
do $$ begin
    create domain datetime as timestamp;
exception when duplicate_object then null;
end $$;

-- getdate(): the current local date and time.
create or replace function getdate() returns timestamp
    language sql stable as 'select localtimestamp';

-- len(): length without trailing blanks, as T-SQL counts.
create or replace function len(text) returns integer
    language sql immutable as 'select length(rtrim($1))';

-- String +: 'a' + col, col + col (text, varchar, char). NULL gives NULL, as in T-SQL; numeric + stays numeric.
create or replace function tsql_concat(text, text) returns text
    language sql immutable as 'select $1 || $2';
do $$ begin
    create operator + (leftarg = text, rightarg = text, function = tsql_concat);
exception when duplicate_function or duplicate_object then null;
end $$;

-- @@IDENTITY / SCOPE_IDENTITY(): the last value a sequence (serial/identity column) gave out in this session.
create or replace function tsql_identity() returns bigint language plpgsql volatile as $$
begin
    return lastval();
exception when others then
    return null;
end $$;

-- CAST(x AS datetime) / CONVERT(datetime, x): an empty string is 1900-01-01, as in T-SQL.
create or replace function tsql_datetime(text) returns timestamp
    language sql stable as $$ select case when trim($1) = '' then timestamp '1900-01-01' else $1::timestamp end $$;
create or replace function tsql_datetime(timestamp) returns timestamp
    language sql immutable as 'select $1';
create or replace function tsql_datetime(timestamptz) returns timestamp
    language sql stable as 'select $1::timestamp';
create or replace function tsql_datetime(date) returns timestamp
    language sql immutable as 'select $1::timestamp';

-- CONVERT(varchar(n), date, style): the T-SQL date styles as text.
create or replace function tsql_datestyle(d timestamp, style integer) returns text language sql stable as $$
    select to_char(d, case style
        when 0 then 'Mon DD YYYY HH12:MIAM'  when 100 then 'Mon DD YYYY HH12:MIAM'
        when 1 then 'MM/DD/YY'               when 101 then 'MM/DD/YYYY'
        when 2 then 'YY.MM.DD'               when 102 then 'YYYY.MM.DD'
        when 3 then 'DD/MM/YY'               when 103 then 'DD/MM/YYYY'
        when 4 then 'DD.MM.YY'               when 104 then 'DD.MM.YYYY'
        when 5 then 'DD-MM-YY'               when 105 then 'DD-MM-YYYY'
        when 6 then 'DD Mon YY'              when 106 then 'DD Mon YYYY'
        when 7 then 'Mon DD, YY'             when 107 then 'Mon DD, YYYY'
        when 8 then 'HH24:MI:SS'             when 108 then 'HH24:MI:SS'
        when 9 then 'Mon DD YYYY HH12:MI:SS:MSAM'  when 109 then 'Mon DD YYYY HH12:MI:SS:MSAM'
        when 10 then 'MM-DD-YY'              when 110 then 'MM-DD-YYYY'
        when 11 then 'YY/MM/DD'              when 111 then 'YYYY/MM/DD'
        when 12 then 'YYMMDD'                when 112 then 'YYYYMMDD'
        when 13 then 'DD Mon YYYY HH24:MI:SS:MS'   when 113 then 'DD Mon YYYY HH24:MI:SS:MS'
        when 14 then 'HH24:MI:SS:MS'         when 114 then 'HH24:MI:SS:MS'
        when 20 then 'YYYY-MM-DD HH24:MI:SS' when 120 then 'YYYY-MM-DD HH24:MI:SS'
        when 21 then 'YYYY-MM-DD HH24:MI:SS.MS'    when 121 then 'YYYY-MM-DD HH24:MI:SS.MS'
        when 126 then 'YYYY-MM-DD"T"HH24:MI:SS.MS'
        else 'YYYY-MM-DD HH24:MI:SS' end)
$$;
create or replace function tsql_datestyle(d text, style integer) returns text
    language sql stable as 'select tsql_datestyle(tsql_datetime($1), $2)';

-- CONVERT(datetime, 'text', style): text in a T-SQL date style to a timestamp.
create or replace function tsql_parsedate(d text, style integer) returns timestamp language sql stable as $$
    select case
        when trim(d) = '' then timestamp '1900-01-01'
        when style in (1, 101) then to_timestamp(d, 'MM/DD/YYYY')::timestamp
        when style in (3, 103) then to_timestamp(d, 'DD/MM/YYYY')::timestamp
        when style in (4, 104) then to_timestamp(d, 'DD.MM.YYYY')::timestamp
        when style in (5, 105) then to_timestamp(d, 'DD-MM-YYYY')::timestamp
        when style in (6, 106) then to_timestamp(d, 'DD Mon YYYY')::timestamp
        when style in (11, 111) then to_timestamp(d, 'YYYY/MM/DD')::timestamp
        when style in (12, 112) then to_timestamp(d, 'YYYYMMDD')::timestamp
        else d::timestamp end
$$;
create or replace function tsql_parsedate(d timestamp, style integer) returns timestamp
    language sql immutable as 'select $1';
create or replace function tsql_datestyle(d timestamptz, style integer) returns text
    language sql stable as 'select tsql_datestyle($1::timestamp, $2)';
