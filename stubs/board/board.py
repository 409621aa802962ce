#!/usr/bin/env python3
"""Stand-in for the machine's controller board (the "CPU") and its front key board (the "touch"/CIO board).

The program (the "GPU") talks to the board over a serial line (VMCcom, src/VMCcom.cs); the board isn't
here, so this plain program plays its side of the protocol (see protocol.md) on two pseudo-terminals linked where Mono
looks for the ports (DIR/COM1 for the CPU, DIR/COM2 for the touch board).
It keeps a small machine model (state, credit, keys, errors, drinks, descaling, sanitary wash, printer, coin tubes,
audit counters) and answers every command frame from it; a person acts as the machine through text lines on the
control FIFO or stdin (`help` lists them). Each action is logged on stderr with the frames it caused.
It never touches this machine's clock: a date set by the program is only kept as the board's own clock offset.

    python3 stubs/board/board.py --dir DIR [--cpu COM1] [--touch COM2] [--control FIFO]
"""
import argparse
import datetime
import errno
import os
import select
import signal
import sys
import time
import tty

# eVMCState values (src/eUtilities.cs)
READY, DRINK, ERROR, INITIAL_CHECK, SANITARY, DESCALING, WARMUP = 2, 3, 6, 5, 17, 21, 22
KEYS = {'prog': 0x01, 'freevend': 0x02, 'totcount': 0x04, 'key12': 0x08}
FORMS = {1: 'user', 2: 'prog', 3: 'boot', 4: 'pinCode', 5: 'start', 6: 'main', 7: 'descaling'}
SEL_MODES = {0x00: 'normal', 0x0A: 'free-vend', 0x0B: 'device test', 0x0C: 'test-vend', 0x0D: 'menu', 0xFE: 'washing'}
COINS = [5, 10, 20, 50, 100, 200]          # coin values in cents; the first four go to the change tubes
TUBES = 4
TUBE_FULL = 60
LOADER_SILENCE = 3                         # seconds without a byte after which the erased flash loader starts again
BOOT_SECONDS = 2.0                         # InitialCheck after power-up / reset, until the program has sent P/p/a
VERSION = 'CPU 1.0.7 stand-in board'
# descaling program: (message index DESCALINGnnn, seconds it runs (0 = waits for a button), left btn, right btn)
# button labels: 0 DONE, 1 CONTINUE, 2 FINISH, 3 REPEAT, 0xFF none
DESCALING_STEPS = [(1, 0, 0xFF, 1), (2, 6, 0xFF, 0xFF), (3, 0, 0xFF, 1), (4, 3, 0xFF, 0xFF), (5, 0, 3, 2)]

log_file = sys.stderr
save_dir = '.'                             # the --dir folder: what the board receives (TMON XML) is saved there


def log(msg):
    log_file.write('%s board: %s\n' % (datetime.datetime.now().strftime('%H:%M:%S.%f')[:-3], msg))
    log_file.flush()


def hexs(b):
    return ' '.join('%02X' % x for x in b)


def answer(*data):
    """CPU -> GPU frame: '*' LEN data... CK, LEN counting the whole frame, CK the 8-bit sum before it."""
    body = bytes([0x2A, len(data) + 3]) + bytes(data)
    return body + bytes([sum(body) & 0xFF])


def crc16(data):
    """CRC-16 (poly 0xA001 reflected) used by EVA-DTS G85."""
    crc = 0
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


class Counters:
    """EVA-DTS counters: value/number since init (F) and since the last reset (P)."""
    def __init__(self):
        self.f_val = self.f_num = self.p_val = self.p_num = 0

    def add(self, value):
        self.f_val += value
        self.f_num += 1
        self.p_val += value
        self.p_num += 1

    def eva(self):
        """VA1-3, CA2 order: value, number (since init), value, number (since reset)."""
        return '%d*%d*%d*%d' % (self.f_val, self.f_num, self.p_val, self.p_num)

    def eva_pa(self):
        """PA2-4 order: number, value (since init), number, value (since reset)."""
        return '%d*%d*%d*%d' % (self.f_num, self.f_val, self.p_num, self.p_val)


