#!/usr/bin/env bash
# Starts the Chime server stand-in on 127.0.0.1 and the program beside it, signed into the Lync
# stand-in as an agent of the queues file; standard input goes to the Lync stand-in's driver.
# Usage: ./start.sh [port] (agent: LYNC_SIGN_IN_URI, sip:agent1@example.com unless set)
set -e
cd "$(dirname "$0")"
dotnet build -nologo -v q
port=${1:-8765}
mono stubs/ChimeServer/bin/Debug/net48/ChimeServer.exe "$port" stubs/ChimeServer/queues.json &
server=$!
trap 'kill $server' EXIT
sleep 1
echo "Chime server stand-in: enter http://127.0.0.1:$port as the Chime server in the settings area"
LYNC_SIGN_IN_URI=${LYNC_SIGN_IN_URI:-sip:agent1@example.com} mono src/bin/Debug/net48/LaunchContextWindow.exe
