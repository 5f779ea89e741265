#!/usr/bin/env python3
"""Stand-in for the sites that MyWatinSample visits: an HTTP proxy on 127.0.0.1 that answers each
request from stubs/sites/<host><path>, as text/html. Start it with a port (0, the default, picks a
free one); it prints the port it listens on, and the sample reaches it by http_proxy."""
import http.server, os, sys, urllib.parse

SITES = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'sites')


class SiteHandler(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=SITES, **kwargs)

    def translate_path(self, path):
        url = urllib.parse.urlsplit(path)
        return super().translate_path('/' + url.netloc + url.path)

    def guess_type(self, path):
        return 'text/html'


server = http.server.ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 0), SiteHandler)
print('Stand-in sites listening on port', server.server_address[1], flush=True)
server.serve_forever()
