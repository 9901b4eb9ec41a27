#!/bin/bash
# Builds the site (WebReport/bin) and the SQL Server stand-in, starts the stand-in with the schema and the
# test data, and runs the tests under Mono.
set -uo pipefail
cd "$(dirname "$0")"
export SQLSERVER_PORT=${SQLSERVER_PORT:-14331}
dotnet build stubs/SqlServer -o stubs/SqlServer/bin/out -v q -nologo || exit 1
out=$(mktemp)
dotnet stubs/SqlServer/bin/out/SqlServer.dll "$SQLSERVER_PORT" sa 'Test#Pass1' WebReport Database/WebReport.sql tests/data/TestData.sql > "$out" 2>&1 &
sqlserver=$!
trap 'kill $sqlserver 2>/dev/null; rm -f "$out"' EXIT
for i in $(seq 60); do grep -q listening "$out" && break; kill -0 $sqlserver 2>/dev/null || { cat "$out"; exit 1; }; sleep 0.5; done
dotnet test tests/WebReport.Tests.csproj 2>&1 | tee "$out.test"
rc=${PIPESTATUS[0]}
passed=$(grep -oE 'Passed: +[0-9]+' "$out.test" | grep -oE '[0-9]+' | tail -1)
failed=$(grep -oE 'Failed: +[0-9]+' "$out.test" | grep -oE '[0-9]+' | tail -1)
rm -f "$out.test"
echo "${passed:-0} passed, ${failed:-0} failed"
exit $rc
