#!/usr/bin/env python3
# Stand-in for the vendor's web services that these machines lack: the update manifest and the
# installer download, the firmware manifest and firmware images, the splash boot page
# (https://vendor.example/pdm-boot/) and the bug-report upload (bugreport_upload.php).
# It serves the files under site/ as they are (GET and HEAD) and stores each bug-report upload
# (the multipart form of src/MelneTor/Support/BugReportHttpSender.cs: a "metadata" JSON part and a
# "bundle" ZIP part) in a folder of its own under the upload folder, answering {"ticketId": ...}.
#
# Usage: python3 webservices.py PORT [UPLOAD_FOLDER]   (listens on 127.0.0.1 only)
import email.parser
import email.policy
import http.server
import json
import os
import sys
import time

HERE = os.path.dirname(os.path.abspath(__file__))
SITE = os.path.join(HERE, "site")
UPLOAD_PATH = "/bugreport/bugreport_upload.php"


class Handler(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=SITE, **kwargs)

    def do_POST(self):
        if self.path.split("?")[0] != UPLOAD_PATH:
            self.send_error(404, "No upload here")
            return
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        # The e-mail parser reads a multipart body once it has the request's Content-Type header.
        head = b"Content-Type: " + self.headers.get("Content-Type", "").encode() + b"\r\n\r\n"
        form = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(head + body)
        parts = {p.get_param("name", header="content-disposition"): p
                 for p in form.iter_parts()} if form.is_multipart() else {}
        if "metadata" not in parts or "bundle" not in parts:
            self.answer(400, {"error": "expected the form fields 'metadata' and 'bundle'"})
            return

        ticket = time.strftime("BR-%Y%m%d-%H%M%S-") + str(len(os.listdir(self.server.uploads)) + 1)
        folder = os.path.join(self.server.uploads, ticket)
        os.makedirs(folder)
        with open(os.path.join(folder, "metadata.json"), "wb") as f:
            f.write(parts["metadata"].get_payload(decode=True))
        name = os.path.basename(parts["bundle"].get_filename() or "bundle.zip")
        with open(os.path.join(folder, name), "wb") as f:
            f.write(parts["bundle"].get_payload(decode=True))
        self.log_message("stored bug report %s (%s)", ticket, name)
        self.answer(200, {"ticketId": ticket})

    def answer(self, status, obj):
        data = json.dumps(obj).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    port = int(sys.argv[1])
    server = http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler)
    server.uploads = os.path.abspath(sys.argv[2] if len(sys.argv) > 2 else os.path.join(HERE, "uploads"))
    os.makedirs(server.uploads, exist_ok=True)
    print(f"Web services stand-in on http://127.0.0.1:{port}/ serving {SITE}, uploads to {server.uploads}",
          flush=True)
    server.serve_forever()
