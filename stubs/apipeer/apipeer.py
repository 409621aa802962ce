#!/usr/bin/env python3
"""Stand-in for the external device on the program's serial API (CalvivelAPI, src/CalvivelAPI/CalvivelAPI.cs).

The program serves an outside controller (telemetry module / app, "CALVIVEL device") on the first port COMn with n > 2;
that device isn't here, so this plain program plays it on a pseudo-terminal linked where Mono looks for the port
(DIR/COM3). A person types commands on the control FIFO or stdin (`help` lists them); each is sent as the code frames
it ('#', label, payload, 8-bit sum; X0/X1 with the CRC-16 of MineRel_Files.cs instead), and each answer is
logged decoded on stderr. `send TYPE FILE` transfers a file with X0 and X1 chunks, one chunk per answer.

    python3 stubs/apipeer/apipeer.py --dir DIR [--port COM3] [--control FIFO]
"""
import argparse
import datetime
import os
import select
import signal
import sys
import time

sys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'board'))
from board import Control, Port, hexs   # the board stand-in's pty port, control FIFO and hex dump

# payload bytes of each request (CalvivelAPI.rcvPacketArray: PacketLen less the label)
REQUEST = {'A1': 0, 'A2': 0, 'A3': 0, 'A4': 0, 'A5b': 0, 'A5': 0, 'S1': 1, 'S2': 0, 'S3': 3, 'S4': 1, 'S5': 1,
           'S7': 2, 'C1': 0, 'C2': 0, 'C3': 1, 'C4': 0, 'C5': 1, 'C6': 0, 'C7': 0, 'C8': 0, 'C9': 0}
# answers (CalvivelAPI.Send): fixed payload length, or 'len0'/'len1' when the byte at that offset gives the text length
ANSWER = {'A1': 3, 'A2': 14, 'A3': 0, 'A4': 3, 'A5b': 'len0', 'A5': 8, 'S1': 1, 'S2': 1, 'S3': 1, 'S4': 1, 'S5': 1,
          'S6': 1, 'S7': 1, 'C1': 2, 'C2': 16, 'C3': 'len1', 'C5': 'len1', 'C6': 1, 'C7': 1, 'C8': 'len0', 'C9': 1,
          'PS': 3, 'PG': 6, 'X0': 3, 'X1': 1}
FILE_TYPES = {'cpu': 0, 'gpu': 1, 'gui': 2, 'settings': 3}
RET_CODES = {0: 'OK', 1: 'WAIT', 128: 'ERROR_GENERIC', 129: 'ERROR_FILE_TYPE', 130: 'ERROR_BLOCK_NUM',
             131: 'ERROR_BLOCK_LEN', 132: 'ERROR_CRC'}
SEL_STATES = {1: 'payment in progress', 2: 'running', 3: 'ended KO', 4: 'ready for the next'}
LOCKS = {0: 'unlocked', 1: 'locked (full)', 2: 'locked (API only)'}
VMC_STATES = {0: 'ComError', 2: 'Disponibile', 3: 'PreparazioneBevanda', 4: 'Programmazione', 5: 'InitialCheck',
              6: 'Errore', 7: 'LavaggioManualeMixer', 8: 'LavaggioAuto', 10: 'AttesaTemperatura', 16: 'EnergySaving',
              17: 'LavaggioSanitario', 18: 'DataAuditInProgress', 19: 'CheckPaymentsInProgress', 20: 'WaitReboot',
              21: 'DescalingInProgress', 22: 'SelWarmupInProgress', 24: 'SelectionAlmostFinished'}
NO_ANSWER_SECONDS = 10

log_file = sys.stderr


def log(msg):
    log_file.write('%s api peer: %s\n' % (datetime.datetime.now().strftime('%H:%M:%S.%f')[:-3], msg))
    log_file.flush()


def checksum(b):
    return sum(b) & 0xFF


def crc16(data):
    """MineRel_Files.Crc16: polynomial 0x0589, init 0, MSB first."""
    crc = 0
    for b in data:
        crc ^= b << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x589) & 0xFFFF if crc & 0x8000 else (crc << 1) & 0xFFFF
    return crc


def packet(label, payload=b''):
    body = b'#' + label.encode() + bytes(payload)
    return body + bytes([checksum(body)])


def packet_crc(label, payload):
    body = b'#' + label.encode() + bytes(payload)
    c = crc16(body)
    return body + bytes([c & 0xFF, c >> 8])


def num(s):
    return int(s, 0)


def file_type(s):
    return FILE_TYPES[s] if s in FILE_TYPES else num(s)


