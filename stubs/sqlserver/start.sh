#!/bin/bash
# Stand-in for Microsoft SQL Server: registers the instance (registry keys SQL Server setup writes) and starts
# the server in the background unless its port already listens. Settings: SQLSTANDIN_PORT (1433),
# SQLSTANDIN_SA_PASSWORD, SQLSTANDIN_DATA (/tmp/stubs/mssql: catalog, data, log and backup folders, log file).
set -e
DIR="$(cd "$(dirname "$0")" && pwd)"
BIN="$DIR/../bin/sqlserver.exe"
PORT="${SQLSTANDIN_PORT:-1433}"
STATE="${SQLSTANDIN_DATA:-/tmp/stubs/mssql}"
[ -f "$BIN" ] || "$DIR/build.sh"
mkdir -p "$STATE"
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; }
if ! listening; then
	nohup mono "$BIN" "$PORT" >>"$STATE/server.log" 2>&1 </dev/null &
	echo $! >"$STATE/server.pid"
	for i in $(seq 1 150); do listening && break; sleep 0.1; done
	listening || { echo "sqlserver stand-in did not start; see $STATE/server.log" >&2; exit 1; }
else
	mono "$BIN" --register
fi
