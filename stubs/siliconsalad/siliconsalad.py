#!/usr/bin/env python3
"""Stand-in for the Silicon Salad web API that the point of sale calls (SiliconSaladApi.Customers).

    python3 siliconsalad.py DIR [--port N] [--login L] [--password P]

POST /customers with HTTP Basic L:P and a JSON body {"codes": [...]} appends the body as one line to
DIR/customers.jsonl and answers {"ok": true}; other credentials get 401. Prints "port N" once it listens on 127.0.0.1.
"""
import argparse, base64, json, os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

args = argparse.ArgumentParser()
args.add_argument("dir")
args.add_argument("--port", type=int, default=8650)
args.add_argument("--login", default="polaris")
args.add_argument("--password", default="polaris")
args = args.parse_args()
os.makedirs(args.dir, exist_ok=True)
attendu = "Basic " + base64.b64encode((args.login + ":" + args.password).encode()).decode()


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.headers.get("Authorization") != attendu or self.path.rstrip("/") != "/customers":
            self.send_response(401 if self.path.rstrip("/") == "/customers" else 404)
            self.end_headers()
            return
        codes = json.loads(body)["codes"]
        with open(os.path.join(args.dir, "customers.jsonl"), "a", encoding="utf-8") as f:
            f.write(json.dumps({"codes": codes}) + "\n")
        answer = json.dumps({"ok": True}).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)


server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
print("port", server.server_address[1], flush=True)
server.serve_forever()
