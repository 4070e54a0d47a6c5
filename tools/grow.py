#!/usr/bin/env python3
"""Grow a group (file of listed paths) by what it lacks until no more can be added; show the errors.
usage: grow.py <repo root> <group file> [rounds]"""
import os, re, subprocess, sys, collections
root = os.path.abspath(sys.argv[1]); gfile = sys.argv[2]; rounds = int(sys.argv[3]) if len(sys.argv) > 3 else 20
proj = os.path.join(root, "003_PrineZo"); props = os.path.join(proj, "NotYetBuilt.props")
orig = open(props).read(); lines = orig.splitlines(True)
listed = {re.search(r'Remove="([^"]+)"', l).group(1) for l in lines if 'Compile Remove="' in l}
defs = collections.defaultdict(set)
for path in listed:
    try: t = open(os.path.join(proj, path), encoding="utf-8", errors="replace").read()
    except OSError: continue
    for name in re.findall(r"\b(?:class|struct|record|enum|interface|delegate\s+\S+)\s+(\w+)", t): defs[name].add(path)
    for name in re.findall(r"^\s*namespace\s+([\w.]+)", t, re.M): defs[name.split(".")[-1]].add(path)
skip = {"src/ClerkMeetingCache.cs", "src/ScreenCheckScreen.cs", "src/Polls/INewsletterSubscriberSource.cs",
        "../006_PrineZo/src/PrineZo/LorleVelAppIcon.cs", "../006_PrineZo/src/PrineZo/PairedFileCommit.cs"}
group = set(open(gfile).read().split()) & listed
for rnd in range(rounds):
    open(props, "w").write("".join(l for l in lines if not ('Compile Remove="' in l and re.search(r'Remove="([^"]+)"', l).group(1) in group)))
    try:
        r = subprocess.run(["dotnet", "build", "--no-restore", "-nologo", "-v", "q", "-clp:NoSummary"], cwd=proj, stdout=subprocess.PIPE, stderr=subprocess.STDOUT, text=True)
    finally:
        open(props, "w").write(orig)
    errs = collections.Counter(); where = collections.defaultdict(set); add = set()
    for line in set(r.stdout.splitlines()):
        m = re.match(r"\s*(/[^(]+)\(\d+,\d+\): error (CS\d+): (.*?) \[", line)
        if not m: continue
        msg = re.sub(r"\(are you missing.*", "", m.group(3)); errs[(m.group(2), msg)] += 1; where[(m.group(2), msg)].add(os.path.basename(m.group(1)))
        for nm in re.findall(r"'(\w+)'", msg): add |= defs.get(nm, set())
    add -= group | skip
    print(f"round {rnd+1}: group {len(group)}, errors {sum(errs.values())}, adding {len(add)}", flush=True)
    if not add: break
    group |= add
open(gfile, "w").write("\n".join(sorted(group)) + "\n")
open("/tmp/grow_build.log", "w").write(r.stdout)
for (code, msg), n in errs.most_common(40):
    print(f"{n:4} {code} {msg[:120]} | {', '.join(sorted(where[(code,msg)])[:4])}")
