#!/bin/sh
# Installe les paquets Debian dont Polaris a besoin (une fois) : Mono, WinForms, Xvfb, PostgreSQL, Python (boutique de remplacement)
set -e
PKGS="mono-devel libmono-system-windows-forms4.0-cil xvfb xauth postgresql python3"
MISSING=""
for p in $PKGS; do
    dpkg -s "$p" >/dev/null 2>&1 || MISSING="$MISSING $p"
done
[ -z "$MISSING" ] && exit 0
SUDO=""; [ "$(id -u)" -ne 0 ] && SUDO=sudo
$SUDO apt-get update
DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y $MISSING
