#!/usr/bin/env bash
# Builds the MDCCommApi.dll stand-in as stubs/build/libMDCCommApi.so (the name Mono probes for "MDCCommApi.dll").
# It registers its reply message through the User32.dll stand-in, so that one is built first.
set -e
cd "$(dirname "$0")"
bash ../user32/build.sh
gcc -shared -fPIC -O2 -Wall -o ../build/libMDCCommApi.so mdccommapi.c -L../build -luser32 -lX11 -lpthread -Wl,-rpath,'$ORIGIN'
