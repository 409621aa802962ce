#!/usr/bin/env bash
# Builds the Windows-program stand-in bin/winprog.exe (run.sh copies it to each path where the code starts a program).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
mcs -nologo -r:Mono.Posix.dll -out:bin/winprog.exe WinProg.cs
