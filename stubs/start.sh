#!/usr/bin/env bash
# BelviRen をここで起動する: ビルドし、スタブを用意して更新サーバーを立て、exe を mono で動かす。
# stubs/start.sh [配るフォルダ]  省略時は環境変数 BELVIREN_WWW、それもなければ stubs/www
set -e
. "$(dirname "$0")/env.sh"
OUT=$ROOT/src/BelviRen/bin/Debug/net48
dotnet build "$ROOT/src/BelviRen" -v q -nologo >/dev/null
build_stubs
cp "$RUN/MainApp.exe" "$OUT/$(ini_value MainAppFileName)"
cp "$RUN/MainApp.exe" "$RUN/setup.exe"
(cd "$RUN" && python3 -m zipfile -c "$STUBS/www/update/BelviRen_setup.zip" setup.exe)
start_server "${1:-${BELVIREN_WWW:-$STUBS/www}}"
trap stop_server EXIT
cd "$OUT"
run_mono BelviRen.exe
