#!/usr/bin/env python3
"""Take as many files of one part off the not-yet-built list as compile now.
usage: tryarea.py <repo root> <part name, e.g. money>
Takes the part's whole section off, builds, puts back every file of the section that has an error,
and repeats until the build is clean. Errors in files outside the section are printed and stop it
(something you changed broke a file that built before: mend that)."""
import os, re, subprocess, sys
root = os.path.abspath(sys.argv[1]); part = sys.argv[2]
proj = os.path.join(root, "003_PrineZo"); props = os.path.join(proj, "NotYetBuilt.props")
text = open(props).read()
m = re.search(r"(  <!-- " + re.escape(part) + r" -->\n  <ItemGroup>\n)(.*?)(  </ItemGroup>\n)", text, re.S)
if not m: sys.exit("no section " + part)
orig = re.findall(r'<Compile Remove="([^"]+)"', m.group(2))
def write(keep):
    body = "".join(f'    <Compile Remove="{i}" />\n' for i in sorted(keep, key=str.lower))
    t = open(props).read()
    t = re.sub(r"(  <!-- " + re.escape(part) + r" -->\n  <ItemGroup>\n)(.*?)(  </ItemGroup>\n)", lambda mm: mm.group(1) + body + mm.group(3), t, flags=re.S)
    open(props, "w").write(t)
keep = set(); write(keep); rnd = 0
while True:
    rnd += 1
    r = subprocess.run(["dotnet", "build", "--no-restore", "-nologo", "-v", "q", "-clp:NoSummary"], cwd=proj, stdout=subprocess.PIPE, stderr=subprocess.STDOUT, text=True)
    bad = set(); outside = set()
    for line in r.stdout.splitlines():
        mm = re.match(r"\s*(/[^(]+)\(\d+,\d+\): error", line)
        if mm:
            p = os.path.relpath(mm.group(1), proj).replace("\\", "/")
            (bad if p in orig else outside).add(line.strip() if p not in orig else p)
    print(f"round {rnd}: {len(bad)} of the part's files have errors; kept on list {len(keep)}", flush=True)
    if outside:
        print("ERRORS OUTSIDE THE PART (mend these; the list was left as it is now):")
        print("\n".join(sorted(outside)[:40])); write(keep | bad if bad else keep); sys.exit(1)
    if not bad:
        other = [l for l in r.stdout.splitlines() if ": error" in l]
        if other: print("\n".join(other[:10]))
        break
    keep |= bad; write(keep)
print(f"{len(orig) - len(keep)} files of {part} came off the list; {len(keep)} stay")
