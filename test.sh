#!/bin/bash
# Builds everything, starts the database and the site, runs all tests under Mono, and stops what
# it started (also when a step fails). Exits with the test runner's code.
ROOT="$(cd "$(dirname "$0")" && pwd)"
cd "$ROOT"
dotnet build tests/Tests.csproj -nologo || exit 1
trap './site.sh stop' EXIT
./site.sh start || exit 1
MONO_IOMAP=all mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe tests/bin/Tests.dll "$@"
