#!/usr/bin/env bash
# Starts the program as the Windows head starts it (stubs/WatchfulHost), with the stand-in servers
# its jobs need: the sign-in REST API on 127.0.0.1:5080, the SMTP server on 127.0.0.1:2525 (mail
# lands in ./mail) and the local PostgreSQL with PostGIS. Ctrl+C stops it all.
set -euo pipefail
cd "$(dirname "$0")"
source .ci/prepare.sh

for project in stubs/WatchfulHost stubs/SignInServer stubs/SmtpServer; do dotnet build "$project" -v q -nologo; done
# The cloud database gets its schema from the cloud context's migration.
dotnet tool restore >/dev/null
dotnet ef database update --project WatchfulCloudPostgresDatabase >/dev/null
dotnet run --no-build --project stubs/SmtpServer -- --port 2525 --folder "$PWD/mail" &
dotnet run --no-build --project stubs/SignInServer -- --urls http://127.0.0.1:5080 &
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT

export WATCHFUL_API_URL=http://127.0.0.1:5080/ WATCHFUL_SMTP_HOST=127.0.0.1 WATCHFUL_SMTP_PORT=2525
export WATCHFUL_FILESAVER_FOLDER="${WATCHFUL_FILESAVER_FOLDER:-$PWD/saved}"
LD_PRELOAD="$PWD/stubs/SerialDevice/bin/modem_lines.so" dotnet run --no-build --project stubs/WatchfulHost
