#!/usr/bin/env bash
# Builds everything (All.sln) and runs every test assembly with the xunit console runner under mono,
# on a virtual X display (Xvfb) since the docking tests open WinForms windows.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build All.sln -v quiet -nologo
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
assemblies=$(ls tests/*.Tests/bin/Debug/net48/*.Tests.dll)
status=0
log=$(mktemp)
one=$(mktemp)
for assembly in $assemblies; do
    # one runner process an assembly: WinForms under Mono keeps to the process that started it
    rc=0
    timeout 1500 xvfb-run -a mono "$runner" "$assembly" > "$one" 2>&1 || rc=$?
    # Mono's X11 driver reports harmless BadWindow errors for windows already destroyed: leave them out
    awk '/^X11 Error encountered/ { skip = 1 } !skip { print } skip && /^$/ { skip = 0 }' "$one" | tee -a "$log"
    [ "$rc" = 0 ] || status=1
done
# One plain closing line: N passed, N failed
awk '/Total: [0-9]+, Errors:/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t += $(i+1); if ($i == "Errors:") e += $(i+1); if ($i == "Failed:") f += $(i+1); if ($i == "Skipped:") s += $(i+1) } }
     END { printf "%d passed, %d failed, %d skipped\n", t - e - f - s, f + e, s }' "$log"
exit "$status"
