#!/usr/bin/env bash
# Installs/starts Firebird 3, sets SYSDBA/masterkey and creates the ofertes database. Usage: sudo db/setup.sh [--fresh]
set -euo pipefail
DIR="$(cd "$(dirname "$0")" && pwd)"
DATA=/var/lib/firebird/3.0/data
DB="$DATA/ofertes.fdb"
PW=masterkey
FRESH=0; [ "${1:-}" = "--fresh" ] && FRESH=1

if ! command -v isql-fb >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y firebird3.0-server firebird3.0-utils
fi

listening() { (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; }
if ! listening; then
  mkdir -p /run/firebird3.0 && chown firebird:firebird /run/firebird3.0
  su -s /bin/sh firebird -c "/usr/sbin/fbguard -daemon -forever"
  for _ in $(seq 1 30); do listening && break; sleep 1; done
  listening || { echo "Firebird is not listening on localhost:3050" >&2; exit 1; }
fi

auth() { fbsvcmgr localhost:service_mgr -user SYSDBA -password "$1" info_server_version >/dev/null 2>&1; }
if ! auth "$PW"; then
  OLD="$(sed -n 's/^ISC_PASSWORD="\{0,1\}\([^"]*\)"\{0,1\}$/\1/p' /etc/firebird/3.0/SYSDBA.password 2>/dev/null || true)"
  if [ -n "$OLD" ] && auth "$OLD"; then
    fbsvcmgr localhost:service_mgr -user SYSDBA -password "$OLD" action_modify_user sec_username SYSDBA sec_password "$PW"
  else # embedded access to the security database
    echo "CREATE OR ALTER USER SYSDBA PASSWORD '$PW' USING PLUGIN Srp; COMMIT;" |
      su -s /bin/sh firebird -c "isql-fb -q -user SYSDBA /var/lib/firebird/3.0/system/security3.fdb"
  fi
  sed -i "s/^ISC_PASSWORD=.*/ISC_PASSWORD=\"$PW\"/" /etc/firebird/3.0/SYSDBA.password 2>/dev/null || true
  auth "$PW" || { echo "Could not set the SYSDBA password" >&2; exit 1; }
fi

ISQL=(isql-fb -q -b -user SYSDBA -password "$PW" -ch UTF8)
mkdir -p "$DATA" && chown firebird:firebird "$DATA"
if [ -f "$DB" ] && [ "$FRESH" = 1 ]; then
  echo "DROP DATABASE;" | "${ISQL[@]}" "localhost:$DB" || rm -f "$DB"
fi
if [ ! -f "$DB" ]; then
  echo "CREATE DATABASE 'localhost:$DB' USER 'SYSDBA' PASSWORD '$PW' PAGE_SIZE 16384 DEFAULT CHARACTER SET UTF8;" |
    "${ISQL[@]}"
  "${ISQL[@]}" -i "$DIR/schema.sql" "localhost:$DB"
  "${ISQL[@]}" -i "$DIR/seed.sql" "localhost:$DB"
  echo "Database created: $DB"
else
  echo "Database exists: $DB (use --fresh to re-create it)"
fi
echo "database=localhost:$DB;user=SYSDBA;password=$PW;charset=UTF8"
