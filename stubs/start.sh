#!/usr/bin/env bash
# Starts the program the way a user here would, after the README's build command: inside the
# isolated loopback network (stubs/loopback-net.sh), with the controller stand-in
# (stubs/ControllerStandIn, a stand-in for the device) in the background on 127.0.0.2:10001, and
# the program in the foreground; the stand-in is stopped when the program ends. DISPLAY is passed
# through (an Xvfb is started only when there is none). BROWSER is a text viewer, so that
# xdg-open shows komm.txt and protocol.txt for the menu items Kommunikation and Protokoll.
# In the program type IP-Adresse 127.0.0.2, Port 10001.
set -e
here=$(cd "$(dirname "$0")" && pwd)
if [ "${START_SH_INSIDE:-}" != 1 ]; then
    export START_SH_INSIDE=1 BROWSER="${BROWSER:-xmessage -file %s}"
    exec bash "$here/loopback-net.sh" bash "$0" "$@"
fi
mono "$here/ControllerStandIn/bin/Debug/net48/ControllerStandIn.exe" &
standin=$!
trap 'kill $standin' EXIT
mono "$here/../src/bin/Debug/net48/ZK2000_Armflash.exe"
