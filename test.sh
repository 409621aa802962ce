#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under mono (inside Xvfb when there is no display).
set -euo pipefail
cd "$(dirname "$0")"
bash stubs/build.sh
dotnet build tests/galneTra.Tests.csproj -v q -nologo
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb=""; [ -n "${DISPLAY:-}" ] || xvfb="xvfb-run -a"
$xvfb mono "$runner" tests/bin/Debug/net48/galneTra.Tests.dll -noshadow -xml tests/bin/results.xml "$@" || status=$?
python3 - tests/bin/results.xml <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
t, f, e, s = (int(a.get(k)) for k in ('total', 'failed', 'errors', 'skipped'))
print('%d passed, %d failed, %d skipped' % (t - f - s, f + e, s))
PY
exit ${status:-0}
