#!/usr/bin/env bash
# Points the program's search at this machine: writes unicast to 127.0.0.1,
# TTL 1, into its registry key (Mono's registry files under ~/.mono).
key="$HOME/.mono/registry/CurrentUser/software/zallevia/sbo-devicemanager"
mkdir -p "$key"
cat > "$key/values.xml" <<'XML'
<values>
<value name="SEARCHBROADCAST" type="string">0</value>
<value name="SEARCHADDRESS" type="string">127.0.0.1</value>
<value name="SEARCHTTL" type="string">1</value>
</values>
XML
