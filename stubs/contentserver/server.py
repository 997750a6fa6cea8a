#!/usr/bin/env python3
"""Stand-in for the content server the sign controller talks to (DravevoWebServer / HttpClient).

Serves the files a run puts in FOLDER and records what it receives; nothing else.
  GET/POST /<path>?<query>  answers FOLDER/<path>?<query> if that file exists, else FOLDER/<path>,
                            else 404 (e.g. FOLDER/getscheduledlayoutbyid.asp?id=7, FOLDER/bootup.asp,
                            FOLDER/media/<name>, FOLDER/widgets/<codebase>/widget.xml,
                            FOLDER/testconnection.asp holding 1, FOLDER/player.sl/registerplayer).
  Every answer carries a Date header (the controller takes the server time from testconnection.asp).
  Every request is appended to FOLDER/received/requests.log as "METHOD /path?query"; the body of a
  POST (uploadsysteminfo.asp XML, logfileupload.asp multipart, registerplayer XML) is stored as
  FOLDER/received/<n>-<last path part>.

usage: server.py PORT FOLDER
"""
import os
import sys
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

FOLDER = None
LOCK = threading.Lock()
COUNT = [0]


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, body):
        received = os.path.join(FOLDER, "received")
        with LOCK:
            COUNT[0] += 1
            number = COUNT[0]
            os.makedirs(received, exist_ok=True)
            with open(os.path.join(received, "requests.log"), "a") as log:
                log.write("%s %s\n" % (self.command, self.path))
            if body is not None:
                leaf = urllib.parse.urlsplit(self.path).path.rstrip("/").split("/")[-1] or "root"
                with open(os.path.join(received, "%d-%s" % (number, leaf)), "wb") as stored:
                    stored.write(body)

        parts = urllib.parse.urlsplit(self.path)
        path = os.path.normpath(urllib.parse.unquote(parts.path).lstrip("/"))
        candidates = [path + "?" + urllib.parse.unquote(parts.query), path] if parts.query else [path]
        for candidate in candidates:
            full = os.path.join(FOLDER, candidate)
            if not path.startswith("..") and os.path.isfile(full):
                with open(full, "rb") as served:
                    data = served.read()
                self.send_response(200)
                break
        else:
            data = b"not found"
            self.send_response(404)
        self.send_header("Content-Length", str(len(data)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        self.answer(None)

    def do_POST(self):
        length = int(self.headers.get("Content-Length", "0"))
        self.answer(self.rfile.read(length))

    def log_message(self, format, *args):
        sys.stdout.write("%s\n" % (format % args))
        sys.stdout.flush()


def main():
    global FOLDER
    if len(sys.argv) != 3:
        sys.exit(__doc__)
    FOLDER = os.path.abspath(sys.argv[2])
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("content server stand-in on 127.0.0.1:%d serving %s" % (server.server_port, FOLDER), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
