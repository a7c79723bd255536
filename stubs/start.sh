#!/usr/bin/env bash
# Makes the stand-ins ready, as root, as often as it is run: PostgreSQL (the stand-in for SAP HANA) installed and
# started, its role and database made, the stand-in schemas and demo data (re)loaded, and the Service Layer
# stand-in built and started in the background unless it already answers.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"

if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
service postgresql start

as_postgres() { su postgres -c "psql -v ON_ERROR_STOP=1 -tAc \"$1\""; }
if [ "$(as_postgres "SELECT 1 FROM pg_roles WHERE rolname = 'pdfscanner'")" != "1" ]; then
    as_postgres "CREATE ROLE pdfscanner LOGIN PASSWORD 'pdfscanner'"
fi
if [ "$(as_postgres "SELECT 1 FROM pg_database WHERE datname = 'pdfscanner'")" != "1" ]; then
    as_postgres "CREATE DATABASE pdfscanner OWNER pdfscanner"
fi
PGPASSWORD=pdfscanner psql -q -h localhost -U pdfscanner -d pdfscanner -f "$here/hana/schema.sql"

url=http://127.0.0.1:50000/b1s/v1/Login
if ! curl -s -o /dev/null "$url"; then
    dotnet build -c Release "$here/ServiceLayer/ServiceLayer.csproj" >"$here/ServiceLayer.log" 2>&1
    cd "$here/ServiceLayer"
    setsid nohup dotnet bin/Release/net10.0/ServiceLayer.dll >>"$here/ServiceLayer.log" 2>&1 </dev/null &
    for _ in $(seq 60); do
        curl -s -o /dev/null "$url" && break
        sleep 1
    done
fi
curl -s -o /dev/null "$url" || { echo "Service Layer stand-in did not start; see $here/ServiceLayer.log" >&2; exit 1; }
echo "stand-ins ready"
