#!/usr/bin/env bash
# Builds everything (All.sln) and runs every test assembly with the xunit console runner under mono,
# on a virtual X display (Xvfb) since the docking tests open WinForms windows.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build All.sln -v quiet -nologo
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
assemblies=$(ls tests/*.Tests/bin/Debug/net48/*.Tests.dll)
set +e
xvfb-run -a mono "$runner" $assemblies -noshadow 2>&1 | tee /tmp/xunit-run.log
status=${PIPESTATUS[0]}
set -e
# One plain closing line: N passed, N failed
awk '/Total: [0-9]+, Errors:/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t += $(i+1); if ($i == "Errors:") e += $(i+1); if ($i == "Failed:") f += $(i+1); if ($i == "Skipped:") s += $(i+1) } }
     END { printf "%d passed, %d failed, %d skipped\n", t - e - f - s, f + e, s }' <(grep -v "GRAND TOTAL" /tmp/xunit-run.log)
exit "$status"
