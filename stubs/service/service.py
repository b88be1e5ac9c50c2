#!/usr/bin/env python3
# ベンダーのWebサービス（www.service.example/api/stapo/…）の代替。実物は使えないため、
# 127.0.0.1 で HTTP プロキシとして受け（プログラム側は http_proxy で向ける）、店舗（st）ごとに
# 受け取った内容を DIR/<店舗>/ のファイルに保存して、それをもとに答える。ログイン値はそのまま受け入れる。
# クーポンの定義（タイトル・説明・期限）は同じフォルダの coupons.csv。
# クーポン広告（[PR]の文面）とログインは実物を持たない単純な代わり。
# 使い方: service.py PORT DIR
import csv, email, email.policy, os, re, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs
from xml.sax.saxutils import escape

DIR = sys.argv[2]
with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "coupons.csv"), encoding="utf-8") as f:
    COUPONS = {row["coupon_id"]: row for row in csv.DictReader(f)}


def store_file(q, name):
    d = os.path.join(DIR, re.sub(r"[^A-Za-z0-9_-]", "_", q.get("st", ["DEFAULT"])[0]))
    os.makedirs(d, exist_ok=True)
    return os.path.join(d, name)


def read_lines(path):
    if not os.path.exists(path):
        return []
    with open(path, encoding="utf-8") as f:
        return [l.rstrip("\n").split(",") for l in f if l.strip()]


def element(name, value):
    return "<%s>%s</%s>" % (name, escape(value), name)


def reg_idm(q, _):
    bar, fidm = q.get("baridm", [""])[0], q.get("fidm", [""])[0]
    if bar == "" or fidm == "":
        code, msg = 1, "会員番号またはカードIDmがありません"
    else:
        path = store_file(q, "idm.csv")
        owners = {r[0]: r[1] for r in read_lines(path)}
        if owners.get(fidm, bar) != bar:
            code, msg = 2, "このカードは別の会員に登録されています"
        else:
            code, msg = 0, "登録しました"
            if fidm not in owners:
                with open(path, "a", encoding="utf-8") as f:
                    f.write("%s,%s\n" % (fidm, bar))
    return "<body><item>%s%s</item></body>" % (element("sts_code", str(code)), element("message", msg))


def reg_coupon(q, text):
    lines = [l.split(",") for l in text.splitlines() if l.strip()]
    for n, cols in enumerate(lines, 1):
        if len(cols) != 3 or cols[0] == "" or cols[1] == "":
            return "UNX:%d line is malformed" % n
    with open(store_file(q, "coupon.csv"), "a", encoding="utf-8") as f:
        for cols in lines:
            f.write(",".join(cols) + "\n")
    return ""


def get_coupon(q, _):
    member = q.get("id", [""])[0]
    items = []
    for coupon_id, mem, prom_id in read_lines(store_file(q, "coupon.csv")):
        if mem == member:
            c = COUPONS.get(coupon_id, {})
            items.append("<coupon>%s%s%s%s%s</coupon>" % (
                element("title", c.get("title", "")), element("coupon_id", coupon_id),
                element("description", c.get("description", "")),
                element("end_datetime", c.get("end_datetime", "")), element("row_id", prom_id)))
    return "<body><message></message><num>%d</num><coupons>%s</coupons></body>" % (len(items), "".join(items))


def get_cm(q, _):
    c = next(iter(COUPONS.values()))
    return "<coupon>%s</coupon>" % "".join(element(k, c[k]) for k in ("title", "coupon_id", "description", "end_datetime"))


def reg_point(q, text):
    for n, line in enumerate(text.splitlines(), 1):
        cols = line.split(",")
        if line.strip() and (len(cols) < 2 or not re.fullmatch(r"-?\d+", cols[1])):
            return "UNX:%d line is not point data" % n
    with open(store_file(q, "point.csv"), "w", encoding="utf-8") as f:
        f.write(text)
    return ""


ROUTES = {"stapo_reg_idm.php": reg_idm, "stapo_reg_coupon.php": reg_coupon, "stapo_get_coupon.php": get_coupon,
          "stapo_get_cm.php": get_cm, "stapo_reg_point.php": reg_point}


class Handler(BaseHTTPRequestHandler):
    def answer(self, text):
        url = urlsplit(self.path)
        route = ROUTES.get(url.path.rsplit("/", 1)[-1])
        if route is None:
            self.send_error(404)
            return
        body = route(parse_qs(url.query, keep_blank_values=True), text)
        if body.startswith("<"):
            body = '<?xml version="1.0" encoding="UTF-8"?>' + body
        data = body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=UTF-8" if body.startswith("<") else "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        self.answer("")

    def do_POST(self):
        raw = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        msg = email.message_from_bytes(b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n" + raw,
                                       policy=email.policy.HTTP)
        data = b"".join(p.get_payload(decode=True) or b"" for p in msg.iter_parts()) if msg.is_multipart() else raw
        self.answer(data.decode("shift_jis"))


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
