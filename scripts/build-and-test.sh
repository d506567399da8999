#!/usr/bin/env bash
# Installs what is missing, builds everything, starts storage and the web apps the tests use, runs the
# tests, stops what it started.
source "$(dirname "$0")/common.sh"
install
build
trap stop_all EXIT
start_storage
start_web
cd "$ROOT/tests"
dotnet test --no-build -nologo
