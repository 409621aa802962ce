#!/usr/bin/env bash
# Builds the program and the stand-ins, lays out run/ as the machine's disk and starts the program as the machine does:
#   run/                    <root>: filled from src/root/ (settings .da2, GUI web folder, ...); what the program writes stays
#   run/galneTra/           the exe folder: build output + native stand-ins (libuser32.so, libkernel32.so); working folder
#                           (shipped data, src/root/ and the build's *.json, go in only when run/ is new; later starts
#                           refresh the program's binaries only)
#   run/galneTra/e:/        the USB key: not there by default; mkdir it (with rhea/rheaData/... inside) to plug the key in
#   run/galneTra/C:/...     Windows programs the code starts by absolute path (stand-in), run/winbin/cmd.exe on PATH
#   run/rheaBoot, run/calvivelBoot, run/galneTra/driver   boot launchers / upgrader (stand-in: start the program again)
# Starts Xvfb when there is no DISPLAY, the controller-board stand-in on COM1/COM2 with the control FIFO run/board.fifo,
# the web updater's FTP server on 127.0.0.1:2121 (run/ftp), then mono galneTra.exe; stops the stand-ins when the program (and any restart of it) has ended.
# Usage: ./run.sh [--fresh]     (--fresh: start from the shipped files again, forgetting what the program saved)
set -euo pipefail
cd "$(dirname "$0")"
here=$PWD root=$PWD/run exe=$PWD/run/galneTra
[ "${1:-}" = --fresh ] && rm -rf "$root"
new=; [ -d "$root" ] || new=1   # the machine's disk is laid out once: shipped data go only into a new run/

bash stubs/build.sh
dotnet build src/galneTra.csproj -v q -nologo

mkdir -p "$exe"
if [ -n "$new" ]; then
	[ -d src/root ] && cp -r src/root/. "$root"/
	cp -rf src/bin/Debug/net48/. "$exe"/
else	# later starts refresh only the program's binaries: what the program saved (settings, imported messages) stays
	find src/bin/Debug/net48 -maxdepth 1 -type f ! -name Translations.json ! -name ResetTranslations.json \
		! -name Currencies.json -exec cp -f {} "$exe"/ \;
fi
cp -f stubs/win32/bin/*.so "$exe"/
# Mono's own config maps gdi32.dll to libgdiplus: galneTra.exe's AddFontResource goes to the stand-in instead
sed -i 's|</configuration>|  <dllmap dll="gdi32.dll" target="libgdi32.so" />\n</configuration>|' "$exe/galneTra.exe.config"
for p in "$root"/rheaBoot/rheaPcVMCboot.exe "$root"/calvivelBoot/calvivelPcVMCboot.exe "$exe"/driver/GpuUpgrader.exe \
	"$exe"/C:/WINDOWS/system32/{uwfmgr,ewfmgr,shutdown,rundll32,chkntfs}.exe "$exe"/C:/WINDOWS/explorer.exe \
	"$exe"/C:/Windows/System32/GfxUIEx.exe "$exe"/C:/VideoDriver_V1/Utilities/{IEGDGUI,Setup}.exe \
	"$exe"/C:/VideoDriver_V2/Utilities/{EMGDGUI,Setup}.exe "$root"/winbin/cmd.exe; do
	mkdir -p "$(dirname "$p")"
	cp -f stubs/winprog/bin/winprog.exe "$p"
done

pids=()
stop() {
	[ -n "${app:-}" ] && kill -- -"$app" 2>/dev/null || true
	for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done
}
trap stop EXIT
trap 'exit 130' INT TERM

if [ -z "${DISPLAY:-}" ]; then
	: > "$root/xvfb.display"
	Xvfb -displayfd 5 -screen 0 "${SCREEN:-1280x1024x24}" -nolisten tcp -noreset 5>"$root/xvfb.display" 2>"$root/xvfb.log" &
	pids+=($!)
	for i in $(seq 50); do [ -s "$root/xvfb.display" ] && break; sleep 0.1; done
	export DISPLAY=:$(cat "$root/xvfb.display")
	# the server's keymap switches VTs on Ctrl+Alt+F1..F12 itself: without those actions the hot keys (Ctrl+Alt held:
	# F2 F2 F3 F3 then P/T/Q/B) reach the program (-noreset: the server keeps the keymap when its last client leaves)
	if command -v xkbcomp >/dev/null; then
		xkbcomp "$DISPLAY" - 2>/dev/null | sed 's/SwitchScreen([^)]*)/NoAction()/' | xkbcomp - "$DISPLAY" 2>/dev/null || true
	else
		echo "xkbcomp not found (Debian x11-xkb-utils): Ctrl+Alt+F2/F3 stay VT switches, the hot keys do not reach the program"
	fi
	echo "Xvfb on DISPLAY=$DISPLAY (screenshot: DISPLAY=$DISPLAY import -window root shot.png)"
fi

fifo=$root/board.fifo
[ -p "$fifo" ] || mkfifo "$fifo"
python3 stubs/board/board.py --dir "$exe" --cpu COM1 --touch COM2 --control "$fifo" >"$root/board.log" 2>&1 &
pids+=($!)
for i in $(seq 100); do grep -q '^ready' "$root/board.log" && break; sleep 0.1; done
grep -q '^ready' "$root/board.log" || { echo "board stand-in did not start, see run/board.log"; exit 1; }
echo "board stand-in ready: echo prog > run/board.fifo (see stubs/board for the other commands)"

# the API's peer (stubs/apipeer: the outside device on CalvivelAPI's port COM3): echo A2 > run/api.fifo, answers in run/api.log
[ -p "$root/api.fifo" ] || mkfifo "$root/api.fifo"
python3 stubs/apipeer/apipeer.py --dir "$exe" --port COM3 --control "$root/api.fifo" >"$root/api.log" 2>&1 &
pids+=($!)
for i in $(seq 100); do grep -q '^ready' "$root/api.log" && break; sleep 0.1; done

# the web updater's FTP server (calvivelNetwork/NetworkSettings.txt points at it): put GUI.ver/GUI.zip, Settings.ver/Settings.da2 in run/ftp
mkdir -p "$root/ftp"
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -d "$root/ftp" -u vmc -P vmc -w >"$root/ftp.log" 2>&1 &
pids+=($!)

export MONO_PATH="$here/stubs/wmi/bin:$here/stubs/mono-webkit/bin${MONO_PATH:+:$MONO_PATH}"
export MONO_BROWSER_ENGINE=webkit
# libptyioctl: serial ports on ptys; libkernel32: Mono's config sends kernel32.dll to __Internal, so it is preloaded
export LD_PRELOAD="$here/stubs/win32/bin/libkernel32.so${LD_PRELOAD:+:$LD_PRELOAD}"
[ -f stubs/board/bin/libptyioctl.so ] && export LD_PRELOAD="$here/stubs/board/bin/libptyioctl.so:$LD_PRELOAD"
export PATH="$root/winbin:$PATH"
export MONO_REGISTRY_PATH=$root/registry   # HKLM writes land in run/ (HKCU: Mono's ~/.mono/registry)
export STANDIN_LOG=$root/standin.log STANDIN_APP_PIDFILE=$root/app.pid STANDIN_RESTART="$exe"$'\nmono\ngalneTra.exe'

# the program in a process group of its own: the boot launchers and the programs they start again stay in it
cd "$exe"
setsid mono galneTra.exe &
app=$!
echo "$app" > "$STANDIN_APP_PIDFILE"
while kill -0 "$app" 2>/dev/null || kill -0 -- -"$app" 2>/dev/null; do sleep 1; done
