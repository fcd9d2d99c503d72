#!/bin/bash
# Builds the MSI.DLL stand-in (libMSI.DLL.so, a name Mono probes for [DllImport("MSI.DLL")] through
# LD_LIBRARY_PATH) and the msiexec stand-in (msiexec.exe wrapper + msiexec-standin.exe) into stubs/bin.
set -e
d="$(cd "$(dirname "$0")" && pwd)"; bin="$d/../bin"
mkdir -p "$bin"
gcc -shared -fPIC -O2 -Wall -o "$bin/libMSI.DLL.so" "$d/msi.c" $(pkg-config --cflags --libs libmsi-1.0)
[ -f "$bin/Microsoft.Web.Administration.dll" ] || "$d/../Microsoft.Web.Administration/build.sh"
mcs -nologo -out:"$bin/msiexec-standin.exe" -r:System.dll -r:System.Core.dll -r:"$bin/Microsoft.Web.Administration.dll" "$d/msiexec.cs"
cat > "$bin/msiexec.exe" <<'SH'
#!/bin/sh
# Stand-in for msiexec.exe (found on PATH by Process.Start): runs the mono msiexec stand-in beside it.
d=$(dirname "$0")
LD_LIBRARY_PATH="$d${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" exec mono "$d/msiexec-standin.exe" "$@"
SH
chmod +x "$bin/msiexec.exe"
