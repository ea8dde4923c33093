#!/usr/bin/env bash
# Starts BrineRex against the register stand-in (stubs/register.py) on the port of BrineRex.cfg,
# through the serial-event launcher (stubs/SerialEventLauncher) with the modem-line library
# (stubs/modemlines.so) preloaded, on the display in DISPLAY. The stand-in stops when the driver
# exits. Its journal of the commands it accepted is /tmp/BrineRex/journal.txt.
set -euo pipefail
cd "$(dirname "$0")"
out=stubs/SerialEventLauncher/bin/Debug/net48
[ -f stubs/modemlines.so ] || gcc -shared -fPIC -o stubs/modemlines.so stubs/modemlines.c -ldl
dotnet build stubs/SerialEventLauncher -v quiet -nologo
port=$(sed -n 1p "$out/BrineRex.cfg" | tr -d '\r')
mkdir -p "$(sed -n 7p "$out/BrineRex.cfg" | tr -d '\r')"
python3 stubs/register.py "$port" /tmp/BrineRex/journal.txt &
register=$!
trap 'kill $register' EXIT
sleep 1
LD_PRELOAD="$PWD/stubs/modemlines.so" MONO_IOMAP=all mono "$out/SerialEventLauncher.exe"
