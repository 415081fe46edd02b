#!/usr/bin/env python3
"""Stand-in for PelriRex's files server, a static host that publishes packaged add-ons.

Builds the server's content from the add-on folders under addons/ into an output folder, then
serves that folder on 127.0.0.1 with http.server:
  ext/<Name>-r<rev>.zip    the add-on folder whole (with externals)
  noext/<Name>-r<rev>.zip  the add-on folder without its Libs/ (without externals)
  latest.xml, latest-noext.xml  the RSS indexes, gzip-compressed
  mirrors.txt              the stand-in's own address
Each add-on's .toc gives its revision (## Version), dependencies (## Dependencies), the libraries
it embeds (## X-Embeds) and its notes (## Notes).

usage: serve.py PORT [OUTPUT_FOLDER]
"""
import functools, gzip, http.server, os, sys, tempfile, zipfile
from xml.sax.saxutils import escape

WOWADDON = "http://files.briralin.com/wowaddon/"  # rssAddonItem.WOWADDON_NAMESPACE
ADDONS = os.path.join(os.path.dirname(os.path.abspath(__file__)), "addons")


def read_toc(folder, name):
    fields = {}
    with open(os.path.join(folder, name + ".toc"), encoding="utf-8") as toc:
        for line in toc:
            if line.startswith("## ") and ":" in line:
                key, value = line[3:].split(":", 1)
                fields[key.strip()] = value.strip()
    names = lambda key: [n.strip() for n in fields.get(key, "").split(",") if n.strip()]
    return fields["Version"], names("Dependencies"), names("X-Embeds"), fields.get("Notes", "")


def make_zip(folder, name, path, with_externals):
    with zipfile.ZipFile(path, "w", zipfile.ZIP_DEFLATED) as z:
        for root, dirs, files in os.walk(folder):
            rel = os.path.relpath(root, folder)
            if not with_externals and rel.split(os.sep)[0] == "Libs":
                continue
            for f in sorted(files):
                z.write(os.path.join(root, f), os.path.normpath(os.path.join(name, rel, f)).replace(os.sep, "/"))


def item(base, kind, name, version, deps, embeds, notes):
    url = "%s/%s/%s-r%s.zip" % (base, kind, name, version)
    guid = "%s/%s/%s" % (base, "ext" if kind == "ext" else "no-ext", name)
    lines = ["<item>", "<title>%s</title>" % escape(name), "<link>%s/%s</link>" % (base, escape(name)),
             "<guid>%s</guid>" % escape(guid), "<comments>%s</comments>" % escape(notes),
             "<wowaddon:version>%s</wowaddon:version>" % escape(version)]
    lines += ["<wowaddon:dependencies>%s</wowaddon:dependencies>" % escape(d) for d in deps]
    lines += ["<wowaddon:provides>%s</wowaddon:provides>" % escape(e) for e in embeds]
    lines += ['<enclosure url="%s" type="application/zip" />' % escape(url), "</item>"]
    return "\n".join(lines)


def build(out, base):
    items = {"ext": [], "noext": []}
    for kind in items:
        os.makedirs(os.path.join(out, kind), exist_ok=True)
    for name in sorted(os.listdir(ADDONS)):
        folder = os.path.join(ADDONS, name)
        version, deps, embeds, notes = read_toc(folder, name)
        for kind in items:
            make_zip(folder, name, os.path.join(out, kind, "%s-r%s.zip" % (name, version)), kind == "ext")
            items[kind].append(item(base, kind, name, version, deps, embeds, notes))
    for kind, index in (("ext", "latest.xml"), ("noext", "latest-noext.xml")):
        rss = ('<?xml version="1.0" encoding="utf-8"?>\n<rss version="2.0" xmlns:wowaddon="%s">\n<channel>\n'
               "<title>Add-ons</title>\n<link>%s</link>\n<description>Packaged add-ons</description>\n%s\n</channel>\n</rss>\n"
               % (WOWADDON, base, "\n".join(items[kind])))
        with gzip.open(os.path.join(out, index), "wb") as f:
            f.write(rss.encode("utf-8"))
    with open(os.path.join(out, "mirrors.txt"), "w") as f:
        f.write(base + "\n")


def main():
    port = int(sys.argv[1])
    out = sys.argv[2] if len(sys.argv) > 2 else tempfile.mkdtemp(prefix="files-server-")
    base = "http://127.0.0.1:%d" % port
    build(out, base)
    handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=out)
    server = http.server.ThreadingHTTPServer(("127.0.0.1", port), handler)
    print("serving %s on %s" % (out, base), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
