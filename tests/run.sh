#!/usr/bin/env bash
# Builds RzSetupFinish and runs it under mono as root and as a plain user.
set -u
cd "$(dirname "$0")/.."
dotnet build src/DbImpl/RzSetupFinish || exit 1
exe=src/DbImpl/RzSetupFinish/bin/Debug/net48/RzSetupFinish.exe
pass=0 fail=0
check() { if eval "$2"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; fi; }

rm -rf /usr/share/Ixtelin
out=$(mono $exe)
echo "$out"
check "admin run grants Everyone" '[[ $out == *"Grant full access to [Everyone] on folder /usr/share/Ixtelin/InGameEngine"* ]]'
check "admin run creates the folder" '[ -d /usr/share/Ixtelin/InGameEngine ]'

rm -rf /usr/share/Ixtelin
tmp=$(mktemp -d) && chmod 755 "$tmp" && cp $exe "$tmp"
out=$(setpriv --reuid=65534 --regid=65534 --clear-groups mono "$tmp/RzSetupFinish.exe"); rc=$?
echo "$out"
rm -rf "$tmp"
check "plain user quits" '[[ $out == *"- not admin - quitting" ]]'
check "plain user exits with -1" '[ $rc -eq 255 ]'
check "plain user creates nothing" '[ ! -e /usr/share/Ixtelin ]'

echo "$pass passed, $fail failed"
[ $fail -eq 0 ]
