#!/usr/bin/env bash
# Builds everything in the solution and runs all tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build IEDTools.slnx
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
# The IEDConfigurator tests sit beside the plug-in (out/PCMFrame/Bin), where it finds its ConPack data.
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" \
    tests/AutoReclosingHelp.Tests/bin/Debug/net48/AutoReclosingHelp.Tests.dll \
    002_IEDConfigurator/out/PCMFrame/Bin/IEDConfigurator.Tests.dll -parallel none -noshadow
