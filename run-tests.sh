#!/usr/bin/env bash
# Installs what is missing, builds everything and runs the tests under mono and Xvfb.
# Ends with the plain line "N passed, N failed"; exits non-zero on any failure.
set -euo pipefail
cd "$(dirname "$0")"

need=()
for pkg in mono-complete libgdiplus xvfb xauth cups printer-driver-cups-pdf; do
  dpkg -s "$pkg" >/dev/null 2>&1 || need+=("$pkg")
done
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

dotnet build SlabLib.sln -nologo -v q
export MONO_IOMAP=all

# The SQL Server stand-in for the database tests, on a fresh data folder; stopped by its PID.
sqldata=$(mktemp -d)
port=${SQLSERVER_PORT:-14330}
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe "$port" "$sqldata" >"$sqldata/server.log" 2>&1 &
sqlpid=$!
started_cups=
trap 'kill $sqlpid 2>/dev/null; rm -rf "$sqldata"; [ -z "$started_cups" ] || { pkill -x cupsd; while pgrep -x cupsd >/dev/null; do sleep 0.1; done; }' EXIT
# The printer stand-in: cupsd with a cups-pdf queue "PDF" as the default printer (PDFs land in ~/PDF).
if ! pgrep -x cupsd >/dev/null; then cupsd && started_cups=1; fi
for _ in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -E 2>/dev/null
lpadmin -d PDF
export SLABSMITH_SQL_SERVER="127.0.0.1,$port"
for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -noappdomain | tee "$sqldata/xunit.out"
rc=${PIPESTATUS[0]}
set -e
summary=$(grep -E "Tests  Total:" "$sqldata/xunit.out" | tail -1 || true)
[ -n "$summary" ] || { echo "0 passed, 1 failed"; exit 1; }
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed - errors - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
