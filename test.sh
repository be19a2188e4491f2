#!/usr/bin/env bash
# Builds the solution, then runs the tests under Mono in a virtual X server.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Dialogs.slnx -c Release
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
export MONO_IOMAP=all
set +e
timeout 900 xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Release/net48/Tests.dll -noshadow | tee /tmp/xunit-$$.log
status=${PIPESTATUS[0]}
set -e
# The runner's totals, as a plain closing line.
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/xunit-$$.log |
    { read -r total errors failed skipped && echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; } || true
rm -f /tmp/xunit-$$.log
exit "$status"
