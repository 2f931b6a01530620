#!/usr/bin/env bash
# Starts the backend stand-in on a free local port, then the game's console host against it; the
# backend stops when the host ends. Arguments go to the host (the data folder, default ./run-data).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/Backend/Backend.csproj -v q -nologo "-clp:ErrorsOnly;NoSummary" >&2
dotnet build run/Run.csproj -v q -nologo "-clp:ErrorsOnly;NoSummary" >&2
port="${GAME_BACKEND_PORT:-$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')}"
dotnet stubs/Backend/bin/Debug/net10.0/Backend.dll "$port" >&2 &
backend=$!
trap 'kill $backend 2>/dev/null' EXIT
for _ in $(seq 50); do
    (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.2
done
export GAME_BACKEND_URL="http://127.0.0.1:$port"
dotnet run/bin/Debug/net10.0/Run.dll "$@"
