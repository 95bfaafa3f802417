#!/usr/bin/env bash
# Stand-in servers for the Hermes server and Azure Blob Storage: starts Azurite (blob only, from the npm
# registry, installed when missing) and stubs/HermesApi, each on a free port of 127.0.0.1, and writes their
# addresses to $HERMES_RUN_DIR/env (default /tmp/hermes-servers). Arguments are passed on to the server
# (e.g. --sessionSeconds 5, --store seeded.json). Stop both with stop.sh.
set -euo pipefail

here="$(cd "$(dirname "$0")" && pwd)"
run_dir="${HERMES_RUN_DIR:-/tmp/hermes-servers}"
azurite_home="${HERMES_AZURITE_HOME:-$HOME/.cache/hermes-azurite}"
# 3.35.0 is the last Azurite that runs on Node 20.
azurite_version="3.35.0"
# Each start begins with no kept data, unless an argument --store names a file.
rm -rf "$run_dir/store.json" "$run_dir/azurite"
mkdir -p "$run_dir"

if [ ! -x "$azurite_home/node_modules/.bin/azurite-blob" ]; then
    mkdir -p "$azurite_home"
    npm install --prefix "$azurite_home" --no-audit --no-fund --loglevel=error "azurite@$azurite_version" >&2
fi

free_port() {
    node -e 'const s = require("net").createServer(); s.listen(0, "127.0.0.1", () => { console.log(s.address().port); s.close(); });'
}

wait_for() {
    for _ in $(seq 1 150); do
        if curl -s -o /dev/null "$1"; then
            return 0
        fi
        sleep 0.2
    done
    echo "start.sh: $1 did not answer; see $run_dir/*.log" >&2
    return 1
}

if ! dotnet build "$here/HermesApi.csproj" -o "$run_dir/server" -nologo >"$run_dir/build.log" 2>&1; then
    cat "$run_dir/build.log" >&2
    exit 1
fi

blob_port="$(free_port)"
nohup "$azurite_home/node_modules/.bin/azurite-blob" --blobHost 127.0.0.1 --blobPort "$blob_port" \
    --location "$run_dir/azurite" --skipApiVersionCheck >"$run_dir/azurite.log" 2>&1 &
echo $! >"$run_dir/azurite.pid"
wait_for "http://127.0.0.1:$blob_port/"

# Azurite's own development account and its published key.
blob_endpoint="http://127.0.0.1:$blob_port/devstoreaccount1"
connection_string="DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;BlobEndpoint=$blob_endpoint"

api_port="$(free_port)"
nohup dotnet "$run_dir/server/HermesApi.dll" --port "$api_port" --store "$run_dir/store.json" \
    --blobConnectionString "$connection_string" "$@" >"$run_dir/server.log" 2>&1 &
echo $! >"$run_dir/server.pid"
wait_for "http://127.0.0.1:$api_port/api/profile"

cat >"$run_dir/env" <<EOF
HERMES_API_URL=http://127.0.0.1:$api_port/
HERMES_BLOB_ENDPOINT=$blob_endpoint
HERMES_BLOB_CONNECTION_STRING="$connection_string"
EOF
cat "$run_dir/env"
