#!/usr/bin/env bash
# Builds the web application into src/RTGA/bin: its assemblies, libPidOpt2.so and the libmx stand-in.
set -eu
cd "$(dirname "$0")"
dotnet build src/RTGA/RTGA.csproj -nologo -v quiet
gcc -shared -fPIC -O2 -Wall -o src/RTGA/bin/libmx.so stubs/libmx/libmx.c
gcc -shared -fPIC -O2 -Wall -Istubs/libmx -o src/RTGA/bin/libPidOpt2.so src/libPidOpt2/libPidOpt2.c -Lsrc/RTGA/bin -lmx -lm
