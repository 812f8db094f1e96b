#!/usr/bin/env bash
# Creates the database `backoffice` afresh on the local PostgreSQL (cluster 15/main, port 5432) and loads it:
# the SQL Server stand-in's compatibility SQL first, then db/*.sql in name order (tables, procedures, seed).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
db=${BACKOFFICE_DB:-backoffice}
su_psql() { (cd / && runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 "$@"); }
su_psql -c "do \$\$ begin if not exists (select from pg_roles where rolname = 'backoffice') then
  create role backoffice login superuser password 'backoffice'; end if; end \$\$;"
su_psql -c "drop database if exists $db with (force)"
su_psql -c "create database $db owner backoffice"
for f in "$here/../stubs/SqlServer/compat.sql" "$here"/*.sql; do
  [ -f "$f" ] || continue
  PGPASSWORD=backoffice psql -h 127.0.0.1 -U backoffice -d "$db" -q -v ON_ERROR_STOP=1 -f "$f" > /dev/null
done
