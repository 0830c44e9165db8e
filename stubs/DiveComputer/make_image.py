#!/usr/bin/env python3
"""Writes DiveComputerImage.bin, the simulated dive computer's memory image (stand-in data).

Address 0: a 1536-byte manifest page (48 records of 32 bytes, big-endian, the layout of
ManifestRecordVersion2Parser; block type 0xA5A5, unused records all 0xFF). From 0x600: three
PNF v10 dives of 32-byte records: opening 0x10-0x17 (0x10 0xFF starts a log, the version 0x0A
sits in opening record 4 byte 16, the sample rate in ms in opening record 5 bytes 23-24),
samples 0x01 (depth in tenths at bytes 1-2), closing 0x20-0x27 (dive number, max depth,
dive time, end time). A manifest record's closing address is that of the dive's first closing
record.
Dive 2 holds a tag among its samples: an info event 0x30 of kind 0x26 with the time in Unix
seconds at bytes 2-5, the tag type at byte 6 and the compass heading at bytes 7-10 (0xFFFFFFFF
for none), all big-endian (TagInfoEvent's layout).
"""
import struct

def record(kind, fields=(), size=32):
    r = bytearray(size)
    r[0] = kind
    for offset, fmt, value in fields:
        struct.pack_into('>' + fmt, r, offset, value)
    return bytes(r)

def dive(number, start, depths, tag=None):
    seconds = 10 * len(depths)
    opening = [record(0x10, [(1, 'B', 0xFF), (2, 'H', number), (4, 'B', 30), (5, 'B', 70),
                             (12, 'I', start), (20, 'B', 21)]),
               *[record(0x11 + i) for i in range(3)],
               record(0x14, [(16, 'B', 0x0A)]),
               record(0x15, [(23, 'H', 10000)]),
               *[record(0x16 + i) for i in range(2)]]
    samples = [record(0x01, [(1, 'H', d), (8, 'B', 21), (14, 'B', 18)]) for d in depths]
    if tag:
        index, tag_type, heading = tag
        samples.insert(index, record(0x30, [(1, 'B', 0x26), (2, 'I', start + 10 * index),
                                            (6, 'B', tag_type), (7, 'I', heading)]))
    closing = [record(0x20, [(2, 'H', number), (4, 'H', max(depths)), (6, 'B', seconds >> 16),
                             (7, 'H', seconds & 0xFFFF), (12, 'I', start + seconds)]),
               *[record(0x21 + i) for i in range(7)]]
    return b''.join(opening + samples + closing), seconds

dives = [(1, 1780304400, [0, 52, 118, 181, 176, 120, 64, 30, 0], None),
         (2, 1780318800, [0, 85, 214, 305, 290, 190, 95, 31, 0], (4, 1, 270)),
         (3, 1780390800, [0, 40, 96, 102, 70, 30, 0], None)]
manifest, logs, address = b'', b'', 0x600
for number, start, depths, tag in dives:
    log, seconds = dive(number, start, depths, tag)
    manifest += record(0xA5, [(1, 'B', 0xA5), (2, 'H', number), (4, 'I', start),
                              (8, 'I', start + seconds), (12, 'I', seconds),
                              (16, 'H', max(depths)), (18, 'H', number), (20, 'I', address),
                              (24, 'I', address + len(log) - 8 * 32), (29, 'B', 18), (31, 'B', 2)])
    logs += log
    address += len(log)
manifest += b'\xff' * (1536 - len(manifest))
with open('DiveComputerImage.bin', 'wb') as f:
    f.write(manifest + logs)
