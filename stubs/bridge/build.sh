#!/bin/bash
# Builds the 7984 bridge stand-in (stubs/bin/bridge.exe) and its service wrapper (stubs/bin/bridge7984).
set -e
cd "$(dirname "$0")"
mkdir -p ../bin
mcs -nologo -target:exe -out:../bin/bridge.exe -r:System.dll -r:System.Xml.dll bridge.cs
cat > ../bin/bridge7984 <<'SH'
#!/bin/sh
# Stand-in wrapper for the 7984 bridge service: runs the licence server stand-in on localhost:7984.
exec mono "$(dirname "$0")/bridge.exe" localhost 7984
SH
chmod +x ../bin/bridge7984
