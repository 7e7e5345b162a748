#!/usr/bin/env bash
# Installs what the page needs beside the .NET SDK, from Debian: Mono (ASP.NET and its compiler), the FastCGI
# server, nginx and PostgreSQL.
set -euo pipefail
apt-get update
DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel mono-fastcgi-server4 nginx-light postgresql
