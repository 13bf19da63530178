#!/usr/bin/env python3
"""Stand-in for the outside web servers the program calls (no internet here).

An HTTP proxy on 127.0.0.1:PROXY_PORT: CONNECT host:443 is answered with TLS for that host, signed by a CA
made at start and written to CA_FILE. Each address the program calls is answered by a route below, computed
from the data files in stubs/data. Also serves TLS directly on 127.0.0.1:443 (a DoH server's proxy IP).
"""
import datetime, json, os, socket, ssl, sys, tempfile, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs
from cryptography import x509
from cryptography.hazmat.primitives import hashes, serialization
from cryptography.hazmat.primitives.asymmetric import ec
from cryptography.x509.oid import NameOID

HERE = os.path.dirname(os.path.abspath(__file__))
PROXY_PORT = int(os.environ.get("PROXY_PORT", "8877"))
CA_FILE = os.environ.get("CA_FILE", os.path.join(HERE, "ca.pem"))


def data(name):
    with open(os.path.join(HERE, "data", name), encoding="utf-8") as f:
        return json.load(f)


def make_cert(name, issuer_key=None, issuer=None):
    key = ec.generate_private_key(ec.SECP256R1())
    subject = x509.Name([x509.NameAttribute(NameOID.COMMON_NAME, name)])
    now = datetime.datetime.now(datetime.timezone.utc)
    builder = (x509.CertificateBuilder().subject_name(subject).issuer_name(issuer or subject)
               .public_key(key.public_key()).serial_number(x509.random_serial_number())
               .not_valid_before(now - datetime.timedelta(days=1)).not_valid_after(now + datetime.timedelta(days=30)))
    if issuer is None:
        builder = builder.add_extension(x509.BasicConstraints(ca=True, path_length=None), critical=True)
        builder = builder.add_extension(x509.KeyUsage(False, False, False, False, False, True, True, False, False), critical=True)
        builder = builder.add_extension(x509.SubjectKeyIdentifier.from_public_key(key.public_key()), critical=False)
    else:
        builder = builder.add_extension(x509.SubjectAlternativeName([x509.DNSName(name)]), critical=False)
    return key, builder.sign(issuer_key or key, hashes.SHA256())


CA_KEY, CA_CERT = make_cert("Stand-in Test CA")
with open(CA_FILE, "wb") as f:
    f.write(CA_CERT.public_bytes(serialization.Encoding.PEM))
CONTEXTS, LOCK = {}, threading.Lock()


def context_for(host):
    with LOCK:
        if host not in CONTEXTS:
            key, cert = make_cert(host, CA_KEY, CA_CERT.subject)
            with tempfile.NamedTemporaryFile("wb", suffix=".pem", delete=False) as f:
                f.write(cert.public_bytes(serialization.Encoding.PEM))
                f.write(key.private_bytes(serialization.Encoding.PEM, serialization.PrivateFormat.PKCS8,
                                          serialization.NoEncryption()))
            ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
            ctx.load_cert_chain(f.name)
            os.unlink(f.name)
            ctx.sni_callback = lambda sock, name, _: setattr(sock, "context", context_for(name)) if name else None
            CONTEXTS[host] = ctx
        return CONTEXTS[host]


ROUTES = {}  # host -> function(handler, path, query) -> (status, content type, body bytes)


def route(*hosts):
    def register(fn):
        for h in hosts:
            ROUTES[h] = fn
        return fn
    return register


def as_json(value, status=200):
    return status, "application/json", json.dumps(value).encode()


@route("api.github.com")
def github(h, path, query):
    if path != "/repos/dortalio/XboxDownload/releases/latest":
        return as_json({"message": "Not Found"}, 404)
    newest = max((r for r in data("releases.json") if not r["prerelease"]), key=lambda r: r["published_at"])
    return as_json(dict(newest, html_url="https://github.com/dortalio/XboxDownload/releases/tag/" + newest["tag_name"]))


