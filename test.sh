#!/bin/bash
# Builds the site (WebReport/bin) and runs the tests under Mono.
set -uo pipefail
cd "$(dirname "$0")"
out=$(mktemp)
dotnet test tests/WebReport.Tests.csproj 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
passed=$(grep -oE 'Passed: +[0-9]+' "$out" | grep -oE '[0-9]+' | tail -1)
failed=$(grep -oE 'Failed: +[0-9]+' "$out" | grep -oE '[0-9]+' | tail -1)
echo "${passed:-0} passed, ${failed:-0} failed"
rm -f "$out"
exit $rc
