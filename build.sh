#!/bin/bash
# Builds the stand-ins under stubs/, the wizard (src/) and its tests (tests/).
set -e
cd "$(dirname "$0")"
bash stubs/Microsoft.Web.Administration/build.sh
dotnet build tests/Setup.Tests.csproj -nologo -v q -clp:ErrorsOnly
for b in stubs/*/build.sh; do
	[ "$b" = stubs/Microsoft.Web.Administration/build.sh ] || bash "$b"
done
cp src/bin/Debug/net48/*.msi tests/bin/Debug/net48/
