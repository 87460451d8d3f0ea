#!/usr/bin/env bash
# Builds into bin/ and runs the program's jobs.
cd "$(dirname "$0")/.."
dotnet build -o bin -v q -nologo || exit 1
passed=0 failed=0 tmp=$(mktemp -d)
check() { if [ "$2" = 0 ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }

mono bin/SystemPrinting.exe only-one 2> "$tmp/err"
[ $? = 255 ] && grep -qx 'Please, specify filename and printer name' "$tmp/err"
check "usage: one argument exits 255 with the message" $?

echo "$passed passed, $failed failed"
rm -rf "$tmp"
[ "$failed" = 0 ]
