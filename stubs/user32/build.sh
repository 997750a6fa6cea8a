#!/usr/bin/env bash
# Builds the User32.dll stand-in as stubs/build/libuser32.so (+ libUser32.so, the name Mono probes for "User32.dll").
set -e
cd "$(dirname "$0")"
mkdir -p ../build
gcc -shared -fPIC -O2 -Wall -o ../build/libuser32.so user32.c -lpthread
ln -sf libuser32.so ../build/libUser32.so
