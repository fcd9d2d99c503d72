#!/bin/bash
# Registers the 7984 bridge stand-in as the Windows service J7984svc (the wizard's sSvc7984)
# and starts it through the service control stand-in unless it is already running.
set -e
BIN=$(cd "$(dirname "$0")/../bin" && pwd)
mono "$BIN/sc.exe" create J7984svc "7984 Bridge" "$BIN/bridge7984" 2 >/dev/null
mono "$BIN/sc.exe" start J7984svc >/dev/null