class Board:
    def __init__(self):
        self.clock_offset = datetime.timedelta(0)
        self.names = {}                 # selection number -> name (from N frames)
        self.prices = {}                # selection number -> last price asked (from V/v frames)
        self.paid = {}                  # selection -> Counters, and the same for test and free vends
        self.test = {}
        self.free = {}
        self.cash_in = Counters()       # CA2: cash sales
        self.cash_pl = {}               # PA7: selection -> paid vends in cash at price list 1
        self.coins_in = {'box': [0, 0], 'tubes': [0, 0]}    # CA3: coins in since reset, since init (value)
        self.readouts = [0, 0]          # EA3: readouts with reset (partial, total)
        self.tubes = [0] * 16
        self.credit = 0
        self.credit_type = 0
        self.freevend_key = False       # the machine's free-vend key switch (R [8] bit 5)
        self.free_bands = []            # free vend for X hours: (start, end) from the 'a' parameters
        self.in_band = False
        self.group = 0                  # espresso-group error code (R [14])
        self.xtra = 0                   # Xtra (snack) module state (R [26])
        self.card = None                # card just read by the card reader: sent once in R as message 'E'
        self.tmon = None                # TMON request (R [29], [30]) while its transfer runs: dict(req, sel, what[, data])
        self.gpu_freevend = False       # R command byte A bit 2
        self.error = None               # (code, letter) while out of order
        self.printer = 0xA0
        self.printer_busy_until = 0
        self.keys = []                  # pending key presses: [mask, pressed at]
        self.form = None
        self.eva_text = b''
        self.eva_active = False
        self.tmon_rx = bytearray()
        self.boot()

    # ---- machine model ----
    def boot(self):
        self.state = INITIAL_CHECK
        self.booted_at = time.time()
        self.params_ok = False
        self.credit = 0
        self.credit_type = 0
        self.sale = None                # accepted or waiting sale: dict(sel, price, free)
        self.drink = None               # running drink: dict(sel, price, kind, until)
        self.descaling = None           # [step index, ends at]
        self.wash = None                # sanitary wash: [phase, until]
        self.warmup_until = 0

    def now(self):
        return datetime.datetime.now() + self.clock_offset

    def tick(self):
        t = time.time()
        if self.state == INITIAL_CHECK and self.params_ok and t - self.booted_at >= BOOT_SECONDS:
            self.set_state(READY, 'init done')
        if self.drink and t >= self.drink['until']:
            self.end_drink()
        if self.state == WARMUP and t >= self.warmup_until:
            self.set_state(READY, 'warm-up done')
        if self.descaling and self.descaling[1] and t >= self.descaling[1]:
            self.descaling_step(self.descaling[0] + 1)
        if self.wash and self.wash[1] and t >= self.wash[1]:
            self.wash = [self.wash[0] + 1, t + 5 if self.wash[0] + 1 == 4 else 0]
            log('sanitary wash phase %d' % self.wash[0])
            if self.wash[0] == 5:
                self.wash = None
                self.set_state(READY, 'sanitary wash done')
        if self.eva_active and t - self.eva_at > 5:
            self.eva_active = False                 # the program gave up the audit download
        if self.printer == 0xB0 and t >= self.printer_busy_until:
            self.printer = 0xA0
        if self.free_band() != self.in_band:
            self.in_band = not self.in_band
            log('free vend for X hours: %s' % ('inside a band' if self.in_band else 'outside the bands'))

    def free_band(self):
        n = self.now()
        return any(start <= n < end for start, end in self.free_bands)

    def set_state(self, s, why):
        if s != self.state:
            log('state %d -> %d (%s)' % (self.state, s, why))
        self.state = s

    def idle_state(self):
        return ERROR if self.error else READY

    def end_drink(self):
        d = self.drink
        self.drink = None
        if d['kind'] in ('paid', 'free', 'test'):
            table = {'paid': self.paid, 'free': self.free, 'test': self.test}[d['kind']]
            table.setdefault(d['sel'], Counters()).add(d['price'])
            if d['kind'] == 'paid':
                self.cash_in.add(d['price'])
                self.cash_pl.setdefault(d['sel'], Counters()).add(d['price'])
            log('%s vend of selection %d (%d) counted' % (d['kind'], d['sel'], d['price']))
        self.set_state(self.idle_state(), SEL_MODES.get(d['mode'], 'selection') + ' ended')

    def descaling_step(self, i):
        if i >= len(DESCALING_STEPS):
            self.descaling = None
            self.set_state(self.idle_state(), 'descaling finished')
            return
        secs = DESCALING_STEPS[i][1]
        self.descaling = [i, time.time() + secs if secs else 0]
        self.set_state(DESCALING, 'descaling')
        log('descaling step %d/%d' % (i + 1, len(DESCALING_STEPS)))

    def descaling_data(self):
        """step, step count, message index, remaining seconds (big-endian), left and right button labels."""
        if not self.descaling:
            return [0, len(DESCALING_STEPS), 0xFF, 0xFF, 0xFF, 0xFF, 0xFF]
        i, until = self.descaling
        msg, secs, b1, b2 = DESCALING_STEPS[i]
        rem = max(0, int(until - time.time() + 0.99)) if until else 0xFFFF
        return [i + 1, len(DESCALING_STEPS), msg, rem >> 8, rem & 0xFF, b1, b2]

    def add_credit(self, cents):
        self.credit += cents
        self.credit_type |= 1
        left = cents
        for i in reversed(range(len(COINS))):
            while left >= COINS[i]:
                left -= COINS[i]
                where = 'tubes' if i < TUBES and self.tubes[i] < TUBE_FULL else 'box'
                if where == 'tubes':
                    self.tubes[i] += 1
                self.coins_in[where][0] += COINS[i]
                self.coins_in[where][1] += COINS[i]

    # ---- status R ----
    def status(self):
        err_code, err_letter = self.error if self.error and self.state == ERROR else (0, 0)
        ct = self.credit_type | (0x20 if self.freevend_key or self.in_band else 0)
        flags_a = 0x01 | (0x10 if self.eva_active else 0)
        keypad = 0
        if self.keys:
            keypad, pressed = self.keys[0]
            if time.time() - pressed >= 0.6:
                self.keys.pop(0)      # released: the next R reports 0
        data = [self.state, err_code, err_letter, self.credit & 0xFF, (self.credit >> 8) & 0xFF, (self.credit >> 16) & 0xFF,
                ct, flags_a, 0, 0, 100, 100, self.group, 0,
                0, 0, 0, 0x40 if self.freevend_key else 0,                    # sensors: cup, person, cover, free-vend key
                0, keypad, 92, 30, 85, 5, self.xtra, 0, self.printer,
                self.tmon['req'] if self.tmon else 0, self.tmon['sel'] if self.tmon else 0, 0]
        if self.card:
            data += [ord('E'), 10] + list(self.card[0].to_bytes(8, 'little')) + list(self.card[1].to_bytes(2, 'little'))
            self.card = None
        elif self.state == DESCALING:
            data += [ord('S'), 3] + self.descaling_data()
        elif self.wash:
            data += [ord('S'), 1, self.wash[0], 0]
        else:   # the espresso group: init and coffee cycle done (100), or failed (110) while its error is set
            data += [ord('S'), 0, 110 if self.group else 100, 110 if self.group else 100, 0]
        return answer(*data)

    # ---- command frames ----
    def handle(self, f):
        cmd, p = f[1], f[3:-1]
        c = chr(cmd)
        if c == 'R':
            a = p[0] if p else 0
            if a & 1:
                log('door unlock requested')
            if bool(a & 4) != self.gpu_freevend:
                self.gpu_freevend = bool(a & 4)
                log('free-vend on the GPU %s' % ('on' if self.gpu_freevend else 'off'))
            return self.status()
        if c == 'F':
            if p[0] != self.form:
                log('current form: %s' % FORMS.get(p[0], p[0]))
            self.form = p[0]
            return answer(0x59)
        if c in 'Ppa':
            log('initial parameters %s: %d bytes' % (c, len(p)))
            if c == 'a':
                self.params_ok = True
                self.free_bands = []
                for i in range(min(p[46], 4) if len(p) > 86 else 0):        # [46] bands, then start and end as yy MM dd HH mm
                    try:
                        b = [datetime.datetime(2000 + q[0], *q[1:5]) for q in (p[47 + 10 * i:52 + 10 * i], p[52 + 10 * i:57 + 10 * i])]
                        self.free_bands.append(tuple(b))
                        log('free vend band %s .. %s' % tuple(b))
                    except ValueError:
                        pass
            if c == 'P':
                n = self.now()
                return answer(0x59, n.year - 2000, n.month, n.day, n.hour, n.minute, n.second, 0, 0, 0, 0,
                              *b'C1P1E1I1')
            return answer(0x59)
        if c == 'B':
            return answer(0x59, 0, *VERSION.encode())
        if c == 'Z':
            return self.cmd_z(p)
        if c == 'N':
            if len(p) >= 2 and p[1]:
                self.names[p[0]] = bytes(p[2:2 + p[1]]).decode('latin-1')
            return answer(0x59)
        if c == 'C':
            asked = datetime.datetime(2000 + p[0], p[1], p[2], p[3], p[4], p[5])
            self.clock_offset = asked - datetime.datetime.now()
            log('date set to %s (board clock only)' % asked)
            return answer(0x59)
        if c == 'U':
            log('reset requested: rebooting')
            self.boot()
            return answer(0x59)
        if c in 'Vv':
            return self.cmd_sell(c, p)
        if c == 'J':
            log('sale of selection %d denied by the GPU (reason %d)' % (p[0], p[3]))
            self.sale = None
            return answer(0x59)
        if c == 'S':
            return self.cmd_start(p)
        if c == 'K':
            if p[0] == 0x30:
                self.warmup_until = time.time() + 2
                self.set_state(WARMUP, 'selection warm-up')
                return answer(0x4B, 0x30, 0)
            return answer(0x4B, p[0], 1)
        if c == 'T':
            return self.cmd_print(p)
        if c == 'G':
            return self.cmd_gett(p)
        if c == 'X':
            return self.cmd_extended(p)
        log('unknown command %r' % c)
        return answer(0x4E)

    def cmd_z(self, p):
        if p[0] == 3:
            log('push notification mode %d' % p[1])
        elif p[0] == 2:
            n = max(list(self.names) + list(self.prices) + [0])
            data = [2, p[1], n]
            for sel in range(1, n + 1):
                pr = self.prices.get(sel, 0)
                data += [pr & 0xFF, pr >> 8]
            return answer(*data)
        return answer(p[0], 0x59)

    def cmd_sell(self, c, p):
        sel, price = p[0], p[1] + 256 * p[2]
        self.prices[sel] = price
        free = self.gpu_freevend or self.freevend_key or self.in_band or price == 0
        if self.state != READY or self.eva_active:
            r = 0x4E
            self.sale = None
        elif free or self.credit >= price:
            r = 0x59
            self.sale = dict(sel=sel, price=price, free=free)
        else:
            r = 0x57
            self.sale = dict(sel=sel, price=price, free=False)
        if c == 'V':
            log('sale request: selection %d price %d -> %s' % (sel, price, chr(r)))
            return answer(r, p[1], p[2], self.state)
        return answer(r, p[1], p[2], self.state, self.credit & 0xFF, (self.credit >> 8) & 0xFF, (self.credit >> 16) & 0xFF, 0)

    def cmd_start(self, p):
        mode = p[0]
        ignitions = p[6] if len(p) > 6 else 0
        tenths = 0
        for i in range(ignitions):
            ig = p[7 + 6 * i:13 + 6 * i]
            if len(ig) == 6:
                tenths = max(tenths, ig[1] + ((ig[2] & 0x0F) << 8) + ig[3] + ((ig[2] >> 4) << 8))
        secs = min(8.0, max(2.0, tenths / 10.0))
        sale, self.sale = self.sale, None
        if mode in (0x0B, 0xFE):
            kind, sel, price = 'none', 0, 0
        elif sale:
            sel, price = sale['sel'], sale['price']
            kind = 'test' if mode == 0x0C else 'free' if sale['free'] or mode == 0x0A else 'paid'
        else:                                   # free-vend / test-vend without V: S carries selection and price
            sel, price = p[1], p[2] + 256 * p[3]
            kind = 'test' if mode == 0x0C else 'free'
        if self.state not in (READY, WARMUP):
            log('start refused in state %d' % self.state)
            return answer(self.state)
        if kind == 'paid':
            self.credit -= min(price, self.credit)
            if not self.credit:
                self.credit_type = 0
        self.drink = dict(sel=sel, price=price, kind=kind, mode=mode, until=time.time() + secs)
        self.set_state(DRINK, '%s start, selection %d, %d ignitions, %.1f s' % (SEL_MODES.get(mode, hex(mode)), sel, ignitions, secs))
        return answer(DRINK)

    def cmd_print(self, p):
        text = bytes(p[1:])
        if b'\x1b\x4a\xf0' in text:
            text = text[:text.index(b'\x1b\x4a\xf0')]
        if b'\x1d\x6b\x02' in text:
            i = text.index(b'\x1d\x6b\x02')
            text = text[:i] + b'[barcode ' + text[i + 3:i + 16] + b']' + text[i + 17:]
        log('printer: %r' % text.decode('cp1252', 'replace').replace('\r', '\n'))
        self.printer = 0xB0
        self.printer_busy_until = time.time() + 0.3
        return answer(0x59)

    def cmd_gett(self, p):
        t = p[0]
        param = p[2] + 256 * p[3] if len(p) >= 4 else (p[2] if len(p) >= 3 else 0)
        if t == 13:
            seq = param
            self.eva_at = time.time()
            if seq == 0:
                self.eva_text = self.eva_dts()
                self.eva_active = True
                log('EVA-DTS audit requested: %d bytes' % len(self.eva_text))
            chunk = self.eva_text[seq * 249:(seq + 1) * 249]
            last = (seq + 1) * 249 >= len(self.eva_text)
            if last:
                self.eva_active = False
            return answer(0x59, 13, 1 if last else 0, *chunk)
        if t == 8:
            self.reset_counters(param)
            return answer(0x59, 8)
        if t == 4:
            full = sum(1 << i for i in range(16) if self.tubes[i] >= TUBE_FULL)
            total = sum(self.tubes[i] * COINS[i] for i in range(TUBES))
            return answer(0x59, 4, full >> 8, full & 0xFF, *self.tubes, *total.to_bytes(4, 'little'))
        if t == 3:
            tubes = sum(1 << i for i in range(TUBES))
            values = []
            for i in range(16):
                v = COINS[i] if i < len(COINS) else 0
                values += [v & 0xFF, v >> 8]
            return answer(0x59, 3, 0, tubes, *values)
        if t == 2:
            i = p[2]
            if i < 16 and self.tubes[i]:
                self.tubes[i] -= 1
                log('coin of %d ejected from tube %d' % (COINS[i] if i < len(COINS) else 0, i))
            return answer(0x59, 2)
        if t == 10:
            return self.cmd_wash(p[4] if len(p) > 4 else 0)
        if t == 5:
            log('print data audit: %r' % bytes(p[4:]).decode('cp1252', 'replace'))
            return answer(0x59, 5)
        if t == 12:
            return answer(0x59, 12, 1 if self.xtra else 0)         # Xtra modules connected (bit mask)
        if t == 11:
            log('Xtra command %d' % p[2])
            return answer(0x59, 11, 0)
        if t == 16 and self.tmon and self.tmon['req'] == 1:     # the GPU reads the board's XML, 249 bytes a packet
            chunk = self.tmon['data'][param * 249:(param + 1) * 249]
            last = (param + 1) * 249 >= len(self.tmon['data'])
            if last:
                log('TMON: XML written to the GPU (%d bytes)' % len(self.tmon['data']))
                self.tmon = None
            return answer(0x59, 16, 1 if last else 0, *chunk)
        if t == 17:
            log('TMON: result code %d from the GPU' % p[2])
            self.tmon = None
            return answer(0x59, 17, 0)
        if t == 18:                                             # the GPU sends its XML: seq, last flag, data
            if param == 0:
                self.tmon_rx = bytearray()
            self.tmon_rx += bytes(p[5:])
            if p[4]:
                name = os.path.join(save_dir, 'board-tmon-%s.xml' % (self.tmon['what'] if self.tmon else 'answer'))
                with open(name, 'wb') as out:
                    out.write(self.tmon_rx)
                log('TMON: XML received from the GPU (%d bytes), saved as %s' % (len(self.tmon_rx), name))
                self.tmon = None
            return answer(0x59, 18, 0)
        log('G type %d (param %d)' % (t, param))
        return answer(0x59, t, 0)

    def cmd_wash(self, gpu_state):
        """Sanitary wash: 1 start -> group positioning -> 2 positioned; 3 pastille put -> 4 washing -> 5 done."""
        if gpu_state == 1 and not self.wash:
            if self.state != READY:
                return answer(0x59, 10, 6, 0)
            self.wash = [1, time.time() + 3]
            self.set_state(SANITARY, 'sanitary wash')
        elif gpu_state == 3 and self.wash and self.wash[0] == 2:
            self.wash = [3, time.time() + 1]
        phase = self.wash[0] if self.wash else 5
        return answer(0x59, 10, phase, 0)

    def cmd_extended(self, p):
        if p[0] != 0:
            return answer(0x59, p[0])
        cmd = p[1] if len(p) > 1 else 0
        if cmd == 0 and not self.descaling and self.state == READY:
            self.descaling_step(0)
        elif cmd in (1, 2) and self.descaling:
            i = self.descaling[0]
            btn = DESCALING_STEPS[i][1 + cmd]
            log('descaling button %s (%s)' % ('left' if cmd == 1 else 'right', btn))
            if btn == 3:                        # REPEAT: rinse again
                self.descaling_step(i - 1)
            elif btn != 0xFF:
                self.descaling_step(i + 1)
        return answer(0x59, 0, *self.descaling_data())

    # ---- audit ----
    def reset_counters(self, which):
        tables = [self.cash_in] + [c for t in (self.paid, self.test, self.free, self.cash_pl) for c in t.values()]
        for c in self.coins_in.values():
            c[0] = 0
            if which == 2:
                c[1] = 0
        for c in tables:
            c.p_val = c.p_num = 0
            if which == 2:
                c.f_val = c.f_num = 0
        self.readouts[0 if which == 1 else 1] += 1
        log('audit counters reset (%s)' % ('partial' if which == 1 else 'total'))

    def eva_dts(self):
        n = self.now()
        sels = sorted(set(self.names) | set(self.paid) | set(self.free) | set(self.test))
        total = {k: Counters() for k in ('paid', 'test', 'free')}
        for k, t in (('paid', self.paid), ('test', self.test), ('free', self.free)):
            for c in t.values():
                for a in ('f_val', 'f_num', 'p_val', 'p_num'):
                    setattr(total[k], a, getattr(total[k], a) + getattr(c, a))
        lines = ['DXS*STANDIN001*VA*V0/6*1', 'ST*001*0001',
                 'ID1*000000001*STANDIN*3**0', 'ID4*2*978*EUR',
                 'ID5*%s*%s' % (n.strftime('%y%m%d'), n.strftime('%H%M')),
                 'VA1*' + total['paid'].eva(), 'VA2*' + total['test'].eva(), 'VA3*' + total['free'].eva()]
        for s in sels:
            lines.append('PA1*%d*%d*%s' % (s, self.prices.get(s, 0), self.names.get(s, '')))
            lines.append('PA2*' + self.paid.get(s, Counters()).eva_pa())
            lines.append('PA3*' + self.test.get(s, Counters()).eva_pa())
            lines.append('PA4*' + self.free.get(s, Counters()).eva_pa())
            if s in self.cash_pl:
                lines.append('PA7*%d*CA*1*%d*%s' % (s, self.prices.get(s, 0), self.cash_pl[s].eva_pa()))
        lines.append('CA2*' + self.cash_in.eva())
        box, tubes = self.coins_in['box'], self.coins_in['tubes']
        lines.append('CA3*%d*%d*%d*0*%d*%d*%d*0*0*0' % (box[0] + tubes[0], box[0], tubes[0], box[1] + tubes[1], box[1], tubes[1]))
        lines.append('CA15*%d' % sum(self.tubes[i] * COINS[i] for i in range(TUBES)))
        lines.append('EA3*%d*%s*%s' % (self.readouts[0] + self.readouts[1], n.strftime('%y%m%d'), n.strftime('%H%M')))
        body = ''.join(l + '\r\n' for l in lines).encode('latin-1')
        tail = 'G85*%04X\r\nSE*%d*0001\r\nDXE*1*1\r\n' % (crc16(body), len(lines) + 1)    # SE: segments ST..SE
        return body + tail.encode()

    # ---- operator ----
    def action(self, line):
        w = line.split()
        if not w:
            return
        a = w[0].lower()
        if a in KEYS:
            self.keys.append((KEYS[a], time.time()))
        elif a == 'credit' and len(w) > 1:
            self.add_credit(int(w[1]))
        elif a == 'refund':
            self.credit, self.credit_type = 0, 0
        elif a == 'freevendkey':
            self.freevend_key = len(w) < 2 or w[1] == 'on'
        elif a == 'descaling':
            if self.state == READY and not self.descaling:
                self.descaling_step(0)
            else:
                log('descaling can only start when ready')
        elif a == 'error':
            if len(w) > 1 and w[1] == 'off':
                self.error = None
                if self.state == ERROR:
                    self.set_state(READY, 'error cleared')
            else:
                code = int(w[2]) if len(w) > 2 else 12
                letter = ord(w[3][0]) if len(w) > 3 else ord('A')
                self.error = (code, letter)
                self.drink = self.sale = self.descaling = self.wash = None
                self.set_state(ERROR, 'out of order, error %d%s' % (code, chr(letter)))
        elif a == 'rfid' and len(w) > 1:
            self.card = (int(w[2]) if len(w) > 2 else 1234, int(w[1]))
            log('card reader: card %d, code %d' % self.card)
        elif a == 'xtra' and len(w) > 1:
            self.xtra = int(w[1])
        elif a == 'group' and len(w) > 1:
            self.group = int(w[1])
        elif a == 'tmon' and w[1:3] == ['read', 'config']:
            self.tmon = dict(req=3, sel=0, what='config')
        elif a == 'tmon' and w[1:3] == ['read', 'sel'] and len(w) > 3:
            self.tmon = dict(req=2, sel=int(w[3]), what='sel' + w[3])
        elif a == 'tmon' and len(w) > 2 and w[1] == 'write' and os.path.isfile(w[2]):
            with open(w[2], 'rb') as inp:
                self.tmon = dict(req=1, sel=0, what='write', data=inp.read())
        elif a == 'printer' and len(w) > 1:
            self.printer = {'on': 0xA0, 'off': 0xFF, 'nopaper': 0xA4}.get(w[1], self.printer)
        elif a == 'status':
            log('state %d credit %d error %s sale %s drink %s audit paid %s' % (
                self.state, self.credit, self.error, self.sale, self.drink,
                {s: c.eva() for s, c in self.paid.items()}))
        else:
            log('actions: prog | freevend | totcount | key12 | credit CENTS | refund | freevendkey on|off | '
                'descaling | error on [CODE [LETTER]] | error off | group CODE (espresso group error, 0 = none) | '
                'rfid CODE [CARD] (card read, default 1234) | xtra N (Xtra state) | '
                'tmon read config | tmon read sel N | tmon write FILE | printer on|off|nopaper | status')
            return
        log('> action: %s' % line.strip())


