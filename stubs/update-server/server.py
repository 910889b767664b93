#!/usr/bin/env python3
"""Stand-in for the program's update server, which can't be had here: a small HTTP server on
port 80 that answers what Updater asks for one latest version.

    python3 server.py <latest version> <automatic download allowed: 1 or 0> <installer file>

It serves the probe file (/p.txt), the version script (/update.php, "1" or "0" with dl=1),
the product page with "Current Version: <version></b>", and the installer file at both download
addresses for that version only (404 otherwise). Answers are gzip-compressed when accepted.
"""
import gzip
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

version, download_allowed, installer = sys.argv[1], sys.argv[2], sys.argv[3]
setup_name = "Alternative-Flash-Player-Auto-Updater-" + version + "-Setup.exe"


class Handler(BaseHTTPRequestHandler):
    def answer(self):
        url = urlsplit(self.path)
        if url.path == "/p.txt":
            body = b""
        elif url.path == "/update.php":
            body = (download_allowed if "dl" in parse_qs(url.query) else version).encode()
        elif url.path == "/portfolio/alternative-flash-player-auto-updater/":
            body = ("<html><body><b>Current Version: " + version + "</b></body></html>").encode()
        elif url.path in ("/downloads/flash-updater/" + setup_name, "/flash-updater/" + setup_name):
            with open(installer, "rb") as f:
                body = f.read()
        else:
            self.send_error(404)
            return None
        self.send_response(200)
        if "gzip" in self.headers.get("Accept-Encoding", ""):
            body = gzip.compress(body)
            self.send_header("Content-Encoding", "gzip")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        return body

    def do_HEAD(self):
        self.answer()

    def do_GET(self):
        body = self.answer()
        if body:
            self.wfile.write(body)


ThreadingHTTPServer(("", 80), Handler).serve_forever()
