#!/usr/bin/env bash
# Builds the WMI stand-in bin/System.Management.dll (loaded instead of Mono's through MONO_PATH).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
mcs -nologo -target:library -out:bin/System.Management.dll Management.cs
