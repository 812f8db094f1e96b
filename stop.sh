#!/usr/bin/env bash
# Stops what ./start.sh started (PostgreSQL's cluster is left running).
root=$(cd "$(dirname "$0")" && pwd)
run=$root/run
[ -f "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -s stop 2>/dev/null
for p in fastcgi sqlserver; do
  [ -f "$run/$p.pid" ] && kill "$(cat "$run/$p.pid")" 2>/dev/null
  rm -f "$run/$p.pid"
done
pkill -f "fastcgi-mono-server4.*$root/src" 2>/dev/null
exit 0
