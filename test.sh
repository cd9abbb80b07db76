#!/usr/bin/env bash
# Builds everything and runs the tests under Mono on a display of Xvfb's, with a home of their own:
# Mono keeps the registry and the log under it.
set -e
cd "$(dirname "$0")"
dotnet build tests/CalendarTests.csproj
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all HOME="$(mktemp -d)"
xvfb-run -a -s "-screen 0 1600x1000x24" mono "$RUNNER" tests/bin/Debug/net48/CalendarTests.dll "$@"
