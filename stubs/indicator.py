#!/usr/bin/env python3
# Stand-in for a weighing indicator on a serial port: opens a pseudo-terminal, prints the path of
# its port side, then sends each given line with CR LF about every 100 ms and, as an indicator in
# stream mode, keeps sending the last one until it is stopped.
# Usage: python3 stubs/indicator.py LINE...
import os
import sys
import time
import tty

master, port = os.openpty()
tty.setraw(port)
print(os.ttyname(port), flush=True)
lines = sys.argv[1:]
while True:
    os.write(master, (lines[0] + "\r\n").encode())
    if len(lines) > 1:
        lines.pop(0)
    time.sleep(0.1)
