#!/usr/bin/env bash
# Builds every project of All.sln and its tests, then runs all tests under Mono (inside xvfb-run).
# Ends with one line: N passed, N failed
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build All.sln -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
mkdir -p out/test-results
dlls=()
for proj in $(dotnet sln All.sln list | tr '\\' / | grep '^tests/.*\.Tests\.csproj$'); do
  name=$(basename "$proj" .csproj)
  dlls+=("$(dirname "$proj")/bin/Debug/net48/$name.dll")
done
xvfb-run -a mono "$runner" "${dlls[@]}" -noshadow -parallel none -xml out/test-results/all.xml "$@"
python3 - out/test-results/all.xml <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    root = ET.parse(sys.argv[1]).getroot()
except Exception:
    print("0 passed, 1 failed"); sys.exit(1)
p = f = 0
for a in root.iter("assembly"):
    p += int(a.get("passed", 0)); f += int(a.get("failed", 0)) + int(a.get("errors", 0) or 0)
n = len(list(root.iter("assembly")))
if n == 0:
    f += 1
print(f"{p} passed, {f} failed")
sys.exit(1 if f else 0)
PY
