#!/usr/bin/env python3
"""Take off the list every file that compiles now, across all parts (cycles between parts included).
usage: tryall.py <repo root>"""
import os, re, subprocess, sys
root = os.path.abspath(sys.argv[1]); proj = os.path.join(root, "003_PrineZo"); props = os.path.join(proj, "NotYetBuilt.props")
orig = open(props).read()
sections = {m.group(1): re.findall(r'<Compile Remove="([^"]+)"', m.group(2)) for m in re.finditer(r"  <!-- (\S+) -->\n  <ItemGroup>\n(.*?)  </ItemGroup>\n", orig, re.S)}
where = {f: s for s, fs in sections.items() for f in fs}
def write(keep):
    out = ["<Project>", "  <!-- The not-yet-built list: source files that do not compile yet, by part. It only shrinks. -->"]
    for s in sections:
        out += [f"  <!-- {s} -->", "  <ItemGroup>"] + [f'    <Compile Remove="{i}" />' for i in sorted([f for f in keep if where[f] == s], key=str.lower)] + ["  </ItemGroup>"]
    open(props, "w").write("\n".join(out + ["</Project>"]) + "\n")
keep = set(); write(keep); rnd = 0
while True:
    rnd += 1
    r = subprocess.run(["dotnet", "build", "--no-restore", "-nologo", "-v", "q", "-clp:NoSummary"], cwd=proj, stdout=subprocess.PIPE, stderr=subprocess.STDOUT, text=True)
    bad = set(); outside = set()
    for line in r.stdout.splitlines():
        m = re.match(r"\s*(/[^(]+)\(\d+,\d+\): error", line)
        if m:
            p = os.path.relpath(m.group(1), proj).replace("\\", "/")
            (bad if p in where else outside).add(p if p in where else line.strip())
    print(f"round {rnd}: {len(bad)} files with errors; kept {len(keep)}", flush=True)
    if outside:
        # A listed file that defines a type again makes the error stand in a built file: put it back.
        dup = set()
        for line in outside:
            m = re.search(r"already contains a definition for '(\w+)'", line)
            if m:
                for f in where:
                    if f in keep: continue
                    try: src = open(os.path.join(proj, f), encoding="utf-8", errors="replace").read()
                    except OSError: continue
                    if re.search(r"\b(class|struct|enum|record|interface)\s+" + m.group(1) + r"\b", src): dup.add(f)
        if dup:
            print("second copies put back:", sorted(dup)); keep |= dup | bad; write(keep); continue
        print("ERRORS IN FILES NOT ON THE LIST:"); print("\n".join(sorted(outside)[:30])); open(props, "w").write(orig); sys.exit(1)
    if not bad: break
    keep |= bad; write(keep)
print(f"{len(where) - len(keep)} files came off; {len(keep)} stay")
