#!/usr/bin/env bash
# Builds the library and its tests, then runs the tests under Mono with the settings DESIGN.md
# names: MONO_IOMAP=all for the backslash paths, Magick's native library preloaded before GDI+.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q
out=tests/bin/Debug/net48
case "$(uname -m)" in aarch64) arch=arm64 ;; *) arch=x64 ;; esac
MONO_IOMAP=all LD_PRELOAD="$PWD/$out/libMagick.Native-Q8-$arch.dll.so" \
  mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe "$out/Tests.dll" -parallel none "$@"
