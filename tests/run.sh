#!/bin/bash
# Builds the program, the device stand-in and the tests, then runs each test class in a test host of
# its own: the classes share the program's single PDMApplicationCoordinator and its forms.
set -e
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/ptyfix/libptyfix.so stubs/ptyfix/ptyfix.c -ldl
dotnet build stubs/PdmDevice/PdmDevice.csproj
dotnet build tests/ApexPDM.Tests.csproj
export LD_PRELOAD=$PWD/stubs/ptyfix/libptyfix.so MONO_IOMAP=all
passed=0; failed=0
for class in $(grep -hoE '^\s*public (sealed )?class [A-Za-z]+Tests\b' tests/*.cs | awk '{print $NF}' | sort -u); do
    out=$(xvfb-run -a dotnet test tests/ApexPDM.Tests.csproj --no-build --filter "FullyQualifiedName~.$class." --blame-hang-timeout 120s 2>&1) || true
    echo "$out" | grep -E '^\s+Failed |Passed!|Failed!|Aborted|Error Message' -A2 || true
    p=$(echo "$out" | grep -oE 'Passed: +[0-9]+' | grep -oE '[0-9]+' | tail -1); f=$(echo "$out" | grep -oE 'Failed: +[0-9]+' | grep -oE '[0-9]+' | tail -1)
    echo "$out" | grep -q 'Test Run Aborted' && f=$((${f:-0}+1))
    passed=$((passed+${p:-0})); failed=$((failed+${f:-0}))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
