#!/usr/bin/env bash
# Installs what is missing, builds everything, starts the storage the tests use, runs the tests, stops it.
source "$(dirname "$0")/common.sh"
install
build
trap stop_all EXIT
start_storage
cd "$ROOT/tests"
dotnet test --no-build -nologo
