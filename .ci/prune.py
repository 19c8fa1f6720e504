#!/usr/bin/env python3
"""prune.py PROJ.csproj [--reset]: build PROJ; put every first-commit file with a compile error
into the project's <Compile Remove> list (comment = first error), repeat until the build is green.
--reset first empties the list (to bring back files that compile now)."""
import re, subprocess, sys, os, html
proj = os.path.abspath(sys.argv[1]); pdir = os.path.dirname(proj)
reset = "--reset" in sys.argv
ART = ["-p:UseArtifactsOutput=true", "-p:ArtifactsPath=" + os.environ["ARTIFACTS"]] if os.environ.get("ARTIFACTS") else []
ERR = re.compile(r"^(.*?\.cs)\((\d+),(\d+)\): error (CS\d+): (.*?) \[(.*?\.csproj)\]$")
BEGIN = "  <!-- First-commit files that do not compile yet (README lists them with why). -->\n  <ItemGroup>\n"
def read(): return open(proj).read()
def current(text):
    m = re.search(re.escape(BEGIN) + r"(.*?)  </ItemGroup>", text, re.S)
    return m, re.findall(r'<Compile Remove="([^"]+)" />(?: <!-- (.*?) -->)?', m.group(1))
def write(entries):
    text = read(); m, _ = current(text)
    body = "".join(f'    <Compile Remove="{f}" /> <!-- {html.escape(why, quote=False).replace("--","- -")} -->\n' for f, why in sorted(entries.items()))
    open(proj, "w").write(text[:m.start()] + BEGIN + body + "  </ItemGroup>" + text[m.end():])
m, ents = current(read()); entries = {} if reset else dict(ents)
write(entries)
subprocess.run(["dotnet", "build", proj, "-nologo", "-v:q"] + ART, capture_output=True)
for it in range(60):
    out = subprocess.run(["dotnet", "build", proj, "-nologo", "-v:q", "--no-restore", "-p:BuildProjectReferences=false"] + ART, capture_output=True, text=True).stdout
    errs = {}
    other = []
    for line in out.splitlines():
        e = ERR.match(line.strip())
        if not e:
            if ": error " in line: other.append(line)
            continue
        f, _, _, code, msg, p = e.groups()
        if os.path.abspath(p) != proj: other.append(line); continue
        rel = os.path.relpath(f, pdir).replace(os.sep, "/")
        errs.setdefault(rel, f"{code} {msg}"[:160])
    if not errs:
        print(f"iteration {it}: green; left out {len(entries)}" if not other else "other errors:\n" + "\n".join(sorted(set(other))[:20]))
        break
    print(f"iteration {it}: {len(errs)} files with errors")
    entries.update(errs); write(entries)
