#!/bin/bash
# Writes the registry values IIS setup writes (HKLM\SOFTWARE\Microsoft\InetStp), creates the web root,
# registers the W3SVC service and starts it through the service control stand-in unless it is running.
set -e
D=$(cd "$(dirname "$0")" && pwd)
BIN=$(cd "$D/../bin" && pwd)
mkdir -p /tmp/stubs/wwwroot
mono "$BIN/reg.exe" import "$D/inetstp.reg"
mono "$BIN/sc.exe" create W3SVC "World Wide Web Publishing Service" "$BIN/w3svc" 2 >/dev/null
mono "$BIN/sc.exe" start W3SVC >/dev/null
