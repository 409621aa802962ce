#!/usr/bin/env bash
# Builds the stand-in browser engine bin/mono-webkit.dll (see WebBrowser.cs); Mono's WebBrowser loads it when
# MONO_BROWSER_ENGINE=webkit and bin/ is in MONO_PATH.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
mcs -nologo -target:library -out:bin/mono-webkit.dll -r:Mono.WebBrowser.dll -r:System.Windows.Forms.dll -r:System.Drawing.dll *.cs
