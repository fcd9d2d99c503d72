#!/bin/bash
# Starts the setup wizard under Mono with the stand-ins, on $DISPLAY or an Xvfb of its own.
cd "$(dirname "$0")"
. stubs/env.sh
with_display mono "$OUT/Setup.exe" "$@"
