#!/bin/bash
# Builds WelroMex, the stand-ins in stubs/ and the tests into bin/.
# "bash build.sh test" then runs the tests: under a new Xvfb, against a local SMTP server, with a
# registry of their own.
set -e
cd "$(dirname "$0")"
mkdir -p bin/stubs
gcc -shared -fPIC -o bin/stubs/libMAPI32.DLL.so stubs/MAPI32.c
gcc -shared -fPIC -o bin/stubs/libShell32.dll.so stubs/Shell32.c
for project in src/WelroMex.csproj stubs/WelroMex64/WelroMex64.csproj tests/WelroMex.Tests.csproj; do
    dotnet build -nologo -v q "$project"
done
[ "$1" = test ] || exit 0

work=$(mktemp -d)
mkdir -p "$work/home" "$work/mail/tmp" "$work/mail/new" "$work/mail/cur"
port=$(/usr/bin/python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
/usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$port" -c aiosmtpd.handlers.Mailbox "$work/mail" &
smtp=$!
Xvfb -displayfd 3 -screen 0 1024x768x24 3>"$work/display" 2>/dev/null &
xvfb=$!
trap 'kill $smtp $xvfb; rm -rf "$work"' EXIT
while [ ! -s "$work/display" ]; do sleep 0.2; done
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3" -path '*net48/xunit.console.exe')
HOME="$work/home" DISPLAY=":$(cat "$work/display")" WELROMEX_TEST_SMTP_PORT=$port WELROMEX_TEST_MAILDIR="$work/mail" \
    mono "$runner" bin/tests/WelroMex.Tests.dll -noshadow
