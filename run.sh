#!/usr/bin/env bash
# Starts the game server stand-in (127.0.0.1:5000, its log in .server/server.log) and the Player together; the server
# stops when the Player does. Arguments go to the Player (--data DIR).
set -e
cd "$(dirname "$0")"
dotnet build stubs/GameServer -nologo -v q > /dev/null
dotnet build Player -nologo -v q > /dev/null
mkdir -p .server
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll > .server/server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
dotnet Player/bin/Debug/net10.0/Player.dll "$@"