class Bootloader:
    """The CPU's flash loader (Form00Boot CPU update). After a reset it says 'k'; 'kM' -> 'M', erase, 'h'; then the
    S-record stream ([count][address+data], count-1 bytes) in 400-byte blocks, each answered with its 8-bit sum,
    up to the end marker 3 (S1) / 4 (S2) that closes the last, shorter block. Without 'kM' the program runs.
    Once erased, it goes back to its start on the reset frame or after LOADER_SILENCE seconds without a byte."""
    def __init__(self):
        self.stage = 'reboot'
        self.until = time.time() + 0.2
        self.last_rx = time.time()
        self.tail = b''
        self.buf = bytearray()
        self.block = bytearray()
        self.need = 0                   # bytes left of the current record (0: next byte is a count or the end)
        self.records = self.written = 0

    def timer(self, cpu):
        """Returns False once the loader has handed over to the program."""
        if self.stage == 'data' and time.time() - self.last_rx > LOADER_SILENCE:
            log('flash loader: no data for %d s, back to its start' % LOADER_SILENCE)
            self.__init__()
        if time.time() < self.until:
            return True
        if self.stage == 'reboot':
            cpu.send(b'k')
            self.stage, self.until = 'wait kM', time.time() + 1.0
        elif self.stage == 'wait kM':
            return False
        elif self.stage == 'erase':
            cpu.send(b'h')
            self.stage, self.until = 'data', float('inf')
        return True

    def feed(self, cpu, data, board):
        """Takes the bytes meant for the loader; returns the bytes left for the program's frame parser."""
        if self.stage == 'reboot':
            return data
        if self.stage == 'wait kM':
            self.buf += data
            if self.buf.endswith(b'kM'):
                log('flash loader: erasing')
                cpu.send(b'M')
                self.stage, self.until = 'erase', time.time() + 1.5
            elif b'#' in self.buf:
                self.stage = 'gone'
                return bytes(self.buf)
            return b''
        self.last_rx = time.time()
        self.tail = (self.tail + data)[-len(data) - 3:]
        if b'\x23\x55\x04\x7c' in self.tail:
            log('flash loader: reset frame, back to its start')
            board.boot()
            self.__init__()
            return b''
        if self.stage != 'data':
            return b''
        for i, b in enumerate(data):
            self.block.append(b)
            if self.need:
                self.need -= 1
                self.written += 1
            elif b in (3, 4) and i == len(data) - 1:
                cpu.send(bytes([sum(self.block) & 0xFF]) + (b'\x00' if len(self.block) == 400 else b''))
                log('flash loader: %d records, %d bytes written; restarting' % (self.records, self.written))
                board.boot()
                self.stage = 'gone'
                return b''
            else:
                self.need = b - 1
                self.records += 1
            if len(self.block) == 400:
                cpu.send(bytes([sum(self.block) & 0xFF]))
                self.block.clear()
        return b''


