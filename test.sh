#!/usr/bin/env bash
# Builds SiteProjects and its tests, starts the site with its stand-ins (start.sh), runs the tests under Mono
# and stops the site again. Exits non-zero when a test fails.
set -eu
cd "$(dirname "$0")"
trap 'for pid in out/run/*.pid; do kill "$(cat "$pid")" 2>/dev/null || true; done' EXIT
./start.sh
dotnet build tests -nologo -v q
mono out/tests/SiteProjects.Tests.exe
