#!/usr/bin/env bash
# Starts the whole program: storage, the four web apps behind nginx + fastcgi-mono-server4, and the
# roles under RoleHost. Ctrl-C (or ending this script) stops everything it started.
source "$(dirname "$0")/common.sh"
install
build
trap stop_all EXIT
start_storage
start_web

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
