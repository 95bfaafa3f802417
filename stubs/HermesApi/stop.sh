#!/usr/bin/env bash
# Stand-in servers for the Hermes server and Azure Blob Storage: stops what start.sh started (by the ids it
# wrote to $HERMES_RUN_DIR).
run_dir="${HERMES_RUN_DIR:-/tmp/hermes-servers}"

for name in server azurite; do
    if [ -f "$run_dir/$name.pid" ]; then
        pid="$(cat "$run_dir/$name.pid")"
        kill "$pid" 2>/dev/null
        for _ in $(seq 1 50); do
            kill -0 "$pid" 2>/dev/null || break
            sleep 0.1
        done
        rm -f "$run_dir/$name.pid"
    fi
done
