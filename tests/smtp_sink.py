#!/usr/bin/python3
# Local SMTP sink for tests (Debian python3-aiosmtpd): listens on 127.0.0.1:PORT and saves each
# message it receives, decoded, to its own numbered folder under FOLDER: message.txt (sender,
# recipients, subject, a blank line, the plain body) and each attachment under its file name.
# Usage: smtp_sink.py PORT FOLDER   (prints "ready" once it listens)
import email
import email.policy
import os
import sys
import threading

from aiosmtpd.controller import Controller


class SaveHandler:
    def __init__(self, folder):
        self.folder = folder
        self.count = 0

    async def handle_DATA(self, server, session, envelope):
        self.count += 1
        target = os.path.join(self.folder, str(self.count))
        os.makedirs(target)
        message = email.message_from_bytes(envelope.content, policy=email.policy.default)
        for part in message.iter_attachments():
            with open(os.path.join(target, part.get_filename()), "wb") as f:
                f.write(part.get_payload(decode=True))
        body = message.get_body(("plain",))
        text = "From: %s\nTo: %s\nSubject: %s\n\n%s" % (
            envelope.mail_from, ", ".join(envelope.rcpt_tos), message["subject"], body.get_content() if body else "")
        # Written last under its final name, so a reader never sees half a message.
        with open(os.path.join(target, "message.tmp"), "w") as f:
            f.write(text)
        os.rename(os.path.join(target, "message.tmp"), os.path.join(target, "message.txt"))
        return "250 Message accepted for delivery"


controller = Controller(SaveHandler(sys.argv[2]), hostname="127.0.0.1", port=int(sys.argv[1]))
controller.start()
print("ready", flush=True)
threading.Event().wait()