class Peer:
    def __init__(self, port):
        self.port = port
        self.buf = bytearray()
        self.waiting = None             # (label, deadline) of the request still without an answer
        self.sales = bytearray()
        self.sales_chunks = 0
        self.transfer = None            # file being sent: data, offset, chunk index, max payload, last chunk length

    def send(self, label, data):
        if self.waiting:
            log('no answer to %s' % self.waiting[0])
        self.waiting = (label, time.time() + NO_ANSWER_SECONDS)
        log('-> %s: %s' % (label, hexs(data) if len(data) <= 40 else '%s ... (%d bytes)' % (hexs(data[:16]), len(data))))
        os.write(self.port.master, data)

    def chunk(self):
        t = self.transfer
        part = t['data'][t['off']:t['off'] + t['max']]
        t['last'] = len(part)
        self.send('X1', packet_crc('X1', [t['idx'] & 0xFF, t['idx'] >> 8, len(part) & 0xFF, len(part) >> 8] + list(part)))

    # ---- operator ----
    def command(self, line):
        w = line.split()
        if not w:
            return
        label = w[0]
        try:
            if label in REQUEST:
                args = [num(x) for x in w[1:]]
                args = (args + [0] * REQUEST[label])[:REQUEST[label]]
                self.send(label, packet(label, args))
            elif label == 'S6' and len(w) > 2:
                text = line.split(None, 2)[2].encode('utf-8')
                self.send(label, packet(label, [num(w[1]), len(text) & 0xFF, len(text) >> 8] + list(text)))
            elif label == 'PS' and len(w) > 3:
                v = num(w[3])
                self.send(label, packet(label, [num(w[1]), num(w[2]), 0x10, v & 0xFF, (v >> 8) & 0xFF]))
            elif label == 'PG' and len(w) > 2:
                self.send(label, packet(label, [num(w[1]), num(w[2])]))
            elif label == 'X0' and len(w) > 2:
                n = num(w[2])
                self.send(label, packet_crc(label, [file_type(w[1])] + list(n.to_bytes(4, 'little'))))
            elif label == 'X1' and len(w) > 1:
                i, data = num(w[1]), bytes.fromhex(''.join(w[2:]))
                self.send(label, packet_crc(label, [i & 0xFF, i >> 8, len(data) & 0xFF, len(data) >> 8] + list(data)))
            elif label == 'send' and len(w) > 2:
                with open(w[2], 'rb') as f:
                    data = f.read()
                ftype = file_type(w[1])
                self.transfer = {'data': data, 'off': 0, 'idx': 0, 'max': 0, 'last': -1, 'name': w[2]}
                log('sending %s (%d bytes) as file type %d' % (w[2], len(data), ftype))
                self.send('X0', packet_crc('X0', [ftype] + list(len(data).to_bytes(4, 'little'))))
            else:
                log('commands: A1 | A2 | A3 | A4 | A5 | A5b | S1 SEL | S2 | S3 SEL | S4 BUTTON | S5 0|1|2 (lock) | '
                    'S6 SECONDS TEXT (display message, 0 s: until replaced) | S7 SEL 0|1 | C1 | C2 | C3 SEL | C4 | '
                    'C5 SEL | C6 | C7 | C8 (daily sales) | C9 | PS SEL PARAM VALUE | PG SEL PARAM | X0 TYPE LENGTH | '
                    'X1 INDEX [HEX] | send cpu|gpu|gui|settings FILE (X0 then X1 chunks, an empty one last)')
        except (ValueError, OSError) as e:
            log('%s: %s' % (line.strip(), e))

    # ---- answers ----
    def received(self, data):
        self.buf += data
        while True:
            i = self.buf.find(b'#')
            if i < 0:
                if self.buf:
                    log('<- stray bytes: %s' % hexs(self.buf))
                self.buf.clear()
                return
            if i:
                log('<- stray bytes: %s' % hexs(self.buf[:i]))
                del self.buf[:i]
            label = self.match()
            if label is None:
                if len(self.buf) >= 4:
                    log('<- unknown answer: %s' % hexs(self.buf))
                    self.buf.clear()
                return
            size = ANSWER[label]
            start = 1 + len(label)
            if size in ('len0', 'len1'):
                at = start + int(size[-1])
                if len(self.buf) <= at:
                    return
                size = int(size[-1]) + 1 + self.buf[at]
            crc = label in ('X0', 'X1')
            total = start + size + (2 if crc else 1)
            if len(self.buf) < total:
                return
            f, self.buf = bytes(self.buf[:total]), self.buf[total:]
            ok = (crc16(f[:-2]) == f[-2] | f[-1] << 8) if crc else checksum(f[:-1]) == f[-1]
            log('<- %s: %s%s' % (label, hexs(f), '' if ok else '  (bad check)'))
            if self.waiting and self.waiting[0] == label:
                self.waiting = None
            self.decode(label, f[start:start + size])

    def match(self):
        expected = self.waiting[0] if self.waiting else ''
        for label in sorted(ANSWER, key=lambda l: (l != expected, -len(l))):
            if self.buf[1:1 + len(label)] == label.encode():
                return label
        return None

    def decode(self, label, p):
        if label == 'A1':
            log('   API version %d.%d.%d' % tuple(p))
        elif label == 'A2':
            log('   machine id "%s"' % p.decode('ascii', 'replace'))
        elif label == 'A3':
            log('   reboot of CPU and GPU accepted')
        elif label == 'A4':
            log('   GPU version %d.%d.%d' % tuple(p))
        elif label in ('A5', 'A5b'):
            log('   CPU version "%s"' % (p if label == 'A5' else p[1:]).rstrip(b'\0').decode('ascii', 'replace'))
        elif label in ('S1', 'S3'):
            log('   ' + ('selection %d started' % p[0] if p[0] else 'selection refused (0)'))
        elif label == 'S2':
            log('   selection state %d: %s' % (p[0], SEL_STATES.get(p[0], '?')))
        elif label == 'S4':
            log('   button press answered %d' % p[0])
        elif label in ('S5', 'C9'):
            log('   lock %d: %s' % (p[0], LOCKS.get(p[0], '?')))
        elif label == 'S6':
            log('   message shown' if p[0] == 0 else '   message error %d' % p[0])
        elif label == 'S7':
            log('   selection enable: ' + ('done' if p[0] == 0 else 'refused (%02X)' % p[0]))
        elif label == 'C1':
            log('   CPU message %s' % hexs(p))
        elif label == 'C2':
            sels = [i + 1 for i in range(len(p) * 8) if p[i // 8] & (0x80 >> (i % 8))]
            log('   available selections: %s' % (' '.join(map(str, sels)) or 'none'))
        elif label == 'C3':
            log('   selection %d price "%s"' % (p[0], p[2:].decode('ascii', 'replace')))
        elif label == 'C5':
            log('   selection %d name "%s"' % (p[0], p[2:].decode('utf-16-le', 'replace')))
        elif label == 'C6':
            log('   cup sensor %s' % chr(p[0]))
        elif label == 'C7':
            log('   CPU state %d: %s' % (p[0], VMC_STATES.get(p[0], '?')))
        elif label == 'C8':
            self.daily_sales(p)
        elif label == 'PS':
            log('   selection %d parameter %d set, result %d' % (p[0], p[1], p[2]))
        elif label == 'PG':
            log('   selection %d parameter %d: status %02X %02X value %d' % (p[0], p[1], p[2], p[3], p[4] | p[5] << 8))
        elif label == 'X0':
            log('   file header: %s, max chunk %d bytes' % (RET_CODES.get(p[0], p[0]), p[1] | p[2] << 8))
            self.next_chunk(p[0], p[1] | p[2] << 8)
        elif label == 'X1':
            log('   chunk: %s' % RET_CODES.get(p[0], p[0]))
            self.next_chunk(p[0], None)

    def daily_sales(self, p):
        if p[0]:
            self.sales += p[1:]
            self.sales_chunks += 1
            log('   daily sales chunk %d: %d bytes' % (self.sales_chunks, p[0]))
            self.waiting = ('C8', time.time() + NO_ANSWER_SECONDS)
            return
        log('   daily sales end: %d bytes of EVA-DTS in %d chunks' % (len(self.sales), self.sales_chunks))
        for line in self.sales.decode('latin-1').splitlines():
            log('   | ' + line)
        self.sales.clear()
        self.sales_chunks = 0

    def next_chunk(self, ret, max_len):
        t = self.transfer
        if not t:
            return
        if ret != 0:
            log('file transfer of %s stopped' % t['name'])
            self.transfer = None
            return
        if max_len is not None:
            t['max'] = max_len
        elif t['last'] == 0:
            log('file %s sent: %d bytes in %d chunks' % (t['name'], len(t['data']), t['idx']))
            self.transfer = None
            return
        else:
            t['off'] += t['last']
            t['idx'] += 1
        time.sleep(0.05)                # the program empties its input buffer after each answer
        self.chunk()


def main():
    ap = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    ap.add_argument('--dir', required=True)
    ap.add_argument('--port', default='COM3')
    ap.add_argument('--control')
    args = ap.parse_args()

    port = Port(args.port, args.dir)

    def stop(*_):
        raise SystemExit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    peer = Peer(port)
    control = Control(args.control, peer.command)
    print('ready', flush=True)
    log('API port %s -> %s' % (port.link, os.ttyname(port.slave)))
    try:
        while True:
            r, _, _ = select.select([port.master] + control.fds, [], [], 0.2)
            for fd in r:
                if fd == port.master:
                    peer.received(os.read(fd, 4096))
                else:
                    control.read(fd)
            if peer.waiting and time.time() > peer.waiting[1]:
                log('no answer to %s' % peer.waiting[0])
                peer.waiting = None
                peer.transfer = None
    except SystemExit:
        pass
    finally:
        if os.path.islink(port.link):
            os.unlink(port.link)
        log('stopped')


if __name__ == '__main__':
    main()
