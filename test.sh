#!/usr/bin/env bash
# Builds and starts the page (start.sh), then runs the tests, which drive it over HTTP.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
"$ROOT/start.sh"
dotnet test "$ROOT/tests/Import_F005.Tests.csproj" -nologo
