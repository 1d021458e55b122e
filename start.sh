#!/usr/bin/env bash
# Starts the leaderboard server stand-in on this machine, then the game, pointed at it by the
# standard proxy setting. Ctrl+C ends both.
cd "$(dirname "$0")" || exit 1
PORT=${PORT:-5080}
dotnet build Game -v q -nologo && dotnet build stubs/LeaderboardServer -v q -nologo || exit 1
dotnet stubs/LeaderboardServer/bin/Debug/net10.0/LeaderboardServer.dll --urls "http://127.0.0.1:$PORT" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
unset no_proxy NO_PROXY
http_proxy="http://127.0.0.1:$PORT" dotnet Game/bin/Debug/net10.0/Game.dll
