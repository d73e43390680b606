#!/usr/bin/env bash
# Starts the game server stand-in and the player together: the player reads its typed commands
# from standard input (see README), and its arguments (a level to open in place of the title).
# GAME_DATA_DIR is a fresh folder unless it is set.
set -euo pipefail
cd "$(dirname "$0")"
port=${PORT:-5080}
export GAME_SERVER="http://127.0.0.1:$port"
export GAME_DATA_DIR="${GAME_DATA_DIR:-$(mktemp -d)}"
dotnet build Game.sln -nologo -v q >&2
dotnet run --no-build --project stubs/GameServer -- --urls "$GAME_SERVER" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do
	(exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
	sleep 0.2
done
dotnet run --no-build --project player -- "$@"
