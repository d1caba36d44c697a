#!/usr/bin/env bash
# STAND-IN launcher, not part of the product: builds the Win32 stand-in library if needed, writes
# a Mono config holding Mono's own entries plus dllmaps of hid.dll, setupapi.dll, kernel32.dll and
# user32.dll to it, and runs the given command with MONO_CONFIG and MONO_IOMAP=all set.
# Usage: stubs/start.sh COMMAND [ARGS...]   (with no command it only builds)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
lib="$here/win32/libtalrariastub.so"
if [ ! -f "$lib" ] || [ -n "$(find "$here/win32" -name "*.c" -newer "$lib")" ]; then
  gcc -shared -fPIC -O2 $(pkg-config --cflags mono-2) $(pkg-config --cflags x11 2>/dev/null) \
      -o "$lib" "$here"/win32/*.c $(pkg-config --libs x11 xtst xres 2>/dev/null)
fi
config="$here/win32/mono.config"
maps=""
for dll in hid.dll setupapi.dll kernel32.dll user32.dll; do
  maps="$maps	<dllmap dll=\"i:$dll\" target=\"$lib\" os=\"!windows\"/>\n"
done
sed "s|</configuration>|$maps</configuration>|" /etc/mono/config > "$config"
[ $# -eq 0 ] && exit 0
export MONO_CONFIG="$config" MONO_IOMAP=all
exec "$@"
