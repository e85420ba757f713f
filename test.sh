#!/usr/bin/env bash
# Builds everything, starts the stand-in server, runs every test project under Xvfb, then stops the server.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Clients.slnx
dotnet stubs/server/bin/Debug/net10.0/Server.dll > stubs/server/server.log 2>&1 &
server=$!
trap 'kill $server' EXIT
until curl -sf "https://localhost:8443/wellanix/rest-api/v100/windowsconfig?API-KEY=YOUR_API_KEY" > /dev/null; do
    kill -0 $server
    sleep 1
done
MONO_IOMAP=all PATH="$PWD/stubs/bin:$PATH" timeout 1800 xvfb-run -a dotnet test Clients.slnx --no-build -m:1
