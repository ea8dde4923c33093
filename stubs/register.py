#!/usr/bin/env python3
"""Stand-in for the fiscal cash register at the other end of the serial line.

It opens a pseudo-terminal, links it at the port path given, and speaks the register's protocol:
ENQ is answered with ACK; a frame STX payload digits ETX whose two digits are the payload's byte
sum (mod 256, then mod 100) is answered with ACK and a reply frame, a frame with wrong digits with
NAK; a NAK after a reply brings the same reply again. Each accepted command is appended, decoded
from ISO-8859-7, as one line to the journal file. Replies are "EE/DD/AA/" (error code, device
status, application status, as hex): 06 for a command the register does not know, 6C for closing
a receipt that is not open, else 00. The identity request "a/" is answered with the serial number.

Usage: register.py PORT_PATH JOURNAL_FILE [SERIAL_NUMBER]
"""
import os
import pty
import signal
import sys
import tty

STX, ETX, ENQ, ACK, NAK = 0x02, 0x03, 0x05, 0x06, 0x15
KNOWN_COMMANDS = {"1", "3", "4", "5", "7", "!", "?", "a", "j", "F", "x"}


def check_digits(data):
    return b"%02d" % (sum(data) % 256 % 100)


def frame(text):
    payload = text.encode("iso-8859-7")
    return bytes([STX]) + payload + check_digits(payload) + bytes([ETX])


class Register:
    def __init__(self, serial_number):
        self.serial_number = serial_number
        self.receipt_open = False

    def answer(self, command):
        code = command.split("/")[0]
        if code not in KNOWN_COMMANDS:
            return "06/00/00/"
        if code == "a":
            return "00/S/%s/1023/1/2013/0173913//1/64" % self.serial_number
        if code == "3":
            self.receipt_open = True
        if code == "5":
            if not self.receipt_open:
                return "6C/00/00/"
            self.receipt_open = False
        return "00/00/00/"


def serve(port_path, journal_path, serial_number):
    master, slave = pty.openpty()
    tty.setraw(slave)
    os.symlink(os.ttyname(slave), port_path + ".new")
    os.replace(port_path + ".new", port_path)
    register = Register(serial_number)
    body, in_frame, last_reply = bytearray(), False, None
    try:
        while True:
            for byte in os.read(master, 4096):
                if in_frame:
                    if byte != ETX:
                        body.append(byte)
                        continue
                    in_frame = False
                    payload, digits = bytes(body[:-2]), bytes(body[-2:])
                    if len(body) < 2 or check_digits(payload) != digits:
                        os.write(master, bytes([NAK]))
                        continue
                    command = payload.decode("iso-8859-7")
                    with open(journal_path, "a", encoding="utf-8") as journal:
                        journal.write(command + "\n")
                    last_reply = frame(register.answer(command))
                    os.write(master, bytes([ACK]) + last_reply)
                elif byte == STX:
                    body, in_frame = bytearray(), True
                elif byte == ENQ:
                    os.write(master, bytes([ACK]))
                elif byte == NAK and last_reply:
                    os.write(master, last_reply)
    finally:
        os.remove(port_path)


if __name__ == "__main__":
    if len(sys.argv) < 3:
        sys.exit(__doc__)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    serve(sys.argv[1], sys.argv[2], sys.argv[3] if len(sys.argv) > 3 else "0173913")
