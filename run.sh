#!/usr/bin/env bash
# Starts Syvorix Calendar under Mono against the Outlook stand-in (stubs/Outlook). Its store is the
# file $OUTLOOK_STORE (default ~/outlook-store.xml); a missing one is made from the example store,
# with the example's dates moved into the current month. The web browser is the stand-in in
# stubs/browser, reached through PATH; fonts.conf gives Mono's default font as Liberation Sans.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
export PATH="$PWD/stubs/browser:$PATH"
export FONTCONFIG_FILE="$PWD/fonts.conf"
export OUTLOOK_STORE="${OUTLOOK_STORE:-$HOME/outlook-store.xml}"
[ -f "$OUTLOOK_STORE" ] || sed "s/2026-12-/$(date +%Y-%m-)/g" stubs/Outlook/example-store.xml > "$OUTLOOK_STORE"
[ -f src/bin/Debug/net48/Calendar.exe ] || dotnet build src/Calendar.csproj
exec mono src/bin/Debug/net48/Calendar.exe
