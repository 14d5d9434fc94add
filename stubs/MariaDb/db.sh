#!/bin/bash
# Private MariaDB for DALDAVEL (stand-in for the CMS's SQL Server), no system service needed.
# Usage: db.sh start|stop|reset   (env: DALDAVEL_RUN, default <repo>/.run; DB_PORT, default 3307)
# start: creates database/user daldavel (password daldavel, TCP from 127.0.0.1) and loads the
#        add-on schema and the CMS stand-in tables; safe to repeat. reset: empties the add-on's tables.
set -e
REPO=$(cd "$(dirname "$0")/../.." && pwd)
RUN=${DALDAVEL_RUN:-$REPO/.run}
D=$RUN/mariadb
PORT=${DB_PORT:-3307}
SQL=(mariadb --no-defaults --socket="$D/mysqld.sock" -uroot)
running() { [ -f "$D/mysqld.pid" ] && kill -0 "$(cat "$D/mysqld.pid")" 2>/dev/null; }

case "$1" in
start)
  if running; then echo "MariaDB already running (pid $(cat "$D/mysqld.pid"))"; exit 0; fi
  mkdir -p "$D"
  [ -d "$D/data/mysql" ] || mariadb-install-db --no-defaults --datadir="$D/data" --user=root \
    --auth-root-authentication-method=normal --skip-test-db >"$D/install.log" 2>&1
  setsid mariadbd --no-defaults --datadir="$D/data" --socket="$D/mysqld.sock" --port="$PORT" \
    --bind-address=127.0.0.1 --skip-name-resolve --user=root --pid-file="$D/mysqld.pid" \
    --log-error="$D/error.log" </dev/null >/dev/null 2>&1 &
  for _ in $(seq 60); do
    "${SQL[@]}" -e 'SELECT 1' >/dev/null 2>&1 && break
    kill -0 $! 2>/dev/null || { tail -n 20 "$D/error.log"; exit 1; }
    sleep 0.5
  done
  "${SQL[@]}" -e "CREATE DATABASE IF NOT EXISTS daldavel CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'daldavel'@'127.0.0.1' IDENTIFIED BY 'daldavel';
    GRANT ALL ON daldavel.* TO 'daldavel'@'127.0.0.1';"
  "${SQL[@]}" daldavel < "$REPO/src/Schema/DALDAVEL.sql"
  "${SQL[@]}" daldavel < "$REPO/stubs/MariaDb/cms.sql"
  echo "MariaDB running on 127.0.0.1:$PORT (pid $(cat "$D/mysqld.pid"))" ;;
stop)
  if running; then
    PID=$(cat "$D/mysqld.pid"); kill "$PID"
    while kill -0 "$PID" 2>/dev/null; do sleep 0.2; done
    echo "MariaDB stopped"
  else echo "MariaDB not running"; fi ;;
reset)
  "${SQL[@]}" daldavel -e "SET FOREIGN_KEY_CHECKS=0;
    TRUNCATE DALDAVELLanguageMappingConfigurations; TRUNCATE DALDAVELTblPropertyDefinitions;
    TRUNCATE DALDAVELPageBlockPropertiesContentTypes; TRUNCATE DALDAVELProjectDetails;
    TRUNCATE DALDAVELProject; TRUNCATE DALDAVELConfigurations;" ;;
*) echo "usage: $0 start|stop|reset" >&2; exit 2 ;;
esac
