#!/bin/sh
# Stand-in for a Windows voice installer, for the SAPI stand-in: registers a voice token in Mono's
# registry under HKEY_LOCAL_MACHINE, with its description as the key's default value.
# Usage: register-voice.sh 'SOFTWARE\Microsoft\Speech\Voices\Tokens\NAME' 'Description'
# Mono keeps HKLM under MONO_REGISTRY_PATH, else /etc/mono/registry, with key folders in lower case.
set -e
dir="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/$(printf '%s' "$1" | tr '\\A-Z' '/a-z')"
mkdir -p "$dir"
description=$(printf '%s' "$2" | sed 's/&/\&amp;/g; s/</\&lt;/g')
printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$description" > "$dir/values.xml"
