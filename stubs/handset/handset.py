#!/usr/bin/env python3
"""STAND-IN, not part of the product: an emulator of the TalraRia handset for the Win32 stand-in
(stubs/win32). It opens a raw pseudo-terminal, writes "<pty path> <vid> <pid>" to the state file
($TALRARIA_HANDSET, default /tmp/talraria-handset) while plugged, and speaks 65-byte frames:
report id, STX 0x02, big-endian length (message + 4), key, subkey, message, ETX 0x03.

Commands, one a line, from standard input or the files given as arguments:
  press KEY [KEY...] [xN]   key report of the named keys (TalraRiaKey names), sent N times
  release                    key report NO_KEY
  rotor clock|aclock [N]     N rotor steps
  unplug / plug              remove the handset (the program's reads fail) / plug it again
  await                      wait (60 s at most) until the program asks for the characteristics
  sleep SECONDS, quit        # starts a comment
"""
import os, select, sys, threading, time, tty

KEYS = {'A1': 0x1, 'A2': 0x2, 'A3': 0x4, 'B1': 0x8, 'B2': 0x10, 'B3': 0x20, 'C1': 0x40, 'C2': 0x80,
        'C3': 0x100, 'R_CENTER1': 0x20000, 'R_CENTER2': 0x40000, 'R_RIGHT': 0x80000, 'R_LEFT': 0x100000,
        'R_UP': 0x200000, 'R_DOWN': 0x400000, 'L_RIGHT': 0x800000, 'L_LEFT': 0x1000000,
        'M_RIGHT': 0x2000000, 'M_LEFT': 0x4000000, 'R_CLOCK': 0x8000000, 'R_ACLOCK': 0x10000000}
MODIFIERS = ['LCtrl', 'LShift', 'LAlt', 'LGui', 'RCtrl', 'RShift', 'RAlt', 'RGui']
FIRMWARE = os.environ.get('TALRARIA_FIRMWARE', '3.0.1')  # below 3 the program sends keys through user32
CHARACTERISTICS = [('N', b'TalraRia Keypad\0'), ('H', b'TalraRia\0'), ('S', b'EMU-0001\0'),
                   ('T', bytes([0x64])), ('W', FIRMWARE.encode() + b'\0'), ('P', b'1.0\0'), ('I', b'')]
VID, PID = int(os.environ.get('TALRARIA_VID', '1209'), 16), int(os.environ.get('TALRARIA_PID', '3a03'), 16)
STATE = os.environ.get('TALRARIA_HANDSET', '/tmp/talraria-handset')
lock = threading.Lock()
asked = threading.Event()
master = listener = None


def say(text):
    print(text, flush=True)


def frame(key, subkey=b'\0', message=b''):
    length = len(message) + 4
    data = bytes([0, 0x02, length >> 8, length & 0xFF]) + key + subkey + message + b'\x03'
    return data.ljust(65, b'\0')


def send(data):
    with lock:
        if master is None:
            say('not plugged: frame dropped')
            return
        os.write(master[0], data)


def received(data):
    length = (data[2] << 8) + data[3] - 4
    key, subkey, message = chr(data[4]), data[5], data[6:6 + length]
    if data[1] != 0x02 or data[6 + length] != 0x03:
        say('received bad frame ' + data.hex())
    elif key == 'S':
        say('received ask characteristics')
        asked.set()
        for sub, text in CHARACTERISTICS:
            send(frame(b'S', sub.encode(), text))
    elif key == 'H':
        mods = [name for bit, name in enumerate(MODIFIERS) if message[0] & (1 << bit)]
        usages = ['0x%02x' % u for u in message[2:8] if u]
        say('received HID key report modifiers [%s] usages [%s]' % (' '.join(mods), ' '.join(usages)))
    else:
        say('received frame key %s subkey %d message %s' % (key, subkey, message.hex()))


def reader(fds):
    pending = b''
    while master is fds:  # a read blocked on the master would keep it from closing at unplug
        if not select.select([fds[0]], [], [], 0.1)[0]:
            continue
        try:
            chunk = os.read(fds[0], 4096)
        except OSError:
            return
        if not chunk:
            return
        pending += chunk
        while len(pending) >= 65:
            received(pending[:65])
            pending = pending[65:]


def plug():
    global master, listener
    fd, slave = os.openpty()
    tty.setraw(slave)
    path = os.ttyname(slave)
    with lock:
        master = fd, slave  # the slave stays open, or the master's reads fail until the program opens it
    listener = threading.Thread(target=reader, args=(master,), daemon=True)
    listener.start()
    with open(STATE, 'w') as f:
        f.write('%s %04x %04x\n' % (path, VID, PID))
    say('plugged %s vid_%04x&pid_%04x' % (path, VID, PID))


def unplug():
    global master
    with lock:
        fd, master = master, None
    if os.path.exists(STATE):
        os.remove(STATE)
    if fd is not None:
        listener.join()
        os.close(fd[0])
        os.close(fd[1])
    say('unplugged')


def key_report(bits, count=1):
    for _ in range(count):
        send(frame(b'K', b'\0', bits.to_bytes(4, 'big')))
        time.sleep(0.02)


def command(line):
    words = line.split('#')[0].split()
    if not words:
        return True
    verb, rest = words[0].lower(), words[1:]
    count = 1
    if rest and rest[-1].lower().startswith('x') and rest[-1][1:].isdigit():
        count = int(rest.pop()[1:])
    if verb == 'press':
        key_report(sum(KEYS[name.upper()] for name in rest), count)
    elif verb == 'release':
        key_report(0, count)
    elif verb == 'rotor':
        steps = int(rest[1]) if len(rest) > 1 else 1
        key_report(KEYS['R_CLOCK' if rest[0].lower() == 'clock' else 'R_ACLOCK'], steps)
    elif verb == 'plug':
        plug()
    elif verb == 'unplug':
        unplug()
    elif verb == 'await':
        asked.wait(60)
        asked.clear()
    elif verb == 'sleep':
        time.sleep(float(rest[0]))
    elif verb == 'quit':
        return False
    else:
        say('unknown command: ' + line.strip())
    return True


def main():
    plug()
    sources = [open(name) for name in sys.argv[1:]] or [sys.stdin]
    try:
        for source in sources:
            for line in source:
                if not command(line):
                    return
    finally:
        unplug()


if __name__ == '__main__':
    main()
