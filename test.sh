#!/usr/bin/env bash
# Builds everything and runs all tests under Xvfb, with the stand-ins the tests need.
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/shell32/libshell32.so stubs/shell32/shell32.c
export LD_LIBRARY_PATH="$PWD/stubs/shell32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
# the tests' own temporary folder, so they leave the program's index cache alone
export TMPDIR="$(mktemp -d)"
dotnet build PelriRex.sln
xvfb-run -a dotnet test PelriRex.sln --no-build
