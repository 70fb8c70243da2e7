#!/bin/bash
# Builds and starts the stand-ins in stubs/ (SQL Server on 127.0.0.1:1433, over SQLite, with db/schema.sql;
# the mail provider smtp.gmail.com on 127.0.0.1:587), runs the command given as the arguments, stops the
# stand-ins, and exits with the command's code.
# For the command alone, smtp.gmail.com is pointed at 127.0.0.1 (a copy of /etc/hosts with that line,
# bind-mounted over /etc/hosts in a mount namespace of its own), SSL_CERT_FILE names a bundle of the
# machine's certificates and the stand-in's own, and MAIL_FOLDER names the folder of the messages received.
top=$(cd "$(dirname "$0")/.." && pwd)
work=$(mktemp -d)
dotnet build "$top/stubs" -o "$top/stubs/bin/run" -v q -nologo || exit 1
dotnet "$top/stubs/bin/run/Stubs.dll" "$top/db/schema.sql" "$work/mail" "$work/smtp.gmail.com.pem" &
pid=$!
trap 'kill $pid 2>/dev/null; rm -rf "$work"' EXIT
for port in 1433 587; do
    until (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null; do
        kill -0 $pid 2>/dev/null || exit 1
        sleep 1
    done
done
cat "${SSL_CERT_FILE:-/etc/ssl/certs/ca-certificates.crt}" "$work/smtp.gmail.com.pem" > "$work/bundle.pem"
{ cat /etc/hosts; echo "127.0.0.1 smtp.gmail.com"; } > "$work/hosts"
SSL_CERT_FILE="$work/bundle.pem" MAIL_FOLDER="$work/mail" \
    unshare -m sh -c 'mount --bind "$0" /etc/hosts && exec "$@"' "$work/hosts" "$@"
