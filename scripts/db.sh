#!/usr/bin/env bash
# Installs Debian's mariadb-server when it is missing, starts MariaDB on this machine (unix socket,
# and loopback only), creates the database cmss and its user, and loads src/Database/cmss.sql
# afresh. Arguments, when given, are run afterwards as a command with the setting BPOCMSS (the
# connection string) pointing at that database, e.g.: bash scripts/db.sh dotnet test
set -euo pipefail
cd "$(dirname "$0")/.."
SOCK=/run/mysqld/mysqld.sock

if ! command -v mariadbd >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mariadb-admin --socket="$SOCK" ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
    (mariadbd --user=mysql --socket="$SOCK" --bind-address=127.0.0.1 >/tmp/mariadb.log 2>&1 &)
    for _ in $(seq 60); do
        mariadb-admin --socket="$SOCK" ping >/dev/null 2>&1 && break
        sleep 1
    done
fi

mariadb --socket="$SOCK" -u root <<'SQL'
DROP DATABASE IF EXISTS cmss;
CREATE DATABASE cmss CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'cmss'@'localhost' IDENTIFIED BY 'cmss';
GRANT ALL ON cmss.* TO 'cmss'@'localhost';
SQL
mariadb --socket="$SOCK" -u root cmss < src/Database/cmss.sql

export BPOCMSS="${BPOCMSS:-Server=$SOCK;Protocol=Unix;Database=cmss;User ID=cmss;Password=cmss}"
[ $# -eq 0 ] || "$@"
