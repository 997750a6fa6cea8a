#!/usr/bin/env bash
# Builds the modem stand-in, DrariRen.DraveVo.MiddleLayer.Ras.dll, into stubs/modem/bin/.
set -e
cd "$(dirname "$0")"
dotnet build DrariRen.DraveVo.MiddleLayer.Ras.csproj -c Release -o bin -nologo -v q
