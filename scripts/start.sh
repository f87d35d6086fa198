#!/usr/bin/env bash
# Starts the local system: PostgreSQL and Redis (when not running), the databases (from schema/*.sql,
# when missing), a build (when needed), the local configuration (scripts/local-config.csv), then each
# service in the background. Logs: run/logs/<name>.log; pids: run/pids/<name>.pid. scripts/stop.sh ends it.
set -uo pipefail
cd "$(dirname "$0")/.."
RUN=$PWD/run
mkdir -p "$RUN/logs" "$RUN/pids"
export PGHOST=${PGHOST:-localhost} PGUSER=${PGUSER:-postgres} PGPASSWORD=${PGPASSWORD:-postgres}
export DEBIAN_FRONTEND=noninteractive
failed=()

need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v pg_ctlcluster >/dev/null || need+=(postgresql)
command -v redis-server >/dev/null || need+=(redis-server)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq && apt-get install -y -qq "${need[@]}" || exit 1
fi

if ! pg_lsclusters -h 15 main | grep -q online; then
  pg_ctlcluster 15 main start && touch "$RUN/postgres.started" || exit 1
fi
env -u PGHOST su postgres -c "psql -qc \"ALTER USER postgres PASSWORD 'postgres'\"" || exit 1
if ! redis-cli ping >/dev/null 2>&1; then
  redis-server --daemonize yes --dir "$RUN" --pidfile "$RUN/redis.pid" --logfile "$RUN/logs/redis.log" || exit 1
fi

