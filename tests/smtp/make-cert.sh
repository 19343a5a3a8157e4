#!/bin/sh
# Makes the STARTTLS certificate for localhost that smtp_server.py serves, and makes the system
# and Mono trust it. Needs root; run once per machine.
set -e
dir=$(cd "$(dirname "$0")" && pwd)/cert
mkdir -p "$dir"
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
  -addext subjectAltName=DNS:localhost -keyout "$dir/localhost.key" -out "$dir/localhost.pem" 2>/dev/null
cp "$dir/localhost.pem" /usr/local/share/ca-certificates/cytarix-smtp-localhost.crt
update-ca-certificates >/dev/null
cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
