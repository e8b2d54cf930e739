#!/bin/bash
# Builds the program, the pump stand-in's preload library and the tests, then runs the tests
# under Mono in a virtual X display.
set -e
cd "$(dirname "$0")"
dotnet build tests/GartaRel.Tests.csproj
mkdir -p stubs/bin && gcc -shared -fPIC -o stubs/bin/libptyioctl.so stubs/ptyioctl.c -ldl
LD_PRELOAD=$PWD/stubs/bin/libptyioctl.so xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/nunit.consolerunner/3.16.3/tools/nunit3-console.exe" tests/bin/Debug/net48/GartaRel.Tests.dll --noresult
