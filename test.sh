#!/usr/bin/env bash
# Builds everything and runs all tests under Xvfb, with the stand-ins the tests need: the shell
# library, the files server (stopped afterwards) and a game folder in a registry of their own.
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/shell32/libshell32.so stubs/shell32/shell32.c
export LD_LIBRARY_PATH="$PWD/stubs/shell32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
# the tests' own temporary folder and registry, so they leave the program's cache and game alone
export TMPDIR="$(mktemp -d)"
export MONO_REGISTRY_PATH="$TMPDIR/registry"
export PELRIREX_TEST_WOW="$(stubs/wow/make-wow.sh "$TMPDIR/wow")"
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 stubs/files-server/serve.py "$port" "$TMPDIR/files-server" > "$TMPDIR/files-server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; rm -rf "$TMPDIR"' EXIT
export PELRIREX_TEST_SERVER="http://127.0.0.1:$port"
dotnet build PelriRex.sln
until curl -sf "$PELRIREX_TEST_SERVER/mirrors.txt" > /dev/null; do sleep 0.2; done
# the program reads its mirror list from this cache before it asks the real host
mkdir -p "$TMPDIR/PelriRex" && curl -sf "$PELRIREX_TEST_SERVER/mirrors.txt" > "$TMPDIR/PelriRex/mirrors.txt"
xvfb-run -a dotnet test PelriRex.sln --no-build
