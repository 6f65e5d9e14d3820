#!/bin/sh
# Crée au besoin et démarre le cluster PostgreSQL jetable de Polaris (127.0.0.1, port des paramètres),
# puis crée la base des paramètres avec program/schema.sql si elle n'existe pas.
set -e
cd "$(dirname "$0")/.."
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" program/App.config; }
PORT=$(setting DbPort); DB=$(setting DbName); USER=$(setting DbUser); PASS=$(setting DbPassword)
BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
DATA="$PWD/program/bin/pgdata"
RUN=""
if [ "$(id -u)" -eq 0 ]; then RUN="runuser -u postgres --"; fi
mkdir -p "$DATA"
[ -n "$RUN" ] && chown postgres "$DATA"
[ -f "$DATA/PG_VERSION" ] || $RUN "$BIN/initdb" -D "$DATA" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >/dev/null
if ! "$BIN/pg_isready" -q -h 127.0.0.1 -p "$PORT"; then
    $RUN "$BIN/pg_ctl" -D "$DATA" -l "$DATA/server.log" -w -o "-p $PORT -c listen_addresses=127.0.0.1 -k /tmp" start >/dev/null
fi
PSQL="$BIN/psql -h 127.0.0.1 -p $PORT -U postgres -v ON_ERROR_STOP=1 -q"
$PSQL -tc "SELECT 1 FROM pg_roles WHERE rolname = '$USER'" | grep -q 1 || $PSQL -c "CREATE ROLE $USER LOGIN CREATEDB PASSWORD '$PASS'"
# base jetable : recréée quand schema.sql a changé depuis son chargement
SUM=$(md5sum program/schema.sql | cut -d' ' -f1)
if [ "$(cat "$DATA/schema.md5" 2>/dev/null)" != "$SUM" ]; then
    $PSQL -c "DROP DATABASE IF EXISTS $DB"
fi
if ! $PSQL -tc "SELECT 1 FROM pg_database WHERE datname = '$DB'" | grep -q 1; then
    $PSQL -c "CREATE DATABASE $DB OWNER $USER"
    PGPASSWORD="$PASS" $BIN/psql -h 127.0.0.1 -p $PORT -U "$USER" -d "$DB" -v ON_ERROR_STOP=1 -q -f program/schema.sql
    echo "$SUM" > "$DATA/schema.md5"
fi
echo "PostgreSQL : 127.0.0.1:$PORT base $DB"
