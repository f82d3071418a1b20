#!/usr/bin/env bash
# Starts the app: the geocoder replacement on 127.0.0.1, then the player reading commands from standard input.
# Usage: bash player/run.sh [--debug] < commands.txt
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -v q -nologo player/Player.csproj >&2
dotnet build -v q -nologo stubs/Geocoder/Geocoder.csproj >&2
port=${GEOCODER_PORT:-8090}
dotnet stubs/Geocoder/bin/Debug/net10.0/Geocoder.dll "$port" > /dev/null &
geocoder=$!
trap 'kill $geocoder 2>/dev/null' EXIT
export WEB_HOST=${WEB_HOST:-http://127.0.0.1:$port}
export PERSISTENT_DATA_PATH=${PERSISTENT_DATA_PATH:-$HOME/.showcase-player}
sleep 1
dotnet player/bin/Debug/net10.0/player.dll "$@"
