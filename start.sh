#!/usr/bin/env bash
# Starts the back end on this machine: builds if needed, creates the SQLite database from the schema
# when it is missing, starts the stand-ins of stubs/, fastcgi-mono-server4 on web/ and nginx in front
# of it on 127.0.0.1, then runs until stopped (Ctrl-C ends everything it started).
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
PORT=${PORT:-8080}
export MONO_IOMAP=all

[ -f web/bin/com.alrato.zalrilor.BusinessLayer.dll ] || dotnet build src/BusinessLayer.csproj
[ -f stubs/StandIns/bin/Debug/net48/StandIns.exe ] || dotnet build stubs/StandIns/StandIns.csproj
mkdir -p web/App_Data
[ -f web/App_Data/zalrilor.db ] || python3 -c 'import sqlite3,sys; sqlite3.connect(sys.argv[1]).executescript(open(sys.argv[2]).read())' \
    web/App_Data/zalrilor.db src/QueryFacade/schema.sql

RUN=$(mktemp -d)
chmod 711 "$RUN"  # nginx's worker (nobody) writes its temp folders inside
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$RUN"' EXIT
trap 'exit 0' INT TERM

mono stubs/StandIns/bin/Debug/net48/StandIns.exe "$ROOT/web/Web.config" "$ROOT/web/Config.ini" "$ROOT/web/App_Data/stubs" &
(cd web && exec fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:9000 /printlog=false) &

cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/web;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf" &
echo "Back end: http://127.0.0.1:$PORT/api.ashx (Ctrl-C stops it)"
wait
