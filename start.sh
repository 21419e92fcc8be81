#!/usr/bin/env bash
# Builds RTGA and serves it at http://127.0.0.1:PORT/ (PORT defaults to 8080) until stopped:
# Mono's FastCGI server runs the pages behind nginx, in place of IIS.
set -eu
cd "$(dirname "$0")"
./build.sh
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1))}
ROOT=$PWD/src/RTGA
RUN=$(mktemp -d)
sed -e "s|@PORT@|$PORT|; s|@FCGI_PORT@|$FCGI_PORT|; s|@ROOT@|$ROOT|; s|@RUN@|$RUN|" nginx.conf > "$RUN/nginx.conf"
# Mono finds libPidOpt2.so and libmx.so for DllImport("libPidOpt2.dll") and ("libmx.dll") here.
export LD_LIBRARY_PATH=$ROOT/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
fastcgi-mono-server4 /applications=/:"$ROOT" /socket=tcp:127.0.0.1:"$FCGI_PORT" &
trap 'kill $! 2>/dev/null; rm -rf "$RUN"' EXIT
echo "RTGA: http://127.0.0.1:$PORT/"
nginx -c "$RUN/nginx.conf"
