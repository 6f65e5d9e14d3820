#!/bin/sh
# Construit Polaris et lance tous les tests ; finit par la ligne "N passed, N failed"
set -e
cd "$(dirname "$0")/.."
sh scripts/setup.sh
sh scripts/pg.sh
dotnet build Polaris.sln -c Release -nologo -v q
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
OUT=tests/bin/Release/net48/results.txt
set +e
XVFB=""; [ -z "$DISPLAY" ] && XVFB="xvfb-run -a"
$XVFB mono "$RUNNER" tests/bin/Release/net48/Tests.dll -parallel none 2>&1 | tee "$OUT"
set -e
TOTAL=$(sed -n 's/.*Total: \([0-9]*\).*/\1/p' "$OUT" | tail -1)
FAILED=$(sed -n 's/.*Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2/p' "$OUT" | tail -1)
ERRS=${FAILED% *}; FAILS=${FAILED#* }
if [ -z "$TOTAL" ]; then echo "0 passed, 1 failed"; exit 1; fi
SKIPPED=$(sed -n 's/.*Skipped: \([0-9]*\).*/\1/p' "$OUT" | tail -1)
echo "$((TOTAL - FAILS - ERRS - SKIPPED)) passed, $((FAILS + ERRS)) failed"
[ "$((FAILS + ERRS))" -eq 0 ]
