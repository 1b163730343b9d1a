#!/usr/bin/env python3
# Stand-in for the vendor's firmware build: writes the firmware images that the web services
# stand-in serves (site/firmware/*.mefw), laid out as src/Models/Firmware/FWImageFile.cs reads them:
# "MEFW", UInt32 offset of the info block, the DEF bytes (none here), the info block (length-prefixed
# product, model, definition version and firmware version, as FWImageFile passes them to
# DeviceInformationModel; UInt16-prefixed comments), eight blank bytes, then the regions ("FW", UInt32 address, UInt32 length, last flag, three blank bytes, UInt16 Fletcher-16 of
# the data, the data).
# Usage: python3 make_firmware.py   (rewrites the images listed below)
import os
import struct

HERE = os.path.dirname(os.path.abspath(__file__))
# product, model, definition version (an integer, as the device stand-in reports it), firmware version
IMAGES = [("APEX-PDM", "APEX", 2, "1.1"), ("APEX-PDM", "APEX", 2, "1.2")]


def fletcher16(data):
    a = b = 0
    for byte in data:
        a = (a + byte) % 255
        b = (b + a) % 255
    return (b << 8) | a


def region(address, data, last):
    return b"FW" + struct.pack("<IIB3xH", address, len(data), 1 if last else 0, fletcher16(data)) + data


def image(product, model, definition, version):
    text = lambda s: bytes([len(s)]) + s.encode("ascii")
    comments = f"Stand-in firmware image {product} {model} v{version}"
    info = text(product) + text(model) + text(str(definition)) + text(version) \
        + struct.pack("<H", len(comments)) + comments.encode("ascii") + bytes(8)
    # Two regions of flash: a vector table page and a code page that ends the image.
    code = (f"{product} {model} firmware {version} ".encode("ascii") * 64)[:1024]
    regions = region(0x08000000, bytes(range(256)), False) + region(0x08004000, code, True)
    return b"MEFW" + struct.pack("<I", 8) + info + regions


if __name__ == "__main__":
    for product, model, definition, version in IMAGES:
        path = os.path.join(HERE, "site", "firmware", f"{product}_{model}_v{version}.mefw")
        with open(path, "wb") as f:
            f.write(image(product, model, definition, version))
        print(path)
