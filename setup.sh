#!/usr/bin/env bash
# Installs what the programs, the stand-ins and the tests need on a new Debian machine (as root), and makes the
# stand-in server's certificate for localhost, trusted by the system and by Mono.
set -euo pipefail
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! dpkg -s libmono-system-windows-forms4.0-cil libmono-system-web4.0-cil ca-certificates-mono xauth curl >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libmono-system-windows-forms4.0-cil libmono-system-web4.0-cil \
        ca-certificates-mono xvfb xauth openssl curl >/dev/null
fi
if [ ! -f /etc/ssl/private/stub-localhost.key ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost -addext subjectAltName=DNS:localhost,IP:127.0.0.1 \
        -keyout /etc/ssl/private/stub-localhost.key -out /usr/local/share/ca-certificates/stub-localhost.crt 2>/dev/null
    update-ca-certificates >/dev/null
fi
