#!/bin/bash
# Builds the IIS administration stand-in into stubs/bin.
set -e
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$here/../bin"
mcs -nologo -target:library -out:"$here/../bin/Microsoft.Web.Administration.dll" -r:System.Xml.Linq -r:System.Xml -r:System.Core "$here"/*.cs
