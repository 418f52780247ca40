# Writes the blank placeholder art the editor loads by pack URI (the first commit holds no image files):
# src/Resources/ico_<tool>_17x17@2x.png and ico_<tool>_selected_17x17@2x.png (34x34, transparent) for the
# 8 tools (ToolStyleInfo: the lower-cased ToolKey, "blur" for the Filter tool), and src/Resources/cur_grab.cur
# (32x32, transparent, hot spot in the middle; AnnotateMainView). Run: python3 placeholders.py
import os, struct, zlib

out = os.path.join(os.path.dirname(os.path.abspath(__file__)), "src", "Resources")
os.makedirs(out, exist_ok=True)

def png(size):
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF)
    raw = b"".join(b"\0" + b"\0" * (size * 4) for _ in range(size))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", size, size, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))

def cur(size, hot):
    dib = struct.pack("<IiiHHIIiiII", 40, size, size * 2, 1, 32, 0, 0, 0, 0, 0, 0)
    dib += b"\0" * (size * size * 4) + b"\xff" * (size * size // 8)
    return struct.pack("<HHH", 0, 2, 1) + struct.pack("<BBBBHHII", size, size, 0, 0, hot, hot, len(dib), 22) + dib

for tool in ["arrow", "line", "rectangle", "circle", "text", "brush", "blur", "crop"]:
    for name in ["ico_%s_17x17@2x.png", "ico_%s_selected_17x17@2x.png"]:
        with open(os.path.join(out, name % tool), "wb") as f:
            f.write(png(34))
with open(os.path.join(out, "cur_grab.cur"), "wb") as f:
    f.write(cur(32, 16))
