#!/usr/bin/env bash
# Builds the example, starts the stand-ins of stubs/ (SQL Server with the example rows, DradaLio),
# runs the example for STYLE (default EXAMPLE0001) and stops the stand-ins. With no phcolr*.jpg
# picture in the style's folder yet, it draws one to start from.
set -euo pipefail
cd "$(dirname "$0")/.."
style=${1:-EXAMPLE0001}
dotnet build example/Example.csproj -nologo -v q
export MONO_IOMAP=all
source=/photoserver.example/PhotoSource/$style
mkdir -p "$source" /photoserver.example/productphoto/VJIAHTML
if ! ls "$source"/phcolr*.jpg >/dev/null 2>&1; then
  csharp -r:System.Drawing -e "var b = new System.Drawing.Bitmap(800, 1000); using (var g = System.Drawing.Graphics.FromImage(b)) { g.Clear(System.Drawing.Color.White); g.FillEllipse(System.Drawing.Brushes.SteelBlue, 150, 200, 500, 600); } b.Save(\"$source/phcolr01a7.jpg\", System.Drawing.Imaging.ImageFormat.Jpeg);"
fi
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe stubs/SqlServer/example.sql & sql=$!
mono stubs/DradaLio/bin/Debug/net48/DradaLio.exe & dradalio=$!
trap 'kill $sql $dradalio' EXIT
for port in 14330 18080; do
  for _ in $(seq 100); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
out=example/bin/Debug/net48
case "$(uname -m)" in aarch64) arch=arm64 ;; *) arch=x64 ;; esac
LD_PRELOAD="$PWD/$out/libMagick.Native-Q8-$arch.dll.so" mono "$out/Example.exe" "$style"
