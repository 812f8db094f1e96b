#!/usr/bin/env bash
# Builds, starts everything (./start.sh), runs the tests against the running site, then stops it again.
root=$(cd "$(dirname "$0")" && pwd)
"$root/start.sh" || { tail -50 "$root"/run/*.log; "$root/stop.sh"; exit 1; }
dotnet test "$root/BackOffice.sln" --no-build "$@"
rc=$?
"$root/stop.sh"
exit $rc
