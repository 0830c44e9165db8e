#!/usr/bin/env python3
"""Writes the preset PDF templates (StreamingAssets/PdfTemplates/Tordefen*.pdf): one page with a
labelled form field for each text DiveLogPrintingModelFactory fills, a multi-line dive_notes field
and a dive_plot button field that the printer draws the dive's graph into."""
import os

FIELDS = """dive_number date time location site buddy mode model serial_number apparatus dress tank_size
weight min_temp max_temp avg_temp air_temp surface_pressure visibility weather platform environment
conditions oc_gases cc_gases tank1_start_pressure tank1_end_pressure tank1_average_sac
tank2_start_pressure tank2_end_pressure tank2_average_sac thermal_comfort workload problems
equipment_malfunction any_symptoms exposure_to_altitude firmware_version log_version battery_type
battery_v_start battery_v_end sample_rate recorded_units salinity_settings deco_model conservatism
cns_start cns_end end_surface_gf daylight_savings timezone_offset""".split()
MM = 72 / 25.4
PAGES = {"TordefenLetter": (612, 792), "TordefenA4": (595.28, 841.89),
         "TordefenPersonal": (96 * MM, 172 * MM), "TordefenBinder": (118 * MM, 188 * MM)}


def template(width, height):
    margin = width * 0.06
    top = height - margin
    content, widgets = [], []

    def label(x, y, size, text):
        content.append("BT /F1 %.2f Tf %.2f %.2f Td (%s) Tj ET" % (size, x, y, text))

    def field(name, x1, y1, x2, y2, extra):
        content.append("0.8 G 0.5 w %.2f %.2f %.2f %.2f re S" % (x1, y1, x2 - x1, y2 - y1))
        widgets.append("<< /Type /Annot /Subtype /Widget /F 4 /T (%s) /Rect [%.2f %.2f %.2f %.2f] %s /P 3 0 R >>"
                       % (name, x1, y1, x2, y2, extra))

    title = height * 0.025
    label(margin, top - title, title, "Dive Log")
    top -= title * 1.6
    plot = height * 0.26
    field("dive_plot", margin, top - plot, width - margin, top, "/FT /Btn /Ff 65536")
    top -= plot + height * 0.01
    notes = height * 0.12
    row = (top - margin - notes) / ((len(FIELDS) + 1) // 2 + 1)
    column = (width - 2 * margin) / 2
    for i, name in enumerate(FIELDS):
        x = margin + (i % 2) * column
        y = top - (i // 2 + 1) * row
        label(x, y + row * 0.3, row * 0.45, name.replace("_", " ").capitalize())
        field(name, x + column * 0.42, y + row * 0.08, x + column * 0.97, y + row * 0.92, "/FT /Tx /DA (/Helv 0 Tf 0 g)")
    label(margin, margin + notes + row * 0.3, row * 0.45, "Dive notes")
    field("dive_notes", margin, margin, width - margin, margin + notes, "/FT /Tx /Ff 4096 /DA (/Helv 0 Tf 0 g)")

    stream = "\n".join(["0 g"] + [c if c.startswith("BT") else "q " + c + " Q" for c in content])
    first = 6
    refs = " ".join("%d 0 R" % (first + i) for i in range(len(widgets)))
    objects = [
        "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [%s] /NeedAppearances true "
        "/DA (/Helv 0 Tf 0 g) /DR << /Font << /Helv 4 0 R >> >> >> >>" % refs,
        "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
        "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 %.2f %.2f] /Resources << /Font << /F1 4 0 R >> >> "
        "/Contents 5 0 R /Annots [%s] >>" % (width, height, refs),
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
        "<< /Length %d >>\nstream\n%s\nendstream" % (len(stream), stream),
    ] + widgets
    out, offsets = b"%PDF-1.4\n", []
    for number, body in enumerate(objects, 1):
        offsets.append(len(out))
        out += ("%d 0 obj\n%s\nendobj\n" % (number, body)).encode("latin-1")
    xref = len(out)
    out += ("xref\n0 %d\n0000000000 65535 f \n" % (len(objects) + 1)).encode()
    out += "".join("%010d 00000 n \n" % o for o in offsets).encode()
    out += ("trailer\n<< /Size %d /Root 1 0 R >>\nstartxref\n%d\n%%%%EOF\n" % (len(objects) + 1, xref)).encode()
    return out


folder = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Assets", "StreamingAssets", "PdfTemplates")
for name, (w, h) in PAGES.items():
    with open(os.path.join(folder, name + ".pdf"), "wb") as f:
        f.write(template(w, h))
