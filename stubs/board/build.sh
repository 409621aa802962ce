#!/usr/bin/env bash
# Builds the pty ioctl wrapper the board stand-in needs (LD_PRELOAD for mono, see ptyioctl.c).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -o bin/libptyioctl.so ptyioctl.c -ldl
