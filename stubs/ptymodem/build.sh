#!/usr/bin/env bash
# Builds stubs/build/libptymodem.so, the modem-control lines of a pseudo-terminal serial port (see ptymodem.c).
set -e
cd "$(dirname "$0")"
mkdir -p ../build
gcc -shared -fPIC -O2 -Wall -o ../build/libptymodem.so ptymodem.c -ldl
