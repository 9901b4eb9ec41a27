#!/bin/bash
# Builds the site and runs all tests under Mono against the started program: start.sh serves a copy of the
# site (SITE_ROOT/WebReport; the tests write SITE_ROOT/WebConfig.ini) with the schema and the test data,
# on ports of its own.
set -uo pipefail
cd "$(dirname "$0")"
export SQLSERVER_PORT=${SQLSERVER_PORT:-14331} CRM_PORT=${CRM_PORT:-14341} FASTCGI_PORT=${FASTCGI_PORT:-9001} WEB_PORT=${WEB_PORT:-8081}
export SITE_ROOT=$(mktemp -d) CRM_ACCOUNTS="9001:crm#9001"
dotnet build tests/WebReport.Tests.csproj -v q -nologo || exit 1
cp -r WebReport "$SITE_ROOT/WebReport"
log=$SITE_ROOT/start.log
SITE=$SITE_ROOT/WebReport setsid bash start.sh tests/data/TestData.sql > "$log" 2>&1 &
started=$!
trap 'kill -- -$started 2>/dev/null; sleep 1; rm -rf "$SITE_ROOT"' EXIT
for i in $(seq 240); do grep -q "Login.aspx" "$log" && break; kill -0 $started 2>/dev/null || { cat "$log"; exit 1; }; sleep 0.5; done
cat "$log"
dotnet test tests/WebReport.Tests.csproj --no-build 2>&1 | tee "$SITE_ROOT/test.log"
rc=${PIPESTATUS[0]}
passed=$(grep -oE 'Passed: +[0-9]+' "$SITE_ROOT/test.log" | grep -oE '[0-9]+' | tail -1)
failed=$(grep -oE 'Failed: +[0-9]+' "$SITE_ROOT/test.log" | grep -oE '[0-9]+' | tail -1)
echo "${passed:-0} passed, ${failed:-0} failed"
exit $rc
