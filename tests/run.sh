#!/bin/bash
# Builds the program and its tests, then runs the tests under Mono in a headless display.
# Mono's registry (~/.mono/registry) is kept in a new HOME for the run.
set -e
cd "$(dirname "$0")/.."
dotnet build tests/ZoomCtrl.Tests.csproj
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
HOME="$(mktemp -d)" timeout 600 ./run-headless.sh mono "$runner" tests/bin/Debug/net48/ZoomCtrl.Tests.dll -noappdomain
