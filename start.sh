#!/usr/bin/env bash
# Starts everything the site needs and serves it on http://127.0.0.1:8080/ :
# PostgreSQL (Debian cluster), the database load, the SQL Server stand-in, fastcgi-mono-server4 and nginx.
# SITE_PORT, FASTCGI_PORT, SQL_PORT and BACKOFFICE_DB change the ports and the database name.
# It builds first (the stand-ins into src/Bin/, the SQL Server stand-in, the tests). ./stop.sh stops what it started.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
run=$root/run
site_port=${SITE_PORT:-8080} fastcgi_port=${FASTCGI_PORT:-9000} sql_port=${SQL_PORT:-1433} db=${BACKOFFICE_DB:-backoffice}
"$root/stop.sh"
dotnet build "$root/BackOffice.sln" -nologo -v q
mkdir -p "$run" /tmp/backoffice/sqlfiles/reports /tmp/backoffice/mail "$root/src/ExportFiles/Upload" "$root/src/Documents/NSDLOfflineClientXML"
chmod 777 /tmp/backoffice /tmp/backoffice/sqlfiles /tmp/backoffice/mail

# PostgreSQL
if [ -x "$root/db/load.sh" ]; then
  pg_ctlcluster 15 main start 2>/dev/null || true
  "$root/db/load.sh"
fi

# SQL Server stand-in on 127.0.0.1:1433 (web.config names that port)
if [ -f "$root/stubs/SqlServer/bin/SqlServer.dll" ]; then
  nohup dotnet "$root/stubs/SqlServer/bin/SqlServer.dll" "$sql_port" \
    "Host=127.0.0.1;Port=5432;Database=$db;Username=backoffice;Password=backoffice" \
    > "$run/sqlserver.log" 2>&1 &
  echo $! > "$run/sqlserver.pid"
fi

# fastcgi-mono-server4 on 127.0.0.1:9000
export MONO_IOMAP=all
nohup fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:$fastcgi_port \
  /logfile="$run/fastcgi.log" /loglevels=Standard > "$run/fastcgi.out" 2>&1 &
echo $! > "$run/fastcgi.pid"

# nginx on 127.0.0.1:8080
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_max_body_size 50m;
  client_body_temp_path $run/nginx-body;
  fastcgi_temp_path $run/nginx-fastcgi;
  proxy_temp_path $run/nginx-proxy;
  uwsgi_temp_path $run/nginx-uwsgi;
  scgi_temp_path $run/nginx-scgi;
  fastcgi_read_timeout 300s;
  server {
    listen 127.0.0.1:$site_port;
    root $root/src;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:$fastcgi_port;
    }
  }
}
CONF
nginx -c "$run/nginx.conf"

# wait until the site answers (the first request compiles it)
for i in $(seq 1 60); do
  if curl -sf -o /dev/null -m 120 http://127.0.0.1:$site_port/management/frm_legendPopUp.aspx; then
    echo "site up: http://127.0.0.1:$site_port/"; exit 0
  fi
  sleep 1
done
echo "site did not answer; see $run/" >&2; exit 1
