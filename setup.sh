#!/bin/bash
# Installs the Debian packages that Back end needs (run as root).
set -euo pipefail
if ! dpkg -s mono-complete mono-fastcgi-server4 nginx-light >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light >/dev/null
fi
