# Shared by build-and-test.sh and start.sh: install what is missing, build, start storage.
set -euo pipefail
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
RUN="$ROOT/.run"
mkdir -p "$RUN"
PIDS=()

install() {
  if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null || ! command -v sqlite3 >/dev/null; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-complete mono-fastcgi-server4 nginx-light sqlite3
  fi
  (cd "$ROOT" && npm ci --no-audit --no-fund --loglevel=error)
}

build() {
  (cd "$ROOT" && dotnet build Enterprise.slnx -nologo -v q -clp:ErrorsOnly)
}

# start NAME COMMAND...: runs in the background, output in .run/NAME.log
start() {
  local name=$1; shift
  "$@" >"$RUN/$name.log" 2>&1 &
  PIDS+=($!)
}

stop_all() {
  for pid in "${PIDS[@]}"; do kill "$pid" 2>/dev/null || true; done
  wait 2>/dev/null || true
}

wait_port() {
  for _ in $(seq 1 60); do
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
    sleep 0.5
  done
  echo "nothing answers on port $1" >&2
  return 1
}

start_storage() {
  rm -rf "$RUN/azurite"
  start azurite-blob "$ROOT/node_modules/.bin/azurite-blob" --blobHost 127.0.0.1 --blobPort 10000 --location "$RUN/azurite" --skipApiVersionCheck
  start azurite-queue "$ROOT/node_modules/.bin/azurite-queue" --queueHost 127.0.0.1 --queuePort 10001 --location "$RUN/azurite" --skipApiVersionCheck
  start tableserver mono "$ROOT/stubs/TableServer/bin/TableServer.exe" http://127.0.0.1:10002/
  wait_port 10000 && wait_port 10001 && wait_port 10002
}
