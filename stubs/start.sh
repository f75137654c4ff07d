#!/usr/bin/env bash
# Starts the backend stand-in on 127.0.0.1:5123 and the app on the device stand-in, whose
# preferences point the app at it. Commands on standard input: tap, type, back, answer, screen,
# wait, quit. The device keeps its folder (preferences, cache, files) in stubs/Device/device.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build LorneTix.sln -v q -nologo > /dev/null
dotnet stubs/Server/bin/Debug/net10.0/LorneTix.Server.dll --urls http://127.0.0.1:5123 &
server=$!
trap 'kill $server 2> /dev/null' EXIT
sleep 2
dotnet stubs/Device/bin/Debug/net10.0/LorneTix.Device.dll --folder stubs/Device/device \
    --prefs stubs/Device/prefs.json --server http://127.0.0.1:5123 --location 37.9838,23.7275 "$@"
