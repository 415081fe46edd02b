#!/usr/bin/env bash
# Stand-in for the game's install folder: makes a game folder at the path given (Interface/Addons,
# and WTF/Account/<ACCOUNT> with SavedVariables and a realm/character folder, whose .lua and
# .lua.bak files include some of add-ons that are not installed), and registers it as InstallPath
# under HKLM\SOFTWARE\Blizzard Entertainment\World of Warcraft in Mono's registry
# ($MONO_REGISTRY_PATH, else /etc/mono/registry), where WowEnvironment.GetInstallFolder looks.
# usage: make-wow.sh FOLDER
set -e
[ -n "$1" ] || { echo "usage: $0 FOLDER" >&2; exit 2; }
mkdir -p "$1"
wow="$(cd "$1" && pwd)"
account="$wow/WTF/Account/PLAYER"
mkdir -p "$wow/Interface/Addons" "$account/SavedVariables" "$account/Realm/Hero/SavedVariables"
for sv in BagSorter RaidFrames OldRaidMod Blizzard_RaidUI; do
	echo "${sv}DB = {}" > "$account/SavedVariables/$sv.lua"
	echo "${sv}DB = {}" > "$account/SavedVariables/$sv.lua.bak"
	echo "${sv}PerCharDB = {}" > "$account/Realm/Hero/SavedVariables/$sv.lua"
done
echo 'SET gxWindow "1"' > "$wow/WTF/Config.wtf"
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/blizzard entertainment/world of warcraft"
mkdir -p "$key"
path="${wow//&/&amp;}"; path="${path//</&lt;}"; path="${path//>/&gt;}"
printf '<values>\n<value name="InstallPath" type="string">%s</value>\n</values>\n' "$path" > "$key/values.xml"
echo "$wow"
