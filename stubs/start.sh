#!/usr/bin/env bash
# Builds and starts the program under Mono. Stand-in for Windows' shell folders: Mono's registry
# (HKEY_LOCAL_MACHINE) lives in a folder of this script's own, where the value "Common Startup"
# names a Startup folder that the script creates. AFPAU_HOME moves both (default ~/.afpau).
# Mono names another running program after its runtime binary, so the program runs under a link
# to that binary named as the program: a second start then finds the first, as on Windows.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
home=${AFPAU_HOME:-$HOME/.afpau}
export MONO_IOMAP=all MONO_REGISTRY_PATH="$home/registry"
folders="$MONO_REGISTRY_PATH/LocalMachine/software/microsoft/windows/currentversion/explorer/shell folders"
mkdir -p "$folders" "$home/Startup"
echo "<values><value name=\"Common Startup\" type=\"string\">$home/Startup</value></values>" > "$folders/values.xml"
dotnet build "$top/src" -nologo -v q -clp:ErrorsOnly >&2
ln -f "$(readlink -f "$(command -v mono)")" "$home/FlashPlayerUpdater" 2>/dev/null ||
  cp "$(readlink -f "$(command -v mono)")" "$home/FlashPlayerUpdater"
exec "$home/FlashPlayerUpdater" "$top/src/bin/Debug/net48/FlashPlayerUpdater.exe" "$@"
