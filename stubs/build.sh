#!/usr/bin/env bash
# Builds the stand-ins for the capture SDKs and kernel32, each into its own folder under stubs/out.
# A folder on LD_LIBRARY_PATH plugs that device (or, for kernel32, Windows' power API) in.
set -e
cd "$(dirname "$0")"
mkdir -p out/sensoray out/magewell out/kernel32
gcc -shared -fPIC -O2 -pthread -o out/sensoray/libmid2253_x64.so mid2253.c
gcc -shared -fPIC -O2 -pthread -o out/magewell/libLibMWCapture.so LibMWCapture.c
gcc -shared -fPIC -O2 -o out/kernel32/libkernel32.so kernel32.c
