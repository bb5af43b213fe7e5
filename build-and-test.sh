#!/usr/bin/env bash
# Builds everything in the solution and runs all tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build IEDTools.slnx
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"

# Each test assembly runs in a Mono process and X display of its own. A run that hangs (Mono's Windows Forms)
# prints Mono's thread dump (SIGQUIT) after 5 minutes, is killed and runs once more.
# Each run has a HOME of its own, so that nothing an earlier run left in ~/.mono (the file dialogs' last folder)
# is seen; its PDF folder is the user's, where cups-pdf puts the printed jobs.
run_tests() {
    local attempt status home
    for attempt in 1 2; do
        status=0
        home=$(mktemp -d)
        mkdir -p "$HOME/PDF" && ln -s "$HOME/PDF" "$home/PDF"
        HOME="$home" xvfb-run -a -s "-screen 0 1280x1024x24" timeout -s QUIT -k 30 300 mono "$runner" "$1" -parallel none -noshadow || status=$?
        rm -rf "$home"
        case $status in
            124|137) echo "$1 hung (attempt $attempt)" ;;
            *) return $status ;;
        esac
    done
    return $status
}

status=0
run_tests tests/AutoReclosingHelp.Tests/bin/Debug/net48/AutoReclosingHelp.Tests.dll || status=$?
# The IEDConfigurator tests sit beside the plug-in (out/PCMFrame/Bin), where it finds its ConPack data.
run_tests 002_IEDConfigurator/out/PCMFrame/Bin/IEDConfigurator.Tests.dll || status=$?
exit $status
