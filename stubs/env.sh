# Environment of the wizard, its tests and CI (sourced): points PATH, MONO_PATH and
# LD_LIBRARY_PATH at the stand-ins built into stubs/bin and starts the stand-in services.
REPO=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
export REPO OUT=$REPO/src/bin/Debug/net48 MONO_IOMAP=all
export PATH=$REPO/stubs/bin:$PATH MONO_PATH=$REPO/stubs/bin LD_LIBRARY_PATH=$REPO/stubs/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
mkdir -p /tmp/WELLERIX/Logs
for s in "$REPO"/stubs/*/start.sh; do
	[ -f "$s" ] || continue
	bash "$s"
done

# Runs a command on $DISPLAY, or on an Xvfb of its own when there is none.
with_display() {
	if [ -n "$DISPLAY" ]; then "$@"; else xvfb-run -a -s "-screen 0 1280x1024x24" "$@"; fi
}
