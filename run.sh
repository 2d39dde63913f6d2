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
