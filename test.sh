#!/usr/bin/env bash
# Builds the stand-ins, the program and its tests, then runs the tests under mono (inside Xvfb when there is no display).
set -euo pipefail
cd "$(dirname "$0")"
here=$PWD
bash stubs/build.sh
dotnet build tests/galneTra.Tests.csproj -v q -nologo
out=tests/bin/Debug/net48
# stand-ins the tests load: native Windows DLL names resolve next to the exe, managed ones through MONO_PATH
cp -f stubs/win32/bin/*.so "$out"/ 2>/dev/null || true
export MONO_PATH="$here/stubs/wmi/bin:$here/stubs/mono-webkit/bin${MONO_PATH:+:$MONO_PATH}"
export MONO_BROWSER_ENGINE=webkit
export LD_PRELOAD="$here/stubs/win32/bin/libkernel32.so"   # Mono's config sends kernel32.dll to __Internal
[ -f stubs/board/bin/libptyioctl.so ] && export LD_PRELOAD="$here/stubs/board/bin/libptyioctl.so:$LD_PRELOAD"
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb=""; [ -n "${DISPLAY:-}" ] || xvfb="xvfb-run -a"
$xvfb mono "$runner" "$out/galneTra.Tests.dll" -noshadow -parallel none -xml tests/bin/results.xml "$@" || status=$?
python3 - tests/bin/results.xml <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
t, f, e, s = (int(a.get(k)) for k in ('total', 'failed', 'errors', 'skipped'))
print('%d passed, %d failed, %d skipped' % (t - f - s, f + e, s))
PY
exit ${status:-0}
