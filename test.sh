#!/usr/bin/env bash
# Builds the program and runs every test, with the application data folder in a temporary place.
set -eu
cd "$(dirname "$0")"
dotnet build tests/XboxDownload.Tests.csproj -v q -nologo
export XDG_CONFIG_HOME="$(mktemp -d)"
source stubs/env.sh
dotnet test tests/XboxDownload.Tests.csproj --no-build -v q -nologo "$@"
