#!/usr/bin/env bash
# Isolated loopback network for runs and tests that broadcast: runs CMD... inside a fresh network
# and host-name namespace where only lo is up, the host name is localhost (so the program's own
# address is 127.0.0.1) and broadcasts to 255.255.255.255 are routed to lo. Nothing leaves the
# machine. CMD gets the X display in DISPLAY, or an Xvfb started for it and stopped after it.
# Usage: bash stubs/loopback-net.sh CMD...
set -e
if [ "${LOOPBACK_NET_INSIDE:-}" != 1 ]; then
    map=""
    [ "$(id -u)" = 0 ] || map="--map-root-user"
    exec env LOOPBACK_NET_INSIDE=1 unshare --net --uts $map bash "$0" "$@"
fi
hostname localhost
ip link set lo up
ip route add 255.255.255.255/32 dev lo
if [ -z "${DISPLAY:-}" ]; then
    exec xvfb-run -a -s "-screen 0 1280x1024x24 -nolisten tcp" "$@"
fi
exec "$@"
