#!/bin/bash
# Stand-in for Microsoft SQL Server: builds stubs/bin/sqlserver.exe (mono) from the sources beside this script.
set -e
cd "$(dirname "$0")"
mkdir -p ../bin
mcs -nologo -target:exe -out:../bin/sqlserver.exe -r:System.Data.dll -r:Mono.Data.Sqlite.dll -r:System.Core.dll *.cs
