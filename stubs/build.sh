#!/usr/bin/env bash
# Builds every stand-in under stubs/ (each folder's own build.sh).
set -euo pipefail
cd "$(dirname "$0")"
shopt -s nullglob
for b in */build.sh; do bash "$b"; done