def catalog_product(p, region):
    """A display-catalog product with its list price in the market's currency, or None where it is not sold."""
    if region in p["not_sold"]:
        return None
    currency = dict(pair.split(":") for pair in data("catalog.json")["currency"].split())[region]
    price = round(p["usd"] * data("rates.json")[currency], 2)
    return {"ProductId": p["id"], "LocalizedProperties": [{"ProductTitle": p["title"]}],
            "DisplaySkuAvailabilities": [{"Availabilities": [{"OrderManagementData": {
                "Price": {"ListPrice": price, "CurrencyCode": currency}}}]}]}


@route("displaycatalog.mp.microsoft.com")
def display_catalog(h, path, query):
    products, region = data("catalog.json")["products"], query["market"][0].upper()
    if path.endswith("/autosuggest"):
        text = query["query"][0].lower()
        found = [{"ProductId": p["id"], "Title": p["title"], "Type": "Game",
                  "Icon": "//store-images.s-microsoft.com/image/apps." + p["id"]}
                 for p in products if text in p["title"].lower() and region not in p["not_sold"]]
        return as_json({"Results": [{"ProductFamilyName": "Games", "Products": found}] if found else [],
                        "TotalResultCount": len(found)})
    if path.endswith("/products/lookup"):
        wanted = {p["id"] for p in products if p["legacy"] == query["value"][0].lower()}
    else:
        wanted = set(query["bigIds"][0].upper().split(","))
    found = [catalog_product(p, region) for p in products if p["id"] in wanted]
    return as_json({"Products": [p for p in found if p]})


@route("store-images.s-microsoft.com")
def icon(h, path, query):
    """A small PNG in a colour computed from the product ID."""
    import struct, zlib
    rgb = zlib.crc32(path.encode()).to_bytes(4, "big")[:3]
    raw = b"".join(b"\0" + rgb * 16 for _ in range(16))
    chunk = lambda t, d: struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d))
    png = (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", 16, 16, 8, 2, 0, 0, 0))
           + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))
    return 200, "image/png", png


@route("open.er-api.com")
def exchange_rates(h, path, query):
    rates, base = data("rates.json"), path.rsplit("/", 1)[-1].upper()
    if base not in rates:
        return as_json({"result": "error", "error-type": "unsupported-code"}, 404)
    return as_json({"result": "success", "base_code": base, "rates": {c: r / rates[base] for c, r in rates.items()}})


def package_header(p):
    """The first 4 KiB of an Xbox package (XVD header) built from a packages.json entry."""
    import struct, uuid
    created = datetime.datetime.fromisoformat(p["created"]).replace(tzinfo=datetime.timezone.utc)
    filetime = int((created - datetime.datetime(1601, 1, 1, tzinfo=datetime.timezone.utc)).total_seconds() * 10 ** 7)
    header = bytearray(4096)
    header[0x200:0x208] = b"msft-xvd"
    struct.pack_into("<qQ", header, 0x210, filetime, p["drive_size"])
    for offset, key in ((0x220, "content_id"), (0x39C, "product_id"), (0x3AC, "build_id")):
        header[offset:offset + 16] = uuid.UUID(p[key]).bytes_le
    struct.pack_into("<4H", header, 0x3BC, *p["version"])
    return bytes(header)


@route("assets1.xboxlive.com", "assets2.xboxlive.com")
def package(h, path, query):
    """Packages by file name, with Range support; the bytes after the header read as zeros."""
    p = data("packages.json").get(path.rsplit("/", 1)[-1])
    if p is None:
        return 404, "text/plain", b"not found"
    header, size = package_header(p), p["drive_size"]
    first, _, last = h.headers.get("Range", "bytes=0-4095")[6:].partition("-")
    first, last = int(first), min(int(last or size - 1), size - 1, int(first) + (1 << 20))
    body = (header[first:last + 1] + bytes(max(0, last + 1 - max(first, len(header)))))[:last + 1 - first]
    return 206, "application/octet-stream", body, {"Content-Range": f"bytes {first}-{last}/{size}"}


