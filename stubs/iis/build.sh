#!/bin/bash
# Builds the IIS stand-ins into stubs/bin: iisreset (+ iisreset.exe), reg.exe, and w3svc (W3SVC service process).
# Needs stubs/bin/Microsoft.Web.Administration.dll (built by stubs/Microsoft.Web.Administration/build.sh).
set -e
cd "$(dirname "$0")"
mkdir -p ../bin
[ -f ../bin/Microsoft.Web.Administration.dll ] || ../Microsoft.Web.Administration/build.sh
mcs -nologo -target:exe -out:../bin/iisreset.exe -r:../bin/Microsoft.Web.Administration.dll iisreset.cs
mcs -nologo -target:exe -out:../bin/reg.exe reg.cs
cat > ../bin/iisreset <<'SH'
#!/bin/sh
# Stand-in wrapper for IIS's iisreset: runs iisreset.exe under mono.
exec mono "$(dirname "$0")/iisreset.exe" "$@"
SH
cat > ../bin/w3svc <<'SH'
#!/bin/sh
# Stand-in for the World Wide Web Publishing Service (W3SVC) process: idles until the service is stopped.
exec sleep infinity
SH
chmod +x ../bin/iisreset ../bin/w3svc
