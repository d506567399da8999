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
  start azurite-blob "$ROOT/node_modules/.bin/azurite-blob" --blobHost 127.0.0.1 --blobPort 10000 --inMemoryPersistence --skipApiVersionCheck
  start azurite-queue "$ROOT/node_modules/.bin/azurite-queue" --queueHost 127.0.0.1 --queuePort 10001 --inMemoryPersistence --skipApiVersionCheck
  start tableserver mono "$ROOT/stubs/TableServer/bin/TableServer.exe" http://127.0.0.1:10002/
  wait_port 10000 && wait_port 10001 && wait_port 10002
}

# TwitterSearch and the four web apps behind nginx + fastcgi-mono-server4
start_web() {
  start twittersearch mono "$ROOT/stubs/TwitterSearch/bin/TwitterSearch.exe" 127.0.0.1:8089 "$ROOT/stubs/TwitterSearch/tweets.xml"

  # web apps: name, web root, public port, fastcgi port
  local APPS=(
    "carnet 005_CarnetAnniversairesWebRole/src 8081 9081"
    "localtweet 007_LocalTweetWebRole/src 8082 9082"
    "solnevel 008_SolnevelBusinessWebRole/src/SolnevelBusiness_WebRole 8083 9083"
    "rssaggregator 011_RSSAggregatorWebRole/src/RSSAggregator_WebRole 8084 9084"
  )
  local DB="$ROOT/007_LocalTweetWebRole/src/App_Data/membership.db"
  [ -f "$DB" ] || sqlite3 "$DB" < "$ROOT/007_LocalTweetWebRole/src/App_Data/membership.sql"
  mkdir -p "$RUN/nginx"
  {
    echo "daemon off; pid $RUN/nginx/nginx.pid; error_log $RUN/nginx/error.log;"
    echo "events {} http { access_log $RUN/nginx/access.log; client_body_temp_path $RUN/nginx/body; fastcgi_temp_path $RUN/nginx/fastcgi;"
    # pages as UTF-8 (fastcgi-mono-server4 drops the charset); feeds keep their own XML declaration
    echo "charset utf-8; charset_types text/html;"
    for app in "${APPS[@]}"; do
      set -- $app
      echo "server { listen 127.0.0.1:$3; root $ROOT/$2; location / { fastcgi_pass 127.0.0.1:$4; include /etc/nginx/fastcgi_params;"
      echo "  fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_param PATH_INFO \"\"; } }"
    done
    echo "}"
  } > "$RUN/nginx/nginx.conf"
  for app in "${APPS[@]}"; do
    set -- $app
    start "$1" fastcgi-mono-server4 "/applications=/:$ROOT/$2" "/socket=tcp:127.0.0.1:$4"
  done
  start nginx nginx -p "$RUN/nginx" -c "$RUN/nginx/nginx.conf"
  wait_port 8081 && wait_port 8082 && wait_port 8083 && wait_port 8084
}
