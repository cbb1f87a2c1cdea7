#!/bin/bash
# Builds the firmware stand-in and the solution, and lays out the device root in out/device:
# bin/ (ZAPLauncher, lib__Internal.so), assets/System/ (the component assemblies, system data), assets/<name>/
# (each applet's assembly and assets).
set -euo pipefail
cd "$(dirname "$0")"
CONFIG=${CONFIG:-Release}
make -C stubs/native
dotnet build ZAPDevice.slnx -c "$CONFIG"
out() { echo "$1/bin/$CONFIG/net10.0"; }
D=out/device
rm -rf "$D/bin" "$D/assets" "$D/zsm" "$D/sample"
mkdir -p "$D/bin" "$D/assets/System" "$D/zsm"
cp -r "$(out 010_part)"/. "$D/bin/"
cp stubs/native/lib__Internal.so "$D/bin/"
cp "$(out 012_ZAP)/ZAP.dll" "$(out 005_LibraryBrowser2)/Valrolio.LibraryBrowser.dll" "$D/assets/System/"
for part in 0*_*/; do
	[ -d "$part/assets" ] && cp -r "$part/assets/." "$D/assets/"
done
for applet in 009_UIManager:ZenraNix 015_ValrolioZwitcher:Zwitcher 007_Valrolio:Valrolio.NowPlaying \
	005_LibraryBrowser2:Valrolio.LibraryBrowser 003_GetMoreMusic2:Valrolio.GetMoreMusic \
	004_ValrolioInternetRadio:Valrolio.InternetRadio 006_MediaBrowser:Valrolio.MediaBrowser \
	002_Community:Valrolio.Community 008_ValrolioSettings:Valrolio.Settings 001_PELVAVEL:DataBrowser; do
	name=${applet#*:}
	mkdir -p "$D/assets/$name"
	cp "$(out ${applet%%:*})/$name".{dll,pdb} "$D/assets/$name/"
done
# the sample content the firmware stand-in loads at its first start
mkdir -p "$D/sample"
cp -r stubs/device/* "$D/sample/"
echo "device root: $D"
