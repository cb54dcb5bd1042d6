#!/usr/bin/env bash
# Builds the program, then runs it under Mono with the stand-in setup in temporary Program Files folders.
set -u
cd "$(dirname "$0")"
dotnet build src -nologo -v q || exit 1
exe=$PWD/src/bin/Debug/net48/DriverInstallation2.exe
T=$(mktemp -d); trap 'rm -rf "$T"' EXIT
sub="Sample Devices Ltd/dipperLog Software"
for d in x86 pf; do mkdir -p "$T/$d/$sub"; cp stubs/CDM21228_Setup.exe "$T/$d/$sub/"; done
mkdir "$T/none" "$T/run"; cd "$T/run"
pass=0 fail=0
check() { if eval "$2"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAILED: $1"; fi; }
run() { out=$(env -u "ProgramFiles(x86)" -u ProgramFiles "$@" mono "$exe"); rc=$?; }

run "ProgramFiles(x86)=$T/x86" "ProgramFiles=$T/none"
check "the setup runs in its folder and success is logged" '[ $rc = 0 ] && [[ $out == *"Done!"* && $out == *"started in $T/x86/$sub"* ]] && tail -n 1 usb-driver-install.log | grep -q "^Successfully installed drivers at"'
run "ProgramFiles=$T/pf"
check "unset ProgramFiles(x86) falls back to ProgramFiles" '[[ $out == *"started in $T/pf/$sub"* ]]'
run "ProgramFiles(x86)=$T/missing" "ProgramFiles=$T/pf"
check "a missing ProgramFiles(x86) folder falls back to ProgramFiles" '[[ $out == *"started in $T/pf/$sub"* ]]'
run "ProgramFiles(x86)=$T/none" "ProgramFiles=$T/none"
check "a missing setup exits 0 and logs the failure" '[ $rc = 0 ] && [[ $out != *"Done!"* ]] && grep -q "^Failed to install drivers at" usb-driver-install.log'
run "ProgramFiles(x86)=$T/x86" STAND_IN_EXIT=2
check "a setup exiting non-zero is a failure" '[[ $out != *"Done!"* ]] && grep -q "^Failed.*code 2" usb-driver-install.log'
check "the log is appended, a line a run" '[ "$(grep -cE "^(Successfully installed|Failed to install) drivers at" usb-driver-install.log)" = 5 ]'

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
