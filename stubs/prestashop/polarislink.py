#!/usr/bin/env python3
"""Stand-in for a PrestaShop shop's "polarislink" module, the server that Polaris LinkApi talks to
(index.php?fc=module&module=polarislink&controller=<action>, HTTP Basic user "linkapi", password = the shop's key).

    python3 polarislink.py DIR [--port N] [--zip] [--max-upload BYTES] [--version V] [--drop N]

DIR/shop.json is the shop: "key", "resync", "accept_photos", "taxes", "customers" and "orders" (each with "date_upd");
it is read at start and written back after every change. api_pullchanges answers the customers and orders changed since
the given date. Enqueued <import> jobs are kept in DIR/jobs/<id>.xml (unzipped) and applied to the shop: customers,
products and stocks. Photos are kept in DIR/photos/<id>, with their etag. --drop N closes the connection of the first N
data uploads (PUT) unanswered, as a network that fails for a moment. Prints "port N" once it listens on 127.0.0.1.
"""
import argparse, base64, datetime, gzip, hashlib, json, os, sys, threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape, quoteattr

args = argparse.ArgumentParser()
args.add_argument("dir")
args.add_argument("--port", type=int, default=0)
args.add_argument("--zip", action="store_true")
args.add_argument("--max-upload", type=int, default=4000000)
args.add_argument("--version", default="3.12.0")
args.add_argument("--drop", type=int, default=0)
args = args.parse_args()
lock = threading.Lock()
path = os.path.join(args.dir, "shop.json")
with open(path, encoding="utf-8") as f:
    shop = json.load(f)
for k, v in {"resync": 0, "accept_photos": 1, "taxes": [], "customers": [], "orders": [], "photos": {}, "jobs": {},
             "products": {}, "stocks": {}}.items():
    shop.setdefault(k, v)
os.makedirs(os.path.join(args.dir, "jobs"), exist_ok=True)
os.makedirs(os.path.join(args.dir, "photos"), exist_ok=True)


def save():
    with open(path, "w", encoding="utf-8") as f:
        json.dump(shop, f, indent=1, ensure_ascii=False)


def now():
    return datetime.datetime.utcnow().strftime("%Y-%m-%d %H:%M:%S")


def unzip(data):
    return gzip.decompress(data) if data[:2] == b"\x1f\x8b" else data


def element(name, value, attrs=""):
    """A <changes> element; an empty value is left out (LinkApi refuses empty numbers and dates)"""
    if value is None or value == "":
        return ""
    if isinstance(value, list):
        return "<%s>%s</%s>" % (name, "".join(element(name[:-1], v) for v in value), name)
    return "<%s%s>%s</%s>" % (name, attrs, escape(str(value)), name)


def customer_xml(c):
    return "<customer>%s</customer>" % "".join(element(k, c.get(k)) for k in
        ("firstname", "lastname", "title", "birthday", "gender", "optin", "notes", "mails"))


def order_xml(o):
    body = "".join(element(k, v) for k, v in o.items() if k not in ("id", "date_upd", "vouchers", "payments", "details"))
    body += "<vouchers>%s</vouchers>" % "".join("<voucher code=%s>%s</voucher>" % (quoteattr(v.get("code", "")), v["amount"])
                                               for v in o.get("vouchers", []))
    body += "<payments>%s</payments>" % "".join("<payment type=%s date=%s tid=%s devise=\"%s\">%s</payment>" % (
        quoteattr(p["type"]), quoteattr(p.get("date", o["date"])), quoteattr(p.get("tid", "")), p.get("devise", 0), p["amount"])
        for p in o.get("payments", []))
    body += "<details>%s</details>" % "".join("<product sku=%s ean13=%s>%s</product>" % (
        quoteattr(d.get("sku", "")), quoteattr(d.get("ean13", "")),
        "".join(element(k, v) for k, v in d.items() if k not in ("sku", "ean13"))) for d in o["details"])
    return "<order id=\"%s\">%s</order>" % (o["id"], body)


