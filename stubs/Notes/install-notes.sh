#!/bin/sh
# Makes the Notes stand-in look installed to the program: writes the value "Path" of
# HKLM\SOFTWARE\Lotus\Notes (read by MOSSConverter.MiviVio.NNotesDll) into Mono's registry, which is
# kept in files: $MONO_REGISTRY_PATH/LocalMachine, else /etc/mono/registry/LocalMachine. The value is
# the folder of libObtaNix.so (bin/, also the stand-in's data folder); run it after the build.
# Where /etc/mono/registry is not writable, set MONO_REGISTRY_PATH (and start the program with it).
set -e
bin=$(cd "$(dirname "$0")/../../bin" && pwd)
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/lotus/notes"
mkdir -p "$key"
esc=$(printf '%s' "$bin" | sed 's/&/\&amp;/g; s/</\&lt;/g; s/>/\&gt;/g')
printf '<values>\n<value name="Path"\ntype="string">%s</value>\n</values>\n' "$esc" > "$key/values.xml"
echo "HKLM\\SOFTWARE\\Lotus\\Notes Path = $bin"
