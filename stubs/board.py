#!/usr/bin/env python3
"""Stand-in for the ISD4003 voice recorder kit board, a device that is not on this machine.

It opens a pseudo-terminal in raw mode, prints the path of its serial end and, given a path as
its argument, links its serial end there too (such as /dev/ttyUSB0, so that it shows in the
form's COM port list). It answers the frames STX command ETX as the board does:
  X         OK; the next R without an address records at address 0
  R[addr]   starts recording at addr, or at the next address; answers nothing when it starts
  S         stops recording and keeps the message; OK
  P<n>      plays message n: OK when it holds it
  V         its version text
  M         the number of messages it holds
Anything it can't do answers an error frame. The messages live in memory while it runs.
"""
import os
import signal
import sys
import tty

STX, ETX = b"\x02", b"\x03"
VERSION = "ISD4003 board stand-in 1.0"


class Board:
    def __init__(self):
        self.messages = set()
        self.next_address = 0
        self.recording = None

    def answer(self, command):
        """The reply frame's text for one command, or None when the board answers nothing."""
        op, arg = command[:1], command[1:]
        if op == "X":
            self.next_address = 0
            return "OK"
        if op == "R" and self.recording is None:
            if arg == "":
                self.recording = self.next_address
                return None
            if arg.isdigit():
                self.recording = int(arg)
                return None
        if op == "S" and self.recording is not None:
            self.messages.add(self.recording)
            self.next_address = self.recording + 1
            self.recording = None
            return "OK"
        if op == "P" and arg.isdigit() and int(arg) in self.messages:
            return "OK"
        if op == "V":
            return VERSION
        if op == "M":
            return str(len(self.messages))
        return "ER"


def main():
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    master, slave = os.openpty()
    tty.setraw(slave)
    path = os.ttyname(slave)
    if len(sys.argv) > 1:
        if os.path.lexists(sys.argv[1]):
            os.remove(sys.argv[1])
        os.symlink(path, sys.argv[1])
    print(path, flush=True)
    board, pending = Board(), b""
    try:
        while True:
            pending += os.read(master, 256)
            while STX in pending and ETX in pending[pending.index(STX):]:
                start = pending.index(STX)
                end = pending.index(ETX, start)
                reply = board.answer(pending[start + 1:end].decode("ascii", "replace"))
                pending = pending[end + 1:]
                if reply is not None:
                    os.write(master, STX + reply.encode("ascii") + ETX)
    except (KeyboardInterrupt, OSError):
        pass
    finally:
        if len(sys.argv) > 1 and os.path.islink(sys.argv[1]):
            os.remove(sys.argv[1])


if __name__ == "__main__":
    main()
