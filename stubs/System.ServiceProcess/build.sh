#!/bin/bash
# Builds the System.ServiceProcess stand-in into stubs/bin.
set -e
cd "$(dirname "$0")"
mkdir -p ../bin
mcs -nologo -target:library -out:../bin/System.ServiceProcess.dll -r:System.dll ServiceController.cs
mcs -nologo -target:exe -out:../bin/sc.exe -r:../bin/System.ServiceProcess.dll sc.cs
