#!/usr/bin/env bash
# Builds the XPUtilities stand-ins for kernel32/gdi32/user32/advapi32 into stubs/build/xputilities/
# (XPUtilities.csproj copies them beside XPUtilities.dll; XPUtilities.dll.config maps the DLL names).
set -e
cd "$(dirname "$0")"
out=../build/xputilities
mkdir -p "$out"
for dll in kernel32 gdi32 user32 advapi32; do
  gcc -shared -fPIC -O2 -Wall -o "$out/libxp$dll.so" "$dll.c"
done