class Port:
    def __init__(self, name, directory):
        self.master, self.slave = os.openpty()
        tty.setraw(self.slave)
        self.link = os.path.join(directory, name)
        if os.path.islink(self.link) or os.path.exists(self.link):
            os.unlink(self.link)
        os.symlink(os.ttyname(self.slave), self.link)
        self.buf = bytearray()

    def send(self, data):
        os.write(self.master, data)


class Control:
    """The typed actions: stdin and the control FIFO (made when missing), each whole line handed to handle()."""
    def __init__(self, fifo, handle):
        self.fds = [sys.stdin.fileno()]
        if fifo:
            if not os.path.exists(fifo):
                os.mkfifo(fifo)
            self.fds.append(os.open(fifo, os.O_RDWR | os.O_NONBLOCK))
        self.lines = {fd: b'' for fd in self.fds}
        self.handle = handle

    def read(self, fd):
        try:
            data = os.read(fd, 1024)
        except OSError as e:
            if e.errno == errno.EAGAIN:
                return
            raise
        if not data:
            self.fds.remove(fd)
            return
        self.lines[fd] += data
        while b'\n' in self.lines[fd]:
            line, self.lines[fd] = self.lines[fd].split(b'\n', 1)
            self.handle(line.decode(errors='replace'))


def main():
    ap = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    ap.add_argument('--dir', required=True)
    ap.add_argument('--cpu', default='COM1')
    ap.add_argument('--touch', default='COM2')
    ap.add_argument('--control')
    args = ap.parse_args()
    global save_dir
    save_dir = args.dir

    cpu = Port(args.cpu, args.dir)
    touch = Port(args.touch, args.dir) if args.touch != args.cpu else None
    ports = [p for p in (cpu, touch) if p]

    def stop(*_):
        raise SystemExit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    board = Board()
    boot = None
    cio = None
    last_r = None

    def act(line):
        nonlocal last_r
        board.action(line)
        last_r = None
    control = Control(args.control, act)
    print('ready', flush=True)
    log('CPU on %s -> %s, touch on %s' % (cpu.link, os.ttyname(cpu.slave), touch.link if touch else '-'))
    try:
        while True:
            r, _, _ = select.select([p.master for p in ports] + control.fds, [], [], 0.05)
            for fd in r:
                if fd in control.fds:
                    control.read(fd)
                    continue
                port = cpu if fd == cpu.master else touch
                data = os.read(fd, 4096)
                if port is touch:
                    cio = serve_touch(touch, data, cio)
                    continue
                if boot:
                    data = boot.feed(cpu, data, board)
                    if boot.stage == 'gone':
                        boot = None
                cpu.buf += data
                while True:
                    i = cpu.buf.find(b'#')
                    if i < 0:
                        cpu.buf.clear()
                        break
                    del cpu.buf[:i]
                    if len(cpu.buf) >= 3 and cpu.buf[2] < 4:
                        del cpu.buf[:1]
                        continue
                    if len(cpu.buf) < 3 or len(cpu.buf) < cpu.buf[2]:
                        break
                    f, cpu.buf = bytes(cpu.buf[:cpu.buf[2]]), cpu.buf[cpu.buf[2]:]
                    if sum(f[:-1]) & 0xFF != f[-1]:
                        log('bad checksum, ignored: %s' % hexs(f))
                        continue
                    boot = None
                    ans = board.handle(f)
                    if f[1] != 0x52 or ans != last_r:
                        log('<- %s' % hexs(f))
                        log('-> %s' % hexs(ans))
                    if f[1] == 0x52:
                        last_r = ans
                    cpu.send(ans)
                    if f[1] == 0x55:
                        boot = Bootloader()
            if boot and not boot.timer(cpu):
                boot = None
            board.tick()
    except SystemExit:
        pass
    finally:
        for p in ports:
            if os.path.islink(p.link):
                os.unlink(p.link)
        log('stopped')


