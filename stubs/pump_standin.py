#!/usr/bin/env python3
"""Stand-in for the syringe pumps on the serial line (a device, which is not rebuilt).

Usage: pump_standin.py PATH [ADDRESSES]   e.g. pump_standin.py /tmp/ttyPUMP0 12

Opens a pseudo-terminal and links PATH to its slave side, which the program opens as its serial
port. Each simulated pump (addresses 1 and 2 by default) keeps a plunger position (0..3000
steps), a valve (I, O, B) and whether it is initialized. Frames in: '/', address, command, CR.
Frames out: 0xFF '/' '0' status data ETX CR LF; status '`' is ready, '@' busy, or an error
letter: B invalid command, C invalid argument, G not initialized. Commands: Z initialize,
A n move to n, P n pick up n, D n dispense n, I O B valve, M n wait n ms, R run what came
before it (busy about 1 ms per step moved plus any wait), ? position, Q status, T stop a move.
Address '_' and any address from 'A' up reach every pump and get no reply; an address no pump
has gets no reply.
"""
import os
import pty
import re
import select
import sys
import time
import tty

MAX_POS = 3000


class Pump:
    def __init__(self):
        self.initialized = False
        self.valve = 'I'
        self.pending = []
        self.move_from = self.move_to = 0
        self.move_start = self.move_end = 0.0

    def busy(self):
        return time.monotonic() < self.move_end

    def position(self):
        now = time.monotonic()
        if now >= self.move_end or self.move_end == self.move_start:
            return self.move_to
        part = (now - self.move_start) / (self.move_end - self.move_start)
        return int(self.move_from + (self.move_to - self.move_from) * part)

    def command(self, text):
        """Handles one command string; returns (status, data)."""
        tokens = re.findall(r'([A-Za-z?])(\d*)|(.)', text)
        if any(bad for _, _, bad in tokens):
            return 'B', ''
        data = ''
        for letter, number, _ in tokens:
            letter = letter.upper()
            if letter not in 'ZAPDIOBMR?QT':
                return 'B', ''
            if letter in 'APDM' and number == '':
                return 'C', ''
        for letter, number, _ in tokens:
            letter = letter.upper()
            if letter == '?':
                data = str(self.position())
            elif letter == 'Q':
                pass
            elif letter == 'T':
                self.move_to = self.position()
                self.move_end = time.monotonic()
                self.pending = []
            elif letter == 'R':
                if self.busy():
                    return '@', ''
                status = self.run(self.pending)
                self.pending = []
                if status != '`':
                    return status, ''
            else:
                self.pending.append((letter, int(number or 0)))
        return ('@' if self.busy() else '`'), data

    def run(self, steps):
        pos, valve, initialized, moved, wait = self.position(), self.valve, self.initialized, 0, 0
        for letter, n in steps:
            if letter == 'Z':
                initialized, moved, pos = True, moved + pos, 0
            elif letter in 'IOB':
                valve = letter
            elif letter == 'M':
                wait += n
            else:
                if not initialized:
                    return 'G'
                target = {'A': n, 'P': pos + n, 'D': pos - n}[letter]
                if target < 0 or target > MAX_POS:
                    return 'C'
                moved, pos = moved + abs(target - pos), target
        self.valve, self.initialized = valve, initialized
        self.move_from, self.move_to = self.position(), pos
        self.move_start = time.monotonic()
        self.move_end = self.move_start + (moved + wait) / 1000.0
        return '`'


def main():
    path = sys.argv[1]
    pumps = {a: Pump() for a in (sys.argv[2] if len(sys.argv) > 2 else '12')}
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(path):
        os.remove(path)
    os.symlink(os.ttyname(slave), path)
    buffer = b''
    try:
        while True:
            select.select([master], [], [])
            buffer += os.read(master, 1024)
            while b'\r' in buffer:
                frame, buffer = buffer.split(b'\r', 1)
                frame = frame.decode('ascii', 'replace').lstrip('\n')
                if len(frame) < 2 or frame[0] != '/':
                    continue
                address, text = frame[1], frame[2:]
                if address == '_' or address >= 'A':
                    for pump in pumps.values():
                        pump.command(text)
                elif address in pumps:
                    status, data = pumps[address].command(text)
                    os.write(master, b'\xff/0' + (status + data).encode() + b'\x03\r\n')
    finally:
        os.remove(path)


if __name__ == '__main__':
    main()
