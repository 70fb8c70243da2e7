#!/bin/bash
# Builds and starts the stand-ins in stubs/ (SQL Server on 127.0.0.1:1433, over SQLite, with db/schema.sql),
# runs the command given as the arguments, stops the stand-ins, and exits with the command's code.
top=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$top/stubs" -o "$top/stubs/bin/run" -v q -nologo || exit 1
dotnet "$top/stubs/bin/run/Stubs.dll" "$top/db/schema.sql" &
pid=$!
trap 'kill $pid 2>/dev/null' EXIT
for i in $(seq 60); do
    (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null && break
    kill -0 $pid 2>/dev/null || exit 1
    sleep 1
done
"$@"
