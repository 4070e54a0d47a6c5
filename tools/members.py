#!/usr/bin/env python3
"""Crude: members used on a type. usage: members.py <src dir> Type [Type...]"""
import re, sys, os, collections
src = sys.argv[1]; types = sys.argv[2:]
files = []
for d, _, fs in os.walk(src):
    for f in fs:
        if f.lower().endswith(".cs"): files.append(os.path.join(d, f))
for T in types:
    mem = collections.Counter()
    for p in files:
        t = open(p, encoding="utf-8", errors="replace").read()
        if T not in t: continue
        names = set(re.findall(r"\b" + T + r"(?:\?|\[\])?\s+(\w+)\s*[=;,)]", t))
        names |= set(re.findall(r"var\s+(\w+)\s*=\s*new\s+" + T + r"\b", t))
        names |= set(re.findall(r"foreach\s*\(\s*" + T + r"\s+(\w+)", t))
        for m in re.finditer(r"new\s+" + T + r"\s*(?:\(\s*\))?\s*\{(.*?)\}", t, re.S):
            for a in re.findall(r"(\w+)\s*=[^=]", m.group(1)): mem[a + " (init)"] += 1
        for n in names:
            for a in re.findall(r"\b" + n + r"\.(\w+)", t): mem[a] += 1
    print(T + ": " + ", ".join(f"{k}" for k, v in sorted(mem.items())))
