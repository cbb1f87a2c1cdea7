#!/bin/bash
# Starts the device software on the device root out/device (built by build.sh). The buttons are
# read from standard input, one a line (see README); with quitzap set it quits after 10 s.
cd "$(dirname "$0")/out/device/bin"
export MEDIAROOT="$(cd .. && pwd)"
exec dotnet ZAPLauncher.dll "$@"
