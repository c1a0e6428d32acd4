#!/usr/bin/env bash
# Starts the program with its stand-ins from stubs/: the web API server first (on 127.0.0.1:5080),
# then the kiosk window under Mono, under Xvfb where there is no display. The ZK terminals live
# in run/terminals (seeded from stubs/zkemkeeper/terminals); set ZKFP_READER to a file path to
# attach the fingerprint reader stand-in.
set -eu
root=$(cd "$(dirname "$0")" && pwd)
app=$root/src/NimbleDeviceIntegrationApp/bin/Debug/net48
server=$root/stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll
if [ ! -f "$app/NimbleDeviceIntegrationApp.exe" ] || [ ! -f "$server" ]; then
  dotnet build "$root/NimbleDeviceIntegration.slnx"
fi

export ZKEM_TERMINALS_DIR=${ZKEM_TERMINALS_DIR:-$root/run/terminals}
mkdir -p "$ZKEM_TERMINALS_DIR"
for seed in "$root"/stubs/zkemkeeper/terminals/*.json; do
  [ -e "$ZKEM_TERMINALS_DIR/$(basename "$seed")" ] || cp "$seed" "$ZKEM_TERMINALS_DIR/"
done

dotnet "$server" --urls http://127.0.0.1:5080 &
server_pid=$!
trap 'kill $server_pid 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.5; done

export TZDIR=$root/stubs/tz MONO_IOMAP=all
cd "$app"
if [ -n "${DISPLAY:-}" ]; then
  mono NimbleDeviceIntegrationApp.exe
else
  xvfb-run -a mono NimbleDeviceIntegrationApp.exe
fi
