#!/usr/bin/env bash
# Builds ProfileNET and starts it under mono from its output folder, with the device's licence in place.
set -e
cd "$(dirname "$0")"
dotnet build 002_ProfileNET/ProfileNET.csproj -nologo -v q
cd 002_ProfileNET/bin/Debug/net48
cp license.txt '\windows\license.txt'
mono ProfileNET.exe
