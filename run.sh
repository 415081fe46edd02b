#!/usr/bin/env bash
# Starts PelriRex with the arguments given: builds it when needed, starts the files-server
# stand-in in the background unless it answers, makes the game stand-in folder on first use, and
# runs the program under Mono (under Xvfb when there is no display).
set -e
cd "$(dirname "$0")"
exe=src/PelriRex/bin/Debug/net48/PelriRex.exe
[ -f "$exe" ] || dotnet build PelriRex.sln
[ stubs/shell32/libshell32.so -nt stubs/shell32/shell32.c ] || gcc -shared -fPIC -o stubs/shell32/libshell32.so stubs/shell32/shell32.c
port="${PELRIREX_SERVER_PORT:-8731}"
server="http://127.0.0.1:$port"
state="${XDG_DATA_HOME:-$HOME/.local/share}/PelriRex-stubs"
mkdir -p "$state"
if ! curl -sf "$server/mirrors.txt" > /dev/null; then
	nohup python3 stubs/files-server/serve.py "$port" "$state/files-server" > "$state/files-server.log" 2>&1 &
	until curl -sf "$server/mirrors.txt" > /dev/null; do sleep 0.2; done
fi
[ -d "$state/wow" ] || stubs/wow/make-wow.sh "$state/wow"
# the program reads its mirror list from this cache before it asks the real host
mkdir -p "${TMPDIR:-/tmp}/PelriRex" && curl -sf "$server/mirrors.txt" > "${TMPDIR:-/tmp}/PelriRex/mirrors.txt"
export LD_LIBRARY_PATH="$PWD/stubs/shell32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
if [ -n "$DISPLAY" ]; then
	exec mono "$exe" "$@"
else
	exec xvfb-run -a -s "-screen 0 1024x768x24" mono "$exe" "$@"
fi
