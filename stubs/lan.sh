#!/usr/bin/env bash
# Stand-in for the PC's network: its adapter (eth0), its router (the gateway, whose kernel answers
# ping, so it is the stand-in internet too) and its DNS (the PC's own hosts file; no query leaves
# the machine). Two network namespaces joined by a veth pair; needs root and iproute2's ip.
#
# stubs/lan.sh SCENARIO COMMAND [ARGS...]
# SCENARIO: healthy, no-dns, gateway-down, wrong-subnet, no-nic or second-gateway-down. COMMAND
# runs inside the PC, with LAN_SCENARIO set to SCENARIO, and its exit code is returned.
set -u
scenario=$1
shift
pc=bchc-pc
router=bchc-router

remove_lan()
{
    ip netns del $pc 2>/dev/null
    ip netns del $router 2>/dev/null
    rm -rf /etc/netns/$pc
}

case $scenario in
    healthy|no-dns|gateway-down|wrong-subnet|no-nic|second-gateway-down) ;;
    *) echo "lan.sh: unknown scenario $scenario" >&2; exit 2 ;;
esac

remove_lan
trap remove_lan EXIT
set -e
ip netns add $pc
ip netns add $router
ip link add eth0 netns $pc type veth peer name eth0 netns $router
ip -n $pc link set lo up
ip -n $router link set lo up
ip -n $router link set eth0 up
if [ $scenario != gateway-down ]
then
    ip -n $router addr add 10.200.0.1/24 dev eth0
fi

if [ $scenario != no-nic ]
then
    ip -n $pc addr add 10.200.0.2/24 dev eth0
    ip -n $pc link set eth0 up
    if [ $scenario = wrong-subnet ]
    then
        ip -n $pc route add default via 10.201.0.1 dev eth0 onlink
    else
        ip -n $pc route add default via 10.200.0.1
    fi
    if [ $scenario = second-gateway-down ]
    then
        # A second adapter, listed after eth0, whose gateway nothing answers (a VPN that is down).
        ip link add eth1 netns $pc type veth peer name eth1 netns $router
        ip -n $router link set eth1 up
        ip -n $pc addr add 10.210.0.2/24 dev eth1
        ip -n $pc link set eth1 up
        ip -n $pc route add default via 10.210.0.1 metric 200
    fi
    # A fresh veth reports Down for a moment, and the program reads that status.
    for i in $(seq 50)
    do
        ip -n $pc link show | grep -q 'state [A-Z]*DOWN' || break
        sleep 0.1
    done
fi

mkdir -p /etc/netns/$pc
echo "127.0.0.1 localhost" > /etc/netns/$pc/hosts
if [ $scenario != no-dns ]
then
    echo "10.200.0.1 www.google.com" >> /etc/netns/$pc/hosts
fi
echo "nameserver 127.0.0.1" > /etc/netns/$pc/resolv.conf

set +e
LAN_SCENARIO=$scenario ip netns exec $pc "$@"
