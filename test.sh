#!/bin/bash
# Builds everything, then runs all tests under Mono with the stand-ins, on an X display.
set -e
cd "$(dirname "$0")"
./build.sh
. stubs/env.sh
runner=$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
with_display mono "$runner" tests/bin/Debug/net48/Setup.Tests.dll -parallel none -noshadow "$@"
