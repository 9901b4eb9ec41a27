#!/bin/bash
# Starts Back end on this machine, all on 127.0.0.1: the SQL Server stand-in (Database/WebReport.sql and the
# scripts given as arguments), the CRM sign-in stand-in (accounts CRM_ACCOUNTS, "id:password ..."),
# mono-fastcgi-server4 serving the site folder (SITE, default WebReport/) and nginx; prints the address of
# Login.aspx and runs until stopped (Ctrl-C). WebConfig.ini is read from the site folder's parent.
set -euo pipefail
cd "$(dirname "$0")"
SITE=$(realpath "${SITE:-WebReport}")
SQLSERVER_PORT=${SQLSERVER_PORT:-14330}
CRM_PORT=${CRM_PORT:-14340}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
WEB_PORT=${WEB_PORT:-8080}
CRM_ACCOUNTS=${CRM_ACCOUNTS:-9001:crm#9001}
scripts=(Database/WebReport.sql)
for s in "$@"; do scripts+=("$(realpath "$s")"); done
dotnet build WebReport.csproj -v q -nologo >/dev/null
dotnet build stubs/SqlServer -o stubs/SqlServer/bin/out -v q -nologo >/dev/null
dotnet build stubs/CrmService -o stubs/CrmService/bin/out -v q -nologo >/dev/null
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
dotnet stubs/SqlServer/bin/out/SqlServer.dll "$SQLSERVER_PORT" sa 'Pass#1' WebReport "${scripts[@]}" > "$run/sqlserver.log" 2>&1 &
dotnet stubs/CrmService/bin/out/CrmService.dll "$CRM_PORT" $CRM_ACCOUNTS > "$run/crm.log" 2>&1 &
# MainpageSettings' fixed splash folder is a relative name here: the server works in the site folder's parent
(cd "$SITE/.." && exec fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" > "$run/fastcgi.log" 2>&1) &
chmod 755 "$run"
mkdir -m 777 "$run/tmp"
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx.log;
daemon off;
events { }
http {
    access_log off;
    client_body_temp_path $run/tmp/body;
    fastcgi_temp_path $run/tmp/fastcgi;
    proxy_temp_path $run/tmp/proxy;
    uwsgi_temp_path $run/tmp/uwsgi;
    scgi_temp_path $run/tmp/scgi;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $SITE;
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$run/nginx.conf" &
for i in $(seq 120); do
    grep -q listening "$run/sqlserver.log" && grep -q listening "$run/crm.log" && break
    sleep 0.5
done
cat "$run/sqlserver.log" "$run/crm.log"
echo "Back end: http://127.0.0.1:$WEB_PORT/Login.aspx"
wait
