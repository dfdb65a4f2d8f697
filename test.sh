#!/usr/bin/env bash
# Builds everything and runs all tests under Mono (WinForms tests get a virtual display).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ValtaLor.sln
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
	tests/ImageDupeGrouper.Tests/bin/Debug/net48/ImageDupeGrouper.Tests.dll \
	tests/Unbroken.ValtaLor.Windows.Desktop.Tests/bin/Debug/net48/Unbroken.ValtaLor.Windows.Desktop.Tests.dll
