#!/usr/bin/env python3
"""Writes the preset desktop layouts that DynamicPanelView loads, in the bytes the DynamicPanels
stand-in saves: panel count (int32); per panel x, y, width, height (float32, canvas centre at 0,0,
1920x1080), active tab (int32), tab count (int32) and the tab ids (length-prefixed UTF-8). The ids
are the desktop views' tabs (DesktopUIInitialize.TabIds)."""
import struct

LAYOUTS = {
    "TordefenDesktop": [((-660, 0, 600, 1080), ["DiveList", "Statistics"]),
                        ((300, 270, 1320, 540), ["DiveGraph"]),
                        ((300, -270, 1320, 540), ["Summary", "Environment", "Gases", "Gear", "Problems", "Computer"])],
    "TordefenCloud": [((-480, 0, 960, 1080), ["DiveList", "Statistics"]),
                      ((480, 0, 960, 1080), ["Summary", "DiveGraph", "Environment", "Gases", "Gear", "Problems", "Computer"])],
    "Casey": [((-660, 0, 600, 1080), ["DiveList"]),
              ((300, 270, 1320, 540), ["DiveGraph"]),
              ((-60, -270, 720, 540), ["Summary", "Environment", "Problems"]),
              ((660, -270, 600, 540), ["Gases", "Gear", "Computer", "Statistics"])],
    "FullScreen": [((0, 0, 1920, 1080), ["DiveList", "DiveGraph", "Summary", "Environment", "Gases", "Gear",
                                         "Problems", "Computer", "Statistics"])],
}


def text(s):
    data = s.encode("utf-8")
    return bytes([len(data)]) + data  # ids are shorter than 128 bytes


for name, panels in LAYOUTS.items():
    out = struct.pack("<i", len(panels))
    for (x, y, w, h), tabs in panels:
        out += struct.pack("<ffffii", x, y, w, h, 0, len(tabs)) + b"".join(text(t) for t in tabs)
    with open(name + ".Layout", "wb") as f:
        f.write(out)
