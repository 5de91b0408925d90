#!/usr/bin/env bash
# テストの実行: ビルドし、更新サーバー（スタブ）を立てて、xunit を mono と Xvfb で動かす。
set -e -o pipefail
. "$(dirname "$0")/../stubs/env.sh"
dotnet build "$ROOT/tests/BelviRen.Tests" -v q -nologo
build_stubs
export BELVIREN_WWW=$(mktemp -d) BELVIREN_STUB_RUN=$RUN
start_server "$BELVIREN_WWW"
trap stop_server EXIT
PACKAGES=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
status=0
run_mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    "$ROOT/tests/BelviRen.Tests/bin/Debug/net48/BelviRen.Tests.dll" -noappdomain | tee "$RUN/xunit.log" || status=$?
# 結果の行: N passed, N failed
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$RUN/xunit.log" |
    while read -r total errors failed skipped; do
        echo "tests: $((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
    done
exit $status
