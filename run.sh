#!/usr/bin/env bash
# Builds ProfileNET and the replacement of the service's servers (stubs/Server), starts the replacement
# in the background on 127.0.0.1:${SERVER_PORT:-8765}, then the program under mono from its output
# folder, with the device's licence in place and http_proxy pointing at the replacement; stops the
# replacement when the program ends. DEVICE_IMEI and DEVICE_ID pass through from the environment.
set -e
cd "$(dirname "$0")"
port=${SERVER_PORT:-8765}
dotnet build ProfileNET/ProfileNET.csproj -nologo -v q
dotnet build stubs/Server/Server.csproj -nologo -v q
mono stubs/Server/bin/Debug/net48/Server.exe "$port" &
trap "kill $!" EXIT
cd ProfileNET/bin/Debug/net48
cp license.txt '\windows\license.txt'
http_proxy=http://127.0.0.1:$port mono ProfileNET.exe
