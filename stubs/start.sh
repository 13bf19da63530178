#!/usr/bin/env bash
# Starts the program pointed at the stand-in servers of stubs/.
set -eu
cd "$(dirname "$0")/.."
dotnet build src -v q -nologo
source stubs/env.sh
dotnet src/bin/Debug/net10.0/XboxDownload.dll
