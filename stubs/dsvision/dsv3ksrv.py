#!/usr/bin/env python3
"""Stands in for the DSVision video/audio distribution matrix's SOAP service (urn:dsv3k) that
MinicomController drives through the dsv3ksrv proxy: create, getlistofconnecteddevices,
setvideo and setaudio, on http://localhost:8081. It is started with the devices connected to
the matrix, as PATH=TYPE (TYPE a cDevType name, e.g. L1R02=cDevTypeRemoteDualL); it prints
every call and each receiver's video/audio state and switches nothing.

    python3 stubs/dsvision/dsv3ksrv.py [--port 8081] L1R01=cDevTypeRemoteS L1R02=cDevTypeRemoteDualL
"""
import argparse
import itertools
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.etree import ElementTree
from xml.sax.saxutils import escape

NS = "urn:dsv3k"
SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
DUAL = ("cDevTypeRemoteDualS", "cDevTypeRemoteDualL")
# MinicomController's ErrorCode values
INVALID_SESSION = 17
INVALID_ADDRESS = 20


class Matrix:
    def __init__(self, devices):
        self.devices = devices            # [(path, type)]
        self.sessions = {}                # session -> port name
        self.state = {}                   # receiver address -> {"video": bool, "audio": bool}
        self.counter = itertools.count(1)

    def addresses(self):
        # a dual-cascade unit is reached as PATH:1 and PATH:2, one per remote behind it
        for path, dev_type in self.devices:
            if dev_type in DUAL:
                yield path + ":1"
                yield path + ":2"
            else:
                yield path

    def create(self, args):
        session = "%s-%d" % (args["portName"], next(self.counter))
        self.sessions[session] = args["portName"]
        return escape(session)

    def getlistofconnecteddevices(self, args):
        self.check(args["session"])
        return "".join("<devAddress><devType>%s</devType><pathToDev>%s</pathToDev></devAddress>"
                       % (escape(t), escape(p)) for p, t in self.devices)

    def setvideo(self, args):
        return self.switch("video", args)

    def setaudio(self, args):
        return self.switch("audio", args)

    def switch(self, what, args):
        self.check(args["session"])
        path = args["address"]
        if path not in self.addresses():
            return str(INVALID_ADDRESS)
        receiver = self.state.setdefault(path, {"video": False, "audio": False})
        receiver[what] = args["on"] == "true"
        print("receiver %s: video %s, audio %s" % (path, "on" if receiver["video"] else "off",
                                                   "on" if receiver["audio"] else "off"), flush=True)
        return "0"

    def check(self, session):
        if session not in self.sessions:
            raise LookupError("invalid session %s (error %d)" % (session, INVALID_SESSION))


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s'
            '</soap:Body></soap:Envelope>' % (SOAP, body)).encode("utf-8")


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    matrix = None

    def do_POST(self):
        data = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        call = ElementTree.fromstring(data).find("{%s}Body" % SOAP)[0]
        method = call.tag.split("}")[-1]
        args = {child.tag.split("}")[-1]: child for child in call}
        shown = {name: (element.findtext("{%s}pathToDev" % NS) if name == "address" else element.text)
                 for name, element in args.items()}
        print(method, " ".join("%s=%s" % item for item in shown.items()), flush=True)
        try:
            if method not in ("create", "getlistofconnecteddevices", "setvideo", "setaudio"):
                raise LookupError("unknown method " + method)
            result = getattr(self.matrix, method)(shown)
            body = '<%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse>' % (
                method, NS, method, result, method, method)
            self.reply(200, envelope(body))
        except LookupError as error:
            print("fault: %s" % error, flush=True)
            self.reply(500, envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s"
                                     "</faultstring></soap:Fault>" % escape(str(error))))

    def reply(self, status, payload):
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def log_message(self, format, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8081)
    parser.add_argument("devices", nargs="*", metavar="PATH=TYPE")
    options = parser.parse_args()
    Handler.matrix = Matrix([tuple(d.split("=", 1)) for d in options.devices])
    server = ThreadingHTTPServer(("127.0.0.1", options.port), Handler)
    print("dsv3ksrv listening on 127.0.0.1:%d with %d device(s)" % (options.port, len(options.devices)), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    sys.exit(main())
