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

# Runs a command on $DISPLAY, or on an Xvfb of its own (open to this machine's users, as the
# wizard run as another user must reach it) when there is none; that Xvfb is stopped whether the
# command passes or fails.
with_display() {
	if [ -n "$DISPLAY" ]; then "$@"; return; fi
	local n=90 xvfb rc=0
	while [ -e /tmp/.X11-unix/X$n ] || [ -e /tmp/.X$n-lock ]; do n=$((n + 1)); done
	Xvfb :$n -screen 0 1280x1024x24 >/dev/null 2>&1 & xvfb=$!
	while [ ! -e /tmp/.X11-unix/X$n ]; do sleep 0.2; done
	DISPLAY=:$n "$@" || rc=$?
	kill $xvfb; wait $xvfb 2>/dev/null || true
	return $rc
}
