#!/bin/bash
# Starts or stops the site: the database (db/db.sh), fastcgi-mono-server4 for the application
# /frame on src/, and nginx on 127.0.0.1 in front of it. Build first (see README).
#   ./site.sh start   start all three, wait until the login page answers, print its address
#   ./site.sh stop    stop what start started (by the pids in run/), then the database
#   ./site.sh run     start, wait for Ctrl-C or TERM, then stop
set -e

ROOT="$(cd "$(dirname "$0")" && pwd)"
SRC="$ROOT/src"
RUN="$ROOT/run"
PORT=8089
FCGI_PORT=9005
MAIL_DIR=/tmp/frame-mail
URL="http://127.0.0.1:$PORT/frame/pub/WebFormLogin2.aspx"
MONO_PID="$RUN/fastcgi-mono.pid"
NGINX_PID="$RUN/nginx.pid"

running()
{
    [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null
}

start()
{
    if [ ! -f "$SRC/bin/cz.belletix.isor.Frame.dll" ]; then
        echo "src/bin/cz.belletix.isor.Frame.dll is missing: build first (dotnet build tests/Tests.csproj)" >&2
        exit 1
    fi
    mkdir -p "$RUN/nginx-tmp" "$MAIL_DIR"
    "$ROOT/db/db.sh" start

    if ! running "$MONO_PID"; then
        MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/frame:"$SRC/" \
            /socket=tcp:127.0.0.1:$FCGI_PORT /logfile="$RUN/fastcgi-mono.log" /loglevels=Standard \
            < /dev/null > "$RUN/fastcgi-mono.out" 2>&1 &
        echo $! > "$MONO_PID"
    fi

    if ! running "$NGINX_PID"; then
        sed -e "s|@RUN@|$RUN|g" -e "s|@SRC@|$SRC|g" -e "s|@PORT@|$PORT|g" -e "s|@FCGI_PORT@|$FCGI_PORT|g" \
            "$ROOT/site/nginx.conf" > "$RUN/nginx.conf"
        nginx -p "$RUN" -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf"
    fi

    # The first request compiles the pages: allow a few minutes.
    for i in $(seq 1 300); do
        if curl -s -o /dev/null -f "$URL"; then
            echo "The site runs: $URL"
            return 0
        fi
        if ! running "$MONO_PID"; then
            echo "fastcgi-mono-server4 ended, see $RUN/fastcgi-mono.out" >&2
            exit 1
        fi
        sleep 1
    done
    echo "The site did not answer at $URL, see $RUN/fastcgi-mono.out and $RUN/nginx-error.log" >&2
    exit 1
}

stop_pid()
{
    if running "$1"; then
        PID="$(cat "$1")"
        kill "$PID"
        for i in $(seq 1 50); do
            kill -0 "$PID" 2>/dev/null || break
            sleep 0.2
        done
    fi
    rm -f "$1"
}

stop()
{
    stop_pid "$NGINX_PID"
    stop_pid "$MONO_PID"
    "$ROOT/db/db.sh" stop
}

case "$1" in
    start) start ;;
    stop) stop ;;
    run)
        start
        trap 'stop; exit 0' INT TERM
        echo "Ctrl-C stops it."
        while true; do sleep 1; done
        ;;
    *) echo "usage: $0 start|stop|run" >&2; exit 2 ;;
esac