def apply_job(job_id):
    """Unzips an enqueued <import> and applies its customers, products and stocks to the shop"""
    data = unzip(base64.b64decode(shop["jobs"][job_id]["data"]))
    with open(os.path.join(args.dir, "jobs", job_id + ".xml"), "wb") as f:
        f.write(data)
    for e in ET.fromstring(data):
        if e.tag == "customer":
            shop["customers"] = [c for c in shop["customers"] if e.get("mail") not in c.get("mails", [])]
            if e.get("deleted") != "1":
                shop["customers"].append({"mails": [e.get("mail")], "firstname": e.findtext("firstname"),
                    "lastname": e.findtext("lastname"), "optin": int(e.findtext("optin") or 0), "date_upd": None})
        elif e.tag == "product":
            for a in e.iter("article"):
                if a.get("deleted") == "1":
                    shop["products"].pop(a.get("sku"), None)
                else:
                    shop["products"][a.get("sku")] = {"name": e.findtext("name"), "price": a.findtext("sp")}
        elif e.tag == "stock":
            shop["stocks"][e.get("sku")] = {w.get("code"): int(w.text) for w in e.findall("warehouse")}
    shop["jobs"][job_id]["done"] = True


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, code, body, headers=()):
        data = body if isinstance(body, bytes) else json.dumps(body).encode()
        self.send_response(code)
        for h in headers:
            self.send_header(*h)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        self.serve(b"")

    def do_PUT(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        with lock:
            args.drop -= 1
            if args.drop >= 0:
                self.close_connection = True
                return
        self.serve(body)

    def serve(self, body):
        url = urlsplit(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        if not url.path.endswith("/index.php") or q.get("fc") != "module" or q.get("module") != "polarislink":
            return self.answer(404, {"error": 404, "msg": "not found"})
        action = q.get("controller")
        if action == "api_version":
            return self.answer(200, {"api_enabled": True, "support_zip": args.zip, "version": args.version, "max_upload": args.max_upload})
        auth = self.headers.get("Authorization", "")
        if auth != "Basic " + base64.b64encode(("linkapi:" + shop["key"]).encode()).decode():
            return self.answer(401, {"error": 401, "msg": "authentification refusée"}, [("WWW-Authenticate", 'Basic realm="polarislink"')])
        with lock:
            resu = getattr(self, action, self.unknown)(q, body)
            save()
        self.answer(200, resu)

    def unknown(self, q, body):
        return {"error": 3, "msg": "action inconnue"}

    def api_info(self, q, body):
        if q.get("resync_ok") == "1":
            shop["resync"] = 0
        return {"resync": shop["resync"], "accept_photos": shop["accept_photos"], "Taxes": shop["taxes"]}

    def api_pullchanges(self, q, body):
        since = q.get("since", "")
        changed = lambda items: [i for i in items if i.get("date_upd") and i["date_upd"] > since]
        return ('<?xml version="1.0" encoding="utf-8"?>\n<changes date="%s">%s%s</changes>' % (
            now(), "".join(map(customer_xml, changed(shop["customers"]))), "".join(map(order_xml, changed(shop["orders"]))))).encode()

    def api_photoInfo(self, q, body):
        ids = [i for i in unzip(body).decode().split(",") if i]
        return [{"id_polaris": int(i), "etag": shop["photos"][i]} for i in ids if i in shop["photos"]]

    def api_storePhoto(self, q, body):
        md5, size = q["etag"].rsplit("-", 1)
        if hashlib.md5(body).hexdigest() != md5 or len(body) != int(size):
            return {"error": 2, "msg": "etag ne correspond pas à la photo reçue"}
        with open(os.path.join(args.dir, "photos", q["id"]), "wb") as f:
            f.write(body)
        shop["photos"][q["id"]] = q["etag"]
        return {}

    def api_enqueueJob(self, q, body):
        job_id = q.get("id") or str(len(shop["jobs"]) + 1)
        job = shop["jobs"].setdefault(job_id, {"data": "", "done": False})
        data = base64.b64decode(job["data"])
        if int(q.get("startAt", 0)) != len(data) or job["done"]:
            return {"error": 4, "msg": "partie hors séquence"}
        job["data"] = base64.b64encode(data + body).decode()
        if q.get("partial") != "1":
            apply_job(job_id)
        return {"id": job_id, "len": len(data) + len(body)}

    def api_run(self, q, body):
        return {"jobs": len(shop["jobs"])}

    def log_message(self, *a):
        pass


server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
print("port", server.server_address[1], flush=True)
server.serve_forever()
