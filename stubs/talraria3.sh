#!/usr/bin/env bash
# STAND-IN launcher, not part of the product: does what the Windows setup does (puts
# UserProfiles.aml2 and DefaultProfileList.aml2 into the user's application data folder,
# $XDG_CONFIG_HOME or ~/.config, under Elmevia/Talraria3, when they are absent), starts Xvfb when
# there is no display, and runs Talraria3.exe from its build folder through stubs/start.sh, so
# that NorsaFen finds Elmevia/Talraria3/language below the working folder. Switches (-T,
# -L culture, -H) pass through; with -S the program runs under mono-service, in the foreground.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out="$here/../Talraria3/bin/Debug/net48"
appdata="${XDG_CONFIG_HOME:-$HOME/.config}/Elmevia/Talraria3"
mkdir -p "$appdata"
for file in UserProfiles.aml2 DefaultProfileList.aml2; do
  [ -f "$appdata/$file" ] || cp "$out/data/$file" "$appdata/$file"
done
cd "$out"
# Mono names another process after its executable file: mono runs from a link (or a copy) named
# Talraria3, as Talraria3.exe does on Windows, so that a second copy counts the first among the
# processes named Talraria3
bin="${TMPDIR:-/tmp}/talraria3-bin"
mkdir -p "$bin"
mono=$(readlink -f "$(command -v mono)")
[ "$bin/Talraria3" -ef "$mono" ] || ln -f "$mono" "$bin/Talraria3" 2>/dev/null || cp "$mono" "$bin/Talraria3"
run=("$bin/Talraria3" Talraria3.exe)
previous=""
for arg in "$@"; do
  case "${arg^^}" in -S|-SERVICE)
    run=(mono-service --no-daemon "-l:${TMPDIR:-/tmp}/talraria3-service.lock" "-d:$PWD" Talraria3.exe) ;;
  esac
  # Mono's Application.CurrentCulture is the UI culture, which the program sets to the installed
  # one: that one follows LANG, so -L culture sets LANG too
  case "${previous^^}" in -L|-LANGUAGE) export LANG="${arg/-/_}" ;; esac
  previous="$arg"
done
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1024x768x24" "$here/start.sh" "${run[@]}" "$@"
fi
exec "$here/start.sh" "${run[@]}" "$@"
