#!/usr/bin/env bash
# Starts the whole program: storage, the four web apps behind nginx + fastcgi-mono-server4, and the
# roles under RoleHost. Ctrl-C (or ending this script) stops everything it started.
source "$(dirname "$0")/common.sh"
install
build
trap stop_all EXIT
start_storage
start twittersearch mono "$ROOT/stubs/TwitterSearch/bin/TwitterSearch.exe" 127.0.0.1:8089 "$ROOT/stubs/TwitterSearch/tweets.xml"

# web apps: name, web root, public port, fastcgi port
APPS=(
  "carnet 005_CarnetAnniversairesWebRole/src 8081 9081"
  "localtweet 007_LocalTweetWebRole/src 8082 9082"
  "solnevel 008_SolnevelBusinessWebRole/src/SolnevelBusiness_WebRole 8083 9083"
  "rssaggregator 011_RSSAggregatorWebRole/src/RSSAggregator_WebRole 8084 9084"
)
DB="$ROOT/007_LocalTweetWebRole/src/App_Data/membership.db"
[ -f "$DB" ] || sqlite3 "$DB" < "$ROOT/007_LocalTweetWebRole/src/App_Data/membership.sql"
mkdir -p "$RUN/nginx"
{
  echo "daemon off; pid $RUN/nginx/nginx.pid; error_log $RUN/nginx/error.log;"
  echo "events {} http { access_log $RUN/nginx/access.log; client_body_temp_path $RUN/nginx/body; fastcgi_temp_path $RUN/nginx/fastcgi;"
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

start role-carnet mono "$ROOT/stubs/RoleHost/bin/RoleHost.exe" "$ROOT/006_CarnetAnniversairesWorkerRole/bin/CarnetAnniversaires_WorkerRole.dll"
start role-rssaggregator mono "$ROOT/stubs/RoleHost/bin/RoleHost.exe" "$ROOT/009_SeldaNexRSSAggregatorWorkerRole/bin/SeldaNex.RSSAggregator_WorkerRole.dll"
start role-localtweet mono "$ROOT/stubs/RoleHost/bin/RoleHost.exe" "$ROOT/007_LocalTweetWebRole/src/bin/LocalTweetWebRole.dll"

cat <<MSG
Running (logs in .run/):
  http://127.0.0.1:8081/  birthday book (005), feed: /RssAnniversaire.ashx?UserId=...
  http://127.0.0.1:8082/  LocalTweet (007)
  http://127.0.0.1:8083/  Solnevel (008): Default.aspx, Consult.aspx, Price.aspx, Create.aspx, SolnevelService.svc/help
  http://127.0.0.1:8084/  RSS aggregator (011): Default.aspx, Manager/DeleteFeed.aspx, AgregatorService.svc/feeds?...
  storage: blob 127.0.0.1:10000, queue :10001 (Azurite), table :10002 (TableServer); TwitterSearch :8089
  roles under RoleHost: 006 birthday worker, 009 RSS worker, 007 WebRole
Ctrl-C stops everything.
MSG
wait
