#!/bin/sh
# Démarre Polaris : paquets, PostgreSQL jetable, build, puis Polaris.exe (sous Xvfb sans écran)
set -e
cd "$(dirname "$0")/.."
sh scripts/setup.sh
sh scripts/pg.sh
dotnet build Polaris.sln -c Release -nologo -v q
cd program/bin/Release/net48
if [ -z "$DISPLAY" ]; then exec xvfb-run -a mono Polaris.exe; else exec mono Polaris.exe; fi
