#!/usr/bin/env python3
"""What the files of one part still lack: builds with the part's section emptied, tallies the errors, puts the list back.
usage: diag.py <repo root> <part>"""
import os, re, subprocess, sys, collections
root = os.path.abspath(sys.argv[1]); part = sys.argv[2]
proj = os.path.join(root, "003_PrineZo"); props = os.path.join(proj, "NotYetBuilt.props")
orig = open(props).read()
t = re.sub(r"(  <!-- " + re.escape(part) + r" -->\n  <ItemGroup>\n)(.*?)(  </ItemGroup>\n)", lambda m: m.group(1) + m.group(3), orig, flags=re.S)
open(props, "w").write(t)
try:
    r = subprocess.run(["dotnet", "build", "--no-restore", "-nologo", "-v", "q", "-clp:NoSummary"], cwd=proj, stdout=subprocess.PIPE, stderr=subprocess.STDOUT, text=True)
finally:
    open(props, "w").write(orig)
c = collections.Counter(); files = collections.defaultdict(set)
for line in set(r.stdout.splitlines()):
    m = re.match(r"\s*(/[^(]+)\(\d+,\d+\): error (CS\d+): (.*?) \[", line)
    if not m: continue
    msg = re.sub(r"\(are you missing.*", "", m.group(3))
    c[(m.group(2), msg)] += 1; files[(m.group(2), msg)].add(os.path.basename(m.group(1)))
for (code, msg), n in c.most_common(int(sys.argv[3]) if len(sys.argv) > 3 else 40):
    print(f"{n:4} {code} {msg[:110]} | {', '.join(sorted(files[(code,msg)])[:4])}")