# create_database NAME SCHEMA_FILE...: makes the database when missing, and applies each file whose schema it lacks.
create_database() {
  local db=$1 file schema; shift
  psql -d postgres -Atc 'SELECT datname FROM pg_database' | grep -qx "$db" || createdb "$db" || exit 1
  for file in "$@"; do
    schema=$(grep -m1 -o 'CREATE SCHEMA IF NOT EXISTS "[^"]*"' "$file" | cut -d'"' -f2)
    if [ -z "$(echo "SELECT 1 FROM information_schema.schemata WHERE schema_name = :'schema'" | psql -d "$db" -At -v schema="$schema")" ]; then
      psql -d "$db" -q -1 -v ON_ERROR_STOP=1 -f "$file" || exit 1
    fi
  done
}
create_database dorrino $(ls schema/*.sql | grep -v '/IndicatorMaster\.sql$')
# The blob repository Default (BlobRepositoryService/DefaultConnectionString) is the master database.
create_database dorrino_master schema/IndicatorMaster.sql schema/Blob.sql
create_database dorrino_specstore schema/Measurement.sql schema/Blob.sql

# Builds when a service program is missing or older than a source file.
newest=$(ls -t ConfigurationService/bin/Debug/net48/ConfigurationService.exe EventService/bin/Debug/net48/EventService.exe 2>/dev/null | tail -1)
if [ -z "$newest" ] || [ -n "$(find . \( -path ./run -o -path ./.git -o -name bin -o -name obj \) -prune -o \( -name '*.cs' -o -name '*.csproj' -o -name App.config \) -newer "$newest" -print -quit)" ]; then
  dotnet build DorriNo.sln || exit 1
fi

# The local configuration: every row of the file replaces the stored property of the same realm and name.
psql -d dorrino -q -1 -v ON_ERROR_STOP=1 \
  -c 'CREATE TEMP TABLE local_config ("Realm" text, "Name" text, "Value" text)' \
  -c '\copy local_config FROM pstdin WITH (FORMAT csv, HEADER true, FORCE_NOT_NULL ("Value"))' \
  -c 'DELETE FROM "Configuration"."Properties" p USING local_config l WHERE p."Realm" = l."Realm" AND p."Name" = l."Name"' \
  -c 'INSERT INTO "Configuration"."Properties" ("Realm", "Name", "Value", "Updated", "CreatedDate") SELECT "Realm", "Name", "Value", now(), now() FROM local_config' \
  < scripts/local-config.csv || exit 1

# WindowsAuthorizationService fixes https://localhost:8091/: bind a self-signed certificate to the port, as the
# installer does with netsh on Windows, the Mono way (httpcfg), and let Mono's clients trust it.
if [ ! -f ~/.config/.mono/httplistener/8091.cer ]; then
  cert=$RUN/cert; mkdir -p "$cert"
  openssl req -x509 -newkey rsa:2048 -nodes -keyout "$cert/key.pem" -out "$cert/cert.pem" -days 3650 -subj /CN=localhost \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" 2>/dev/null &&
  openssl x509 -in "$cert/cert.pem" -outform der -out "$cert/8091.cer" &&
  openssl rsa -in "$cert/key.pem" -outform PVK -pvk-none -out "$cert/8091.pvk" 2>/dev/null &&
  httpcfg -add -port 8091 -cert "$cert/8091.cer" -pvk "$cert/8091.pvk" >/dev/null &&
  cert-sync --quiet --user "$cert/cert.pem" || echo "WindowsAuthorizationService: no certificate bound to 8091"
fi
# WindowsLogService reads logons from the event log: Mono's file-based local log.
export MONO_EVENTLOG_TYPE=local:$RUN/eventlog
mkdir -p "$RUN/eventlog/Security"

# start_service NAME EXE URL [ARGS...]: starts EXE (with ARGS) under mono with a standard input that stays open,
# then waits until URL answers (any HTTP status). A missing EXE is skipped.
start_service() {
  local name=$1 exe=$2 url=$3 pidfile=$RUN/pids/$1.pid
  shift 3
  if [ ! -f "$exe" ]; then echo "$name: $exe not built, skipped"; return; fi
  if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then echo "$name: already running"; return; fi
  if [ "$(curl -sk -o /dev/null -w '%{http_code}' "$url")" != 000 ]; then echo "$name: something else answers at $url, not started"; failed+=("$name"); return; fi
  # The pid recorded is the new session's leader, whose process group stop.sh ends.
  setsid bash -c 'echo $$ >"$0"; tail -f /dev/null | exec mono "$1" "${@:2}"' "$pidfile" "$exe" "$@" >"$RUN/logs/$name.log" 2>&1 &
  for _ in $(seq 60); do
    if [ "$(curl -sk -o /dev/null -w '%{http_code}' "$url")" != 000 ]; then echo "$name: up at $url"; return; fi
    sleep 1
  done
  echo "$name: did not answer at $url (see run/logs/$name.log)"
  failed+=("$name")
}

start_service ConfigurationService ConfigurationService/bin/Debug/net48/ConfigurationService.exe http://localhost:8081/properties/Services
start_service AuthorizationService stubs/AuthorizationService/bin/Debug/net48/AuthorizationService.exe http://localhost:8082/
start_service TenantService stubs/TenantService/bin/Debug/net48/TenantService.exe http://localhost:8083/
start_service ContentServer stubs/ContentServer/bin/Debug/net48/ContentServer.exe http://localhost:8093/
start_service EventService EventService/bin/Debug/net48/EventService.exe http://localhost:8088/swagger/docs/v1
start_service AuditLogService AuditLogService/bin/Debug/net48/AuditLogService.exe http://localhost:8089/AuditLogService/swagger/docs/v1
start_service WindowsLogService WindowsLogService/bin/Debug/net48/WindowsLogService.exe http://localhost:8090/api/winlogs/list
start_service WindowsAuthorizationService WindowsAuthorizationService/bin/Debug/net48/WindowsAuthorizationService.exe https://localhost:8091/api/Users/GetDorriNoUserTypes
start_service DatabaseBackupService DatabaseBackupService/bin/Debug/net48/DatabaseBackupService.exe http://localhost:9000/DatabaseBackupService/api/databasebackup/getBackupConfiguration
start_service ThreatSpectGateway ThreatSpectGateway/bin/Debug/net48/ThreatSpectGateway.exe http://localhost:8092/api/v1/version

start_service BlobRepositoryService BlobRepositoryService/bin/Debug/net48/BlobRepositoryService.exe http://localhost:8086/BlobRepositoryService/swagger/docs/v1
start_service CaseReportService CaseReportService/bin/Debug/net48/CaseReportService.exe http://localhost:8087/CaseReportService/swagger/docs/v1
start_service IndicatorService RalvoRix/bin/Debug/net48/RalvoRix.exe http://localhost:8084/IndicatorService/swagger/docs/v1

# site NAME FOLDER: an IIS site's folder run/sites/NAME, with FOLDER's build output in bin/ and its Web.config,
# AppSettings.config and Global.asax; the IIS stand-in hosts it.
site() {
  mkdir -p "$RUN/sites/$1/bin" && cp -r "$2/bin/Debug/net48/." "$RUN/sites/$1/bin/" && cp "$2"/{Web.config,AppSettings.config,Global.asax} "$RUN/sites/$1/"
}
site IndicatorGateway IndicatorGatewayApi
start_service IndicatorGateway stubs/IISHost/bin/Debug/net48/IISHost.exe http://localhost:9093/api/system/ping "$RUN/sites/IndicatorGateway" http://localhost:9093/
start_service MeasurementService MeasurementService/bin/Debug/net48/MeasurementService.exe http://localhost:8085/MeasurementService/swagger/docs/v1
# Mail from the web gateway (new users, password changes) goes to a local sink on port 25 (Mail/Host localhost):
# each message is written to run/logs/mail.log.
if ! { [ -f "$RUN/pids/MailSink.pid" ] && kill -0 "$(cat "$RUN/pids/MailSink.pid")" 2>/dev/null; }; then
  setsid python3 -u -W ignore -m smtpd -n -c DebuggingServer localhost:25 >"$RUN/logs/mail.log" 2>&1 &
  echo $! >"$RUN/pids/MailSink.pid"
fi
site WebAppGateway WebAppGatewayApi
start_service WebAppGateway stubs/IISHost/bin/Debug/net48/IISHost.exe http://localhost:9092/swagger/docs/v1 "$RUN/sites/WebAppGateway" http://*:9092/

[ ${#failed[@]} -eq 0 ] || { echo "Not answering: ${failed[*]}"; exit 1; }
