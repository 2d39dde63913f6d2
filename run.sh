#!/usr/bin/env bash
# Builds the solution and starts the SQL Server stand-in (stubs/SqlServer) and an SMTP server that keeps
# the mails it receives in a maildir, then:
#   bash run.sh test    runs the tests against a new database (data/test.db, mails in data/test-mail/);
#   bash run.sh         serves the service on http://127.0.0.1:8080/FedrampService.svc through
#                       fastcgi-mono-server4 and nginx (database data/fedramp.db, mails in data/mail/),
#                       until Ctrl-C.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build FedrampService.sln
mode=${1:-start}
db=data/fedramp.db mail=data/mail
if [ "$mode" = test ]; then
    db=data/test.db mail=data/test-mail
    rm -rf data/test.db* "$mail"
fi
mkdir -p data
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll src/FedrampService "$db" &
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$mail" &
for port in 14330 2525; do
    for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
if [ "$mode" = test ]; then
    MAILDIR=$PWD/$mail dotnet test tests/FedrampService.Tests --no-build
    exit
fi
mkdir -p data/nginx
cat > data/nginx/nginx.conf <<CONF
daemon off;
master_process off;
pid $PWD/data/nginx/nginx.pid;
error_log $PWD/data/nginx/error.log;
events {}
http {
    access_log $PWD/data/nginx/access.log;
    client_body_temp_path $PWD/data/nginx/body;
    fastcgi_temp_path $PWD/data/nginx/fastcgi;
    proxy_temp_path $PWD/data/nginx/proxy;
    uwsgi_temp_path $PWD/data/nginx/uwsgi;
    scgi_temp_path $PWD/data/nginx/scgi;
    server {
        listen 127.0.0.1:8080;
        root $PWD/src/FedrampService;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:"$PWD/src/FedrampService" /socket=tcp:127.0.0.1:9000 &
nginx -c "$PWD/data/nginx/nginx.conf" &
echo "FedrampService on http://127.0.0.1:8080/FedrampService.svc (database $db, mails in $mail/new); Ctrl-C stops it"
wait
