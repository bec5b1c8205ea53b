#!/usr/bin/env bash
# Starts one program of out/ under Mono:  bash run.sh <Program.exe> [arguments...]
# First seeds the Settings values that an installer would have written, where they are absent:
# ApplicationFolder and ClientDB (out/), DBType 0 (local catalog) and Culture "English US"; and the default SQL
# Server instance (Instance Names\SQL: MSSQLSERVER), which the SQL Server stand-in answers.
# It runs in out/ (its working folder), where Mono's Process.Start finds a program named without a folder, such as
# notepad.exe (stubs/Notepad); under no display it runs inside xvfb-run.
set -u
cd "$(dirname "$0")"
out="$(pwd)/out"
python3 - "$out" <<'PY'
import os, sys, xml.etree.ElementTree as ET
key = os.environ.get("MONO_REGISTRY_PATH", "/etc/mono/registry") + "/LocalMachine/software/quantum tech, inc./remote backup/settings"
if "MONO_REGISTRY_PATH" not in os.environ and not os.access("/etc/mono/registry", os.W_OK) and os.geteuid() != 0:
    key = os.path.expanduser("~/.mono/registry/LocalMachine/software/quantum tech, inc./remote backup/settings")
os.makedirs(key, exist_ok=True)
path = os.path.join(key, "values.xml")
root = ET.parse(path).getroot() if os.path.exists(path) else ET.Element("values")
have = {v.get("name") for v in root}
seed = {"ApplicationFolder": sys.argv[1] + "/", "ClientDB": sys.argv[1] + "/", "DBType": "0", "Culture": "English US"}
for name, value in seed.items():
    if name not in have:
        e = ET.SubElement(root, "value", name=name, type="string"); e.text = value
ET.ElementTree(root).write(path)
sql = key.split("/software/")[0] + "/software/microsoft/microsoft sql server/instance names/sql"
os.makedirs(sql, exist_ok=True)
path = os.path.join(sql, "values.xml")
root = ET.parse(path).getroot() if os.path.exists(path) else ET.Element("values")
if not any(v.get("name") == "MSSQLSERVER" for v in root):
    e = ET.SubElement(root, "value", name="MSSQLSERVER", type="string"); e.text = "MSSQL.1"
ET.ElementTree(root).write(path)
PY
export MONO_IOMAP=all
# programs start each other as <ClientDB>\X.exe: let Mono find their libraries in out/ whatever the path
export MONO_PATH="$out${MONO_PATH:+:$MONO_PATH}"
cd "$out"
if [ -z "${DISPLAY:-}" ]; then exec xvfb-run -a mono "$out/$1" "${@:2}"; fi
exec mono "$out/$1" "${@:2}"
