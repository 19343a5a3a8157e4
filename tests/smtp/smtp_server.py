#!/usr/bin/python3
# The SMTP server the tests and the README's runs send mail through: Debian's aiosmtpd with
# STARTTLS (certificate from make-cert.sh) and a login that accepts one user and password.
# Each message is saved in OUTDIR as a .txt file: its recipients, its subject and its decoded body.
# Usage: OPENSSL_CONF=tests/smtp/openssl.cnf /usr/bin/python3 tests/smtp/smtp_server.py PORT USER PASSWORD OUTDIR
import email
import email.policy
import os
import ssl
import sys
import threading
import uuid

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult, LoginPassword

PORT, USER, PASSWORD, OUTDIR = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
CERT = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'cert')


def authenticator(server, session, envelope, mechanism, auth_data):
    valid = isinstance(auth_data, LoginPassword) and auth_data.login.decode() == USER and auth_data.password.decode() == PASSWORD
    return AuthResult(success=valid, handled=False)


class SaveMessages:
    async def handle_DATA(self, server, session, envelope):
        message = email.message_from_bytes(envelope.content, policy=email.policy.default)
        path = os.path.join(OUTDIR, uuid.uuid4().hex + '.txt')
        with open(path + '.part', 'w') as f:
            f.write('To: %s\nSubject: %s\n\n%s' % (', '.join(envelope.rcpt_tos), message['Subject'],
                                                    message.get_body(('html', 'plain')).get_content()))
        os.rename(path + '.part', path)
        return '250 Message accepted'


tls = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
tls.load_cert_chain(os.path.join(CERT, 'localhost.pem'), os.path.join(CERT, 'localhost.key'))
os.makedirs(OUTDIR, exist_ok=True)
Controller(SaveMessages(), hostname='localhost', port=PORT, tls_context=tls, require_starttls=True,
           authenticator=authenticator, auth_require_tls=True).start()
print('SMTP server on localhost:%d' % PORT, flush=True)
threading.Event().wait()
