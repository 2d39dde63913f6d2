#!/usr/bin/env bash
# Builds the solution; "test" then runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build FedrampService.sln
