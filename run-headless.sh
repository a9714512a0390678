#!/bin/bash
# Runs the command given in a new headless X display (Xvfb), once openbox, the window
# manager without which no window takes the keyboard focus, has started in it.
if [ -z "$HEADLESS_DISPLAY" ]; then
    exec env HEADLESS_DISPLAY=1 xvfb-run -a -s "-screen 0 1280x1024x24" "$0" "$@"
fi
# Mono's X input method support crashes now and then on keys sent to a window; no IME is needed here.
export MONO_WINFORMS_XIM_STYLE=disabled
ready="$(mktemp -u)"
openbox --startup "touch $ready" 2>/dev/null &
for i in $(seq 100); do
    [ -e "$ready" ] && break
    sleep 0.1
done
rm -f "$ready"
"$@"
