#!/usr/bin/env bash
# Ends what scripts/start.sh started: each service (its process group), then Redis and PostgreSQL
# when start.sh was the one that started them.
cd "$(dirname "$0")/.."
RUN=$PWD/run

for pidfile in "$RUN"/pids/*.pid; do
  [ -f "$pidfile" ] || continue
  pid=$(cat "$pidfile")
  if kill -- -"$pid" 2>/dev/null; then
    for _ in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
    kill -9 -- -"$pid" 2>/dev/null
    echo "$(basename "$pidfile" .pid): stopped"
  fi
  rm -f "$pidfile"
done

if [ -f "$RUN/redis.pid" ]; then
  kill "$(cat "$RUN/redis.pid")" 2>/dev/null && echo "redis: stopped"
  rm -f "$RUN/redis.pid"
fi
if [ -f "$RUN/postgres.started" ]; then
  pg_ctlcluster 15 main stop && echo "postgresql: stopped"
  rm -f "$RUN/postgres.started"
fi
