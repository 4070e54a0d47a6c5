#!/usr/bin/env python3
"""Grow a group of listed files by the files that define the types it lacks; show what the group still lacks.
usage: cluster.py <repo root> <regex on paths> [rounds]"""
import os, re, subprocess, sys, collections
root = os.path.abspath(sys.argv[1]); rx = re.compile(sys.argv[2]); rounds = int(sys.argv[3]) if len(sys.argv) > 3 else 6
proj = os.path.join(root, "003_PrineZo"); props = os.path.join(proj, "NotYetBuilt.props")
orig = open(props).read(); lines = orig.splitlines(True)
listed = {re.search(r'Remove="([^"]+)"', l).group(1): l for l in lines if 'Compile Remove="' in l}
defs = collections.defaultdict(set)
for path in listed:
    full = os.path.join(proj, path)
    try: t = open(full, encoding="utf-8", errors="replace").read()
    except OSError: continue
    for name in re.findall(r"\b(?:class|struct|record|enum|interface)\s+(\w+)", t): defs[name].add(path)
group = {p for p in listed if rx.search(p)}
for rnd in range(rounds):
    open(props, "w").write("".join(l for l in lines if not ('Compile Remove="' in l and re.search(r'Remove="([^"]+)"', l).group(1) in group)))
    try:
        r = subprocess.run(["dotnet", "build", "--no-restore", "-nologo", "-v", "q", "-clp:NoSummary"], cwd=proj, stdout=subprocess.PIPE, stderr=subprocess.STDOUT, text=True)
    finally:
        open(props, "w").write(orig)
    missing = collections.Counter(); errs = collections.Counter(); where = collections.defaultdict(set)
    for line in set(r.stdout.splitlines()):
        m = re.match(r"\s*(/[^(]+)\(\d+,\d+\): error (CS\d+): (.*?) \[", line)
        if not m: continue
        msg = re.sub(r"\(are you missing.*", "", m.group(3)); errs[(m.group(2), msg)] += 1; where[(m.group(2), msg)].add(os.path.basename(m.group(1)))
        mm = re.search(r"name '(\w+)", msg)
        if mm: missing[mm.group(1)] += 1
    add = set()
    for name in missing:
        add |= defs.get(name, set())
    add -= group
    print(f"round {rnd+1}: group {len(group)}, errors {sum(errs.values())}, adding {len(add)}", flush=True)
    if not add: break
    group |= add
for (code, msg), n in errs.most_common(60):
    print(f"{n:4} {code} {msg[:120]} | {', '.join(sorted(where[(code,msg)])[:4])}")
open("/tmp/cluster.txt", "w").write("\n".join(sorted(group)) + "\n")
