#!/usr/bin/env bash
# Installs what is missing, starts PostgreSQL with PostGIS and Azurite's blob service on 127.0.0.1,
# and creates the census database from the schema and the sample data. Safe to run twice.
# With arguments, it then runs them as a command with the settings below (unless already set).
set -euo pipefail
cd "$(dirname "$0")"

export CensusDataConnectionString="${CensusDataConnectionString:-Host=127.0.0.1;Username=census;Password=census;Database=census}"
export BlobStorageConnectionString="${BlobStorageConnectionString:-UseDevelopmentStorage=true}"
export CensusStorageURL="${CensusStorageURL:-http://127.0.0.1:10000/devstoreaccount1}"

if [ ! -f /usr/share/postgresql/15/extension/postgis.control ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql-15-postgis-3
fi
command -v azurite-blob >/dev/null || npm install -g azurite@3.37.0

service postgresql start
if ! (exec 3<>/dev/tcp/127.0.0.1/10000) 2>/dev/null; then
    nohup azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --skipApiVersionCheck --inMemoryPersistence \
        > "${TMPDIR:-/tmp}/azurite.log" 2>&1 &
fi
for i in $(seq 60); do
    (exec 3<>/dev/tcp/127.0.0.1/10000) 2>/dev/null && pg_isready -q -h 127.0.0.1 && break
    sleep 1
done

{
    echo "SET client_min_messages = warning; DROP DATABASE IF EXISTS census;"
    echo "DO \$\$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'census')"
    echo "THEN CREATE ROLE census LOGIN PASSWORD 'census'; END IF; END \$\$;"
    echo "CREATE DATABASE census OWNER census;"
    echo "\\connect census"
    cat src/DataAccess/schema.sql sample/census-sample.sql
    echo "GRANT SELECT ON ALL TABLES IN SCHEMA public TO census;"
} | su postgres -c "psql -q -v ON_ERROR_STOP=1"

if [ $# -gt 0 ]; then exec "$@"; fi
