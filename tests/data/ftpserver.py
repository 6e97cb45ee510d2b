# Local FTP server for the upload tests: PORT HOME READ_LIMIT (bytes/s, 0 for none); user "user", password "secret".
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler, ThrottledDTPHandler
from pyftpdlib.servers import FTPServer
port, home, rate = int(sys.argv[1]), sys.argv[2], int(sys.argv[3])
a = DummyAuthorizer(); a.add_user("user", "secret", home, perm="elradfmw")
h = FTPHandler; h.authorizer = a
if rate:
    d = ThrottledDTPHandler; d.read_limit = rate; h.dtp_handler = d
FTPServer(("127.0.0.1", port), h).serve_forever()