@route("cloudflare-dns.com", "security.cloudflare-dns.com", "dns.google", "dns.quad9.net", "dns.alidns.com", "doh.pub")
def doh(h, path, query):
    """DNS over HTTPS (RFC 8484), A and AAAA answered from zone.json, NXDOMAIN for other names."""
    import base64, ipaddress, struct
    msg = base64.urlsafe_b64decode(query["dns"][0] + "=" * (-len(query["dns"][0]) % 4)) if "dns" in query else h.body
    i, labels = 12, []
    while msg[i]:
        labels.append(msg[i + 1:i + 1 + msg[i]].decode())
        i += msg[i] + 1
    qtype, zone = int.from_bytes(msg[i + 1:i + 3], "big"), data("zone.json")
    name = ".".join(labels).lower()
    found = [ipaddress.ip_address(a).packed for a in zone.get(name, [])]
    found = [a for a in found if len(a) == (16 if qtype == 28 else 4)]
    head = msg[:2] + bytes([0x81, 0x80 | (0 if name in zone else 3)]) + struct.pack(">HHHH", 1, len(found), 0, 0)
    answers = b"".join(b"\xc0\x0c" + struct.pack(">HHIH", qtype, 1, 60, len(a)) + a for a in found)
    return 200, "application/dns-message", head + msg[12:i + 5] + answers


@route("rules.example")
def cealing_host(h, path, query):
    """The Cealing-Host rule list: an array of [domains, SNI, IP] from the records of cealing-host.json."""
    if path != "/Cealing-Host/Cealing-Host.json":
        return 404, "text/plain", b"not found"
    return as_json([[r["domains"], r["sni"], r["ip"]] for r in data("cealing-host.json")])


@route("ip-api.com")
def ip_location(h, path, query):
    """The place of an address, from the ranges of iplocation.json."""
    import ipaddress
    ip = ipaddress.ip_address(path.rsplit("/", 1)[-1])
    for r in data("iplocation.json"):
        first, last = ipaddress.ip_address(r["from"]), ipaddress.ip_address(r["to"])
        if first.version == ip.version and first <= ip <= last:
            return as_json(dict({k: v for k, v in r.items() if k not in ("from", "to")}, status="success", query=str(ip)))
    return as_json({"status": "fail", "message": "reserved range", "query": str(ip)})


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        sys.stderr.write("stand-in: " + (fmt % args) + "\n")

    def do_CONNECT(self):
        host = self.path.rsplit(":", 1)[0]
        self.send_response(200, "Connection established")
        self.end_headers()
        try:
            tls = context_for(host).wrap_socket(self.connection, server_side=True)
        except (ssl.SSLError, OSError):
            self.close_connection = True
            return
        Handler(tls, self.client_address, self.server)
        self.close_connection = True

    def answer(self):
        url = urlsplit(self.path)
        host = (url.hostname or self.headers.get("Host", "")).split(":")[0]
        length = int(self.headers.get("Content-Length") or 0)
        self.body = self.rfile.read(length) if length else b""
        fn = ROUTES.get(host)
        try:
            status, ctype, body, *extra = fn(self, url.path, parse_qs(url.query)) if fn else (502, "text/plain", b"no route")
        except Exception as e:  # an answer the data cannot give
            status, ctype, body, extra = 500, "text/plain", repr(e).encode(), []
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        for name, value in (extra[0] if extra else {}).items():
            self.send_header(name, value)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    do_GET = do_POST = do_HEAD = answer


def serve_direct_tls():
    """127.0.0.1:443: TLS named by SNI, for requests sent to a proxy IP instead of the server's name."""
    listener = socket.create_server(("127.0.0.1", 443))
    while True:
        conn, addr = listener.accept()

        def one(conn=conn, addr=addr):
            try:
                tls = context_for("localhost").wrap_socket(conn, server_side=True)
                Handler(tls, addr, None)
            except (ssl.SSLError, OSError):
                conn.close()
        threading.Thread(target=one, daemon=True).start()


if __name__ == "__main__":
    threading.Thread(target=serve_direct_tls, daemon=True).start()
    server = ThreadingHTTPServer(("127.0.0.1", PROXY_PORT), Handler)
    print(f"stand-in: proxy on 127.0.0.1:{PROXY_PORT}, CA in {CA_FILE}", flush=True)
    server.serve_forever()
