# Prepares what the tests and the app need on this machine; sourced by .ci/run and start.sh.
# Installs only what is missing and starts only what is not running, so it is safe to rerun.
# Debian's packages: PostgreSQL 15 with PostGIS for the cloud database, the DejaVu fonts the PDF
# reports' stand-in (stubs/iText) draws with, socat for the serial device stand-in, and GPSBabel
# that reads the Lowrance USR export back.
if [ "$(id -u)" -eq 0 ]; then SUDO=""; AS_POSTGRES="runuser -u postgres --"; else SUDO=sudo; AS_POSTGRES="sudo -u postgres"; fi
missing=$(for package in postgresql postgresql-15-postgis-3 fonts-dejavu-core socat gpsbabel; do dpkg -s "$package" >/dev/null 2>&1 || echo "$package"; done)
if [ -n "$missing" ]; then
  $SUDO apt-get update -qq
  DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -qq $missing >/dev/null
fi
# Cloud database: started, with the user and database that WATCHFUL_CLOUD_DB names. The tests
# apply the schema from the migration.
pg_isready -q -h 127.0.0.1 -p 5432 || $SUDO pg_ctlcluster 15 main start
for _ in $(seq 30); do pg_isready -q -h 127.0.0.1 -p 5432 && break; sleep 1; done
pg() { (cd / && $AS_POSTGRES psql -v ON_ERROR_STOP=1 -qtA "$@"); }
[ "$(pg -c "SELECT 1 FROM pg_roles WHERE rolname = 'watchful'")" = 1 ] || pg -c "CREATE ROLE watchful LOGIN PASSWORD 'watchful'"
[ "$(pg -c "SELECT 1 FROM pg_database WHERE datname = 'watchful'")" = 1 ] || pg -c "CREATE DATABASE watchful OWNER watchful"
pg -d watchful -c 'SET client_min_messages = warning' -c 'CREATE EXTENSION IF NOT EXISTS postgis' -c 'CREATE EXTENSION IF NOT EXISTS "uuid-ossp"'
export WATCHFUL_CLOUD_DB="Host=127.0.0.1;Port=5432;Database=watchful;Username=watchful;Password=watchful;Pooling=False;"

# Serial device stand-in: a pseudo-terminal pair from socat, with modem lines answered by a small
# LD_PRELOAD library (stubs/SerialDevice).
mkdir -p stubs/SerialDevice/bin
gcc -shared -fPIC -O2 -o stubs/SerialDevice/bin/modem_lines.so stubs/SerialDevice/modem_lines.c -ldl

