#!/bin/bash
# Starts or stops the project's own MariaDB server (Oracle mode) that stands in for the Oracle
# database: data folder run/mariadb, 127.0.0.1:33061, database isor, user isor/isor.
#   db/db.sh start   start the server when it is not running, then load schema.sql and seed.sql anew
#   db/db.sh stop    stop the server started here (by the pid in its pid file)
set -e

DB_DIR="$(cd "$(dirname "$0")" && pwd)"
RUN_DIR="$(dirname "$DB_DIR")/run/mariadb"
DATA_DIR="$RUN_DIR/data"
SOCKET="$RUN_DIR/mariadb.sock"
PID_FILE="$RUN_DIR/mariadb.pid"
PORT=33061
MARIADBD=/usr/sbin/mariadbd

running()
{
    [ -f "$PID_FILE" ] && kill -0 "$(cat "$PID_FILE")" 2>/dev/null
}

client()
{
    mariadb --no-defaults --socket="$SOCKET" --user=root --default-character-set=utf8mb4 "$@"
}

start()
{
    mkdir -p "$RUN_DIR"
    if [ ! -d "$DATA_DIR/mysql" ]; then
        mariadb-install-db --no-defaults --datadir="$DATA_DIR" --user=root \
            --auth-root-authentication-method=normal --lower-case-table-names=1 \
            --skip-test-db > "$RUN_DIR/install.log" 2>&1
    fi

    if ! running; then
        setsid "$MARIADBD" --no-defaults --user=root --datadir="$DATA_DIR" \
            --socket="$SOCKET" --pid-file="$PID_FILE" --log-error="$RUN_DIR/error.log" \
            --bind-address=127.0.0.1 --port=$PORT \
            --sql-mode=ORACLE --lower-case-table-names=1 \
            --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
            < /dev/null > /dev/null 2>&1 &
    fi

    # Ceka, az server odpovi (nejvyse 60 s).
    for i in $(seq 1 120); do
        if mariadb-admin --no-defaults --socket="$SOCKET" --user=root ping > /dev/null 2>&1; then
            break
        fi
        if [ "$i" = 120 ]; then
            echo "MariaDB did not start, see $RUN_DIR/error.log" >&2
            exit 1
        fi
        sleep 0.5
    done

    client <<'SQL'
DROP DATABASE IF EXISTS isor;
CREATE DATABASE isor CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'isor'@'127.0.0.1' IDENTIFIED BY 'isor';
CREATE USER IF NOT EXISTS 'isor'@'localhost' IDENTIFIED BY 'isor';
GRANT ALL PRIVILEGES ON isor.* TO 'isor'@'127.0.0.1';
GRANT ALL PRIVILEGES ON isor.* TO 'isor'@'localhost';
SQL
    client isor < "$DB_DIR/schema.sql"
    client isor < "$DB_DIR/seed.sql"
    echo "MariaDB runs on 127.0.0.1:$PORT (pid $(cat "$PID_FILE")), database isor loaded"
}

stop()
{
    if ! running; then
        echo "MariaDB is not running"
        return 0
    fi
    PID="$(cat "$PID_FILE")"
    kill "$PID"
    for i in $(seq 1 120); do
        kill -0 "$PID" 2>/dev/null || break
        sleep 0.5
    done
    echo "MariaDB stopped"
}

case "$1" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
