#!/bin/bash
# Builds the add-on, the stand-ins and the tests, starts MariaDB and the translation service stand-in,
# runs the tests and stops what it started.
cd "$(dirname "$0")"
./start.sh services || exit 1
dotnet test tests/Tests.csproj "$@"; rc=$?
./start.sh stop >/dev/null
exit $rc
