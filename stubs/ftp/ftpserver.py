#!/usr/bin/python3
"""Stand-in for the teacher's FTP server: Debian's python3-pyftpdlib on 127.0.0.1:22221.

usage: ftpserver.py ROOT USER MACHINE

USER and MACHINE are the student's login fields (CmdLogin.USER / MACHINE, e.g. "7번-홍길동"
and "3학년2반"). The client logs in as Base64(USER@MACHINE), and as the same name with
"@contents" and "@download", all with the password Base64(MACHINE) (Base64 with '-' and '_'
for '+' and '/'). All three users share ROOT, laid out as the client reads it: u/ (updates,
u/i.txt), s/s.txt (lock-screen text), f/s/ (files to the students), f/r/ (files from the
students) and the client's own folder, where the teacher's commands are dropped as entries.
"""
import base64
import os
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


def b64(text):
    return base64.b64encode(text.encode("utf-8")).decode("ascii").replace("+", "-").replace("/", "_")


def main():
    root, user, machine = sys.argv[1:4]
    folder = b64(user + "@" + machine)
    for d in ("u", "s", "f/s", "f/r", folder):
        os.makedirs(os.path.join(root, d), exist_ok=True)
    stxt = os.path.join(root, "s", "s.txt")
    if not os.path.exists(stxt):
        with open(stxt, "w", encoding="utf-8") as f:
            f.write("선생님을 보세요")
    authorizer = DummyAuthorizer()
    for suffix in ("", "@contents", "@download"):
        authorizer.add_user(folder + suffix, b64(machine), root, perm="elradfmwMT")
    handler = FTPHandler
    handler.authorizer = authorizer
    print("ftp on 127.0.0.1:22221, client folder", folder, flush=True)
    FTPServer(("127.0.0.1", 22221), handler).serve_forever()


if __name__ == "__main__":
    main()
