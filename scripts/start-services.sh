#!/usr/bin/env bash
# Installs (when missing) and starts the services the tests and the example use:
# PostgreSQL on 127.0.0.1:5432 (postgres/postgres) and RabbitMQ on localhost:5672 (guest/guest).
# Safe to run again while they already run.
set -euo pipefail

if [ "$(id -u)" -ne 0 ]; then
  echo "start-services: run as root" >&2
  exit 1
fi

missing=()
command -v pg_ctlcluster >/dev/null 2>&1 || missing+=(postgresql)
[ -x /usr/sbin/rabbitmq-server ] || missing+=(rabbitmq-server)
if [ "${#missing[@]}" -gt 0 ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -q
  apt-get install -y -q "${missing[@]}"
fi

# PostgreSQL: start the first cluster unless it already runs.
read -r pg_version pg_cluster _ < <(pg_lsclusters -h | head -n 1)
if ! pg_lsclusters -h | head -n 1 | grep -q online; then
  pg_ctlcluster "$pg_version" "$pg_cluster" start
fi
for _ in $(seq 1 30); do
  pg_isready -q -h 127.0.0.1 -p 5432 && break
  sleep 1
done
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres';\""

# RabbitMQ: start the node in the background unless it already answers.
if ! rabbitmqctl -q status >/dev/null 2>&1; then
  (cd / && setsid rabbitmq-server >/var/log/rabbitmq-server.out 2>&1 &)
fi
for _ in $(seq 1 120); do
  rabbitmq-diagnostics -q check_port_connectivity >/dev/null 2>&1 && break
  sleep 1
done
rabbitmq-diagnostics -q check_port_connectivity >/dev/null
echo "start-services: PostgreSQL and RabbitMQ are up"
