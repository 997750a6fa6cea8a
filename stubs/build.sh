#!/usr/bin/env bash
# Builds every stand-in under stubs/: each folder with a build.sh of its own.
set -e
cd "$(dirname "$0")"
for script in */build.sh; do
  [ -e "$script" ] || continue
  echo "building stubs/$(dirname "$script")"
  bash "$script"
done
