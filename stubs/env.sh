# スタブの準備。stubs/start.sh と tests/run.sh が読み込む。
# スタンドインのビルド、自己署名証明書、更新サーバー（nginx）の起動と停止。
STUBS=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
ROOT=$(dirname "$STUBS")
RUN=$STUBS/run
INI=$ROOT/src/BelviRen/BelviRen.ini
export MONO_IOMAP=all PATH=$STUBS:$PATH

# kernel32 の代わりと、アプリケーション・インストーラーの代わりをビルドする
build_stubs() {
    mkdir -p "$RUN/tmp"
    gcc -shared -fPIC -o "$RUN/libkernel32.so" "$STUBS/kernel32.c"
    mcs -out:"$RUN/MainApp.exe" "$STUBS/MainApp.cs" >/dev/null
}

# 設定ファイルの値
ini_value() {
    sed -n "s/^$1=//p" "$INI" | tr -d '\r'
}

# 更新サーバーを起動する。$1 が配るフォルダ
start_server() {
    [ -f "$RUN/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost/O=BelviRen stub $(date +%s)" \
        -addext subjectAltName=DNS:localhost -keyout "$RUN/key.pem" -out "$RUN/cert.pem" 2>/dev/null
    cert-sync --user "$RUN/cert.pem" >/dev/null
    echo "$(ini_value UpdateId):$(openssl passwd -apr1 "$(ini_value UpdatePw)")" > "$RUN/htpasswd"
    ln -sfn "$(realpath "$1")" "$RUN/www"
    cp "$STUBS/nginx.conf" "$RUN/nginx.conf"
    nginx -e "$RUN/error.log" -p "$RUN/" -c "$RUN/nginx.conf"
}

stop_server() {
    kill "$(cat "$RUN/nginx.pid")"
}

# mono で exe を動かす（DISPLAY がなければ Xvfb の上で）
run_mono() {
    if [ -z "$DISPLAY" ]; then
        set -- xvfb-run -a mono "$@"
    else
        set -- mono "$@"
    fi
    LD_PRELOAD=$RUN/libkernel32.so "$@"
}
