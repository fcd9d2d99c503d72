#!/bin/bash
# Builds the System.DirectoryServices.AccountManagement stand-in into stubs/bin.
set -e
cd "$(dirname "$0")"
mkdir -p ../bin
mcs -nologo -target:library -out:../bin/System.DirectoryServices.AccountManagement.dll AccountManagement.cs
