#!/bin/bash
# Builds the sample packages (stand-ins for the suite's .msi files) from the .wxs files here with
# Debian's wixl into the program's output folder.
# Usage: build.sh [NAME ...]   e.g. VERSION=5.19.1000 OUT=/tmp/old build.sh SELBEBEX.J7985
# (NAME = a .wxs file name without extension; default all; VERSION default 5.20.2401).
# The SELBEBEX service's program is compiled first into stubs/bin.
set -e
d="$(cd "$(dirname "$0")" && pwd)"
out="${OUT:-$d/../../src/bin/Debug/net48}"
mkdir -p "$out"
cd "$d"
mkdir -p ../bin
gcc -O2 -Wall -o ../bin/SELBEBEX files/SELBEBEX/SELBEBEX.c
names=("$@"); [ ${#names[@]} -gt 0 ] || names=($(ls *.wxs | sed 's/\.wxs$//'))
for n in "${names[@]}"; do
  wixl -D Version="${VERSION:-5.20.2401}" -o "$out/$n.msi" "$n.wxs"
done
