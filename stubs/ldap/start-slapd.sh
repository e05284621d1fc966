#!/bin/bash
# Stands in for the domain controller: starts OpenLDAP slapd with the AuthLite schema
# and the base entries of this folder, on 127.0.0.1 only.
# Usage: start-slapd.sh [port] [folder]   (defaults: 3891, /tmp/authlite-slapd-<port>)
# The folder (empty, or one this script made before) is made afresh; its data starts
# from base.ldif.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
port="${1:-3891}"
dir="${2:-/tmp/authlite-slapd-$port}"

if [ -f "$dir/slapd.pid" ] && kill -0 "$(cat "$dir/slapd.pid")" 2>/dev/null; then
    echo "slapd already runs from $dir (pid $(cat "$dir/slapd.pid"))" >&2
    exit 1
fi
if [ -n "$(ls -A "$dir" 2>/dev/null)" ] && [ ! -f "$dir/slapd.conf" ]; then
    echo "$dir is not empty and holds no slapd.conf: not reusing it" >&2
    exit 1
fi
rm -rf "$dir"
mkdir -p "$dir/data"
cp "$here/authlite.schema" "$dir/"
sed "s|@DIR@|$dir|g" "$here/slapd.conf" > "$dir/slapd.conf"
slapadd -q -f "$dir/slapd.conf" -l "$here/base.ldif"
slapd -f "$dir/slapd.conf" -h "ldap://127.0.0.1:$port/"

for i in $(seq 1 50); do
    if ldapsearch -x -H "ldap://127.0.0.1:$port" -D "CN=Administrator,CN=Users,DC=example,DC=com" \
        -w AuthLite-Stand-In -b "DC=AuthLite,DC=example,DC=com" -s base dn >/dev/null 2>&1; then
        echo "slapd serves ldap://127.0.0.1:$port/ from $dir (pid $(cat "$dir/slapd.pid"))"
        echo "bind DN: CN=Administrator,CN=Users,DC=example,DC=com  password: AuthLite-Stand-In"
        echo "partition: DC=AuthLite,DC=example,DC=com"
        echo "stop it with: kill \$(cat $dir/slapd.pid)"
        exit 0
    fi
    sleep 0.2
done
echo "slapd did not answer on port $port" >&2
exit 1
