#!/usr/bin/env bash
# Builds the native stand-ins for Windows DLLs reached through DllImport: bin/libuser32.so, bin/libkernel32.so, bin/libgdi32.so.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
for n in user32 kernel32 gdi32; do gcc -shared -fPIC -O2 -Wall -o bin/lib$n.so $n.c -ldl; done