def serve_touch(touch, data, cio):
    """The touch/CIO board is silent except for its flash loader (Form00Boot CIO update)."""
    touch.buf += data
    if cio is None:
        if touch.buf.endswith(b'\x2a\x55\x04\x83') or touch.buf.endswith(b'\x23\x55\x04\x7c'):
            log('touch board: flash loader')
            touch.buf.clear()
            touch.send(b'j')
            return 'wait j'
        del touch.buf[:-4]
        return None
    if cio == 'wait j' and touch.buf[:1] == b'j':
        touch.buf.clear()
        touch.send(b'\x18')                 # device id
        return 'wait M'
    if cio == 'wait M' and len(touch.buf) >= 2 and touch.buf[1:2] == b'M':
        touch.buf.clear()
        touch.send(b'M')                    # erased
        return 'records'
    if cio == 'records':
        while len(touch.buf) >= 4 and len(touch.buf) >= 4 + touch.buf[0]:
            n = 4 + touch.buf[0]
            rec, touch.buf[:] = touch.buf[:n], touch.buf[n:]
            touch.send(bytes([sum(rec) & 0xFF]))
            if rec[3] == 1:
                log('touch board: flash written, restarting')
                touch.buf.clear()
                return None
    return cio


if __name__ == '__main__':
    main()
