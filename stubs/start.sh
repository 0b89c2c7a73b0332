#!/usr/bin/env bash
# Starts the SBO device stand-in on stubs/state (a copy of stubs/devices, made
# once) and the program with its search pointed at the stand-in (unicast to
# 127.0.0.1, written into the program's registry key first). Needs an X display.
# Ctrl-C or closing the window stops both. README says how to restart the
# stand-in alone (to reboot the devices).
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
cd "$top"
dotnet build -v q -nologo stubs/SboDeviceStub >/dev/null
dotnet build -v q -nologo src >/dev/null
[ -d stubs/state ] || cp -r stubs/devices stubs/state
stubs/search-here.sh
mono stubs/SboDeviceStub/bin/Debug/net48/SboDeviceStub.exe stubs/state &
stub=$!
trap 'kill $stub 2>/dev/null' EXIT
sleep 1
cd src/bin/Debug/net48
MONO_IOMAP=all mono SBO-DeviceManager.exe
