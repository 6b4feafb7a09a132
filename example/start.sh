#!/usr/bin/env bash
# The start: the game-server stand-in on 127.0.0.1, then the loading scene up to Play.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${GAME_SERVER_PORT:-8686}
dotnet build stubs/GameServer/GameServer.csproj -v q -nologo >/dev/null
dotnet build example/Example.csproj -v q -nologo >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" >/dev/null &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 50); do curl -sf "http://127.0.0.1:$port/health" >/dev/null && break; sleep 0.2; done
GAME_SERVER_URL="http://127.0.0.1:$port/" dotnet example/bin/Debug/net10.0/Example.dll
