#!/usr/bin/env python3
"""Stand-in for the media player's message port: the sign controller sends it RestartPlaylist /
RestartPlayerControl, one TCP connection a message, the message as a line of text.
Listens on 127.0.0.1:5050 (or the port given) and prints each message; changes nothing.

usage: listener.py [PORT]
"""
import socket
import sys


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 5050
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", port))
    server.listen(5)
    print("media player stand-in listening on 127.0.0.1:%d" % port, flush=True)
    try:
        while True:
            connection, _ = server.accept()
            with connection:
                data = b""
                while True:
                    chunk = connection.recv(1024)
                    if not chunk:
                        break
                    data += chunk
            for line in data.decode("ascii", "replace").splitlines():
                print(line, flush=True)
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
