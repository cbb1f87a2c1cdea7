#!/usr/bin/env python3
"""Generate handles.c: plain handle stand-ins for the device firmware natives nobody else defines.

Part of the stand-in for the device firmware (lib__Internal.so), not the real firmware.
It scans every [DllImport("__Internal")] extern declaration in ../../0*/src/**/*.cs, takes the
set of entry points that no other *.c file of this folder defines, and writes one plain
function for each: it returns 0 / NULL (0 is also the OK ZResultCode), writes 0 into every
out/ref parameter, and the IntPtr-returning *_Instance / *_Get* / *_Create* / *_New functions
return a fresh zobj_new(ZK_OTHER, type, NULL, NULL) handle so callers that need a non-NULL
handle work. The type is the managed type the code inflates the result as ("(T)Inflate(M(..."
or "v = M(...); ... (T)Inflate(v)"), else the declaring class for *_Instance / *_New /
*_Create when it has a public (IntPtr) constructor, else none; a result the code wraps as a
ZString is the empty string atom. ABI-identical duplicate declarations are emitted once (a
differing one is reported and the first kept).

Usage: gen_handles.py [-o handles.c] [--src ROOT] [--list] [OBJ.o ...]
  With object files given, the entry points they define (nm --defined-only) are taken as
  done; otherwise the function definitions in the other *.c files of this folder are.
  --list prints every declaration as "name<TAB>C prototype<TAB>file:line" and exits.
"""
import glob
import os
import re
import subprocess
import sys

HERE = os.path.dirname(os.path.abspath(__file__))
OUT_NAME = "handles.c"

# managed type -> C type (None: pointer-sized)
PRIM = {
    "void": "void",
    "int": "int32_t", "Int32": "int32_t", "System.Int32": "int32_t",
    "uint": "uint32_t", "UInt32": "uint32_t", "System.UInt32": "uint32_t",
    "long": "int64_t", "Int64": "int64_t", "System.Int64": "int64_t",
    "ulong": "uint64_t", "UInt64": "uint64_t", "System.UInt64": "uint64_t",
    "short": "int16_t", "Int16": "int16_t", "System.Int16": "int16_t",
    "ushort": "uint16_t", "UInt16": "uint16_t", "System.UInt16": "uint16_t",
    "char": "uint16_t", "Char": "uint16_t",
    "byte": "uint8_t", "Byte": "uint8_t", "System.Byte": "uint8_t",
    "sbyte": "int8_t", "SByte": "int8_t",
    "bool": "int32_t", "Boolean": "int32_t", "System.Boolean": "int32_t",
    "float": "float", "Single": "float", "double": "double", "Double": "double",
    "IntPtr": "void *", "System.IntPtr": "void *", "nint": "void *",
    "UIntPtr": "void *", "System.UIntPtr": "void *", "nuint": "void *",
    "string": "const char *", "String": "const char *", "System.String": "const char *",
    "StringBuilder": "char *", "System.Text.StringBuilder": "char *",
}


def strip_comments(text):
    """Blank out // and /* */ comments, keeping string literals and line numbers."""
    out, i, n = [], 0, len(text)
    while i < n:
        c = text[i]
        if text.startswith("//", i):
            j = text.find("\n", i)
            j = n if j < 0 else j
            out.append(" " * (j - i))
            i = j
        elif text.startswith("/*", i):
            j = text.find("*/", i + 2)
            j = n if j < 0 else j + 2
            out.append(re.sub(r"[^\n]", " ", text[i:j]))
            i = j
        elif c == '"' or (c == "@" and i + 1 < n and text[i + 1] == '"'):
            verbatim = c == "@"
            j = i + (2 if verbatim else 1)
            while j < n:
                if verbatim and text[j] == '"':
                    if j + 1 < n and text[j + 1] == '"':
                        j += 2
                        continue
                    break
                if not verbatim and text[j] == "\\":
                    j += 2
                    continue
                if text[j] == '"' or (not verbatim and text[j] == "\n"):
                    break
                j += 1
            out.append(text[i:j + 1])
            i = j + 1
        elif c == "'":
            j = i + 1
            while j < n and text[j] != "'" and text[j] != "\n":
                j += 2 if text[j] == "\\" else 1
            out.append(text[i:j + 1])
            i = j + 1
        else:
            out.append(c)
            i += 1
    return "".join(out)


ATTR_RE = re.compile(r'\[\s*(?:[A-Za-z_][\w.]*::)?(?:System\.Runtime\.InteropServices\.)?'
                     r'DllImport(?:Attribute)?\s*\(\s*"__Internal"')


def bracket_end(text, i):
    """Index just past the ']' matching the '[' at text[i]."""
    depth, in_str = 0, False
    while i < len(text):
        c = text[i]
        if in_str:
            if c == "\\":
                i += 1
            elif c == '"':
                in_str = False
        elif c == '"':
            in_str = True
        elif c == "[":
            depth += 1
        elif c == "]":
            depth -= 1
            if depth == 0:
                return i + 1
        i += 1
    return i


def drop_attributes(s):
    """Remove [..] attribute groups but keep array brackets ("IntPtr[]", "int[,]")."""
    out, i = [], 0
    while i < len(s):
        if s[i] == "[" and not re.fullmatch(r"\[[\s,]*\]", s[i:bracket_end(s, i)]):
            i = bracket_end(s, i)
            out.append(" ")
        else:
            out.append(s[i])
            i += 1
    return "".join(out)


def c_type(t, where):
    """C type for a managed type; unknown identifiers are enums (int32)."""
    t = re.sub(r"\s+", "", t)
    if t.endswith("[]") or t.endswith("*") or t.endswith("[,]"):
        return "void *"
    if t.endswith("?"):
        raise ValueError("%s: nullable type %s" % (where, t))
    if t in PRIM:
        return PRIM[t]
    return "int32_t"  # enum (ZResultCode, ZAlign, SeekOrigin, ...): int32


def parse_decl(after, where):
    """Parse 'modifiers extern Ret Name(params);' -> (ret, name, [(mode, ctype, managed, pname)])."""
    semi = after.find(";")
    decl = drop_attributes(after[:semi])
    m = re.search(r"\bextern\b(.*?)\b([A-Za-z_]\w*)\s*\((.*)\)\s*$", decl, re.S)
    if not m:
        raise ValueError("%s: cannot parse: %s" % (where, " ".join(decl.split())))
    ret_m = m.group(1).strip()
    for mod in ("static", "unsafe", "public", "private", "internal", "protected", "new"):
        ret_m = re.sub(r"\b%s\b" % mod, " ", ret_m)
    ret_m = " ".join(ret_m.split())
    params = []
    body = m.group(3).strip()
    if body:
        for k, p in enumerate(body.split(",")):
            toks = p.split()
            mode = ""
            while toks and toks[0] in ("out", "ref", "in", "params", "this"):
                if toks[0] in ("out", "ref"):
                    mode = toks[0]
                toks = toks[1:]
            if "=" in toks:  # default value
                toks = toks[:toks.index("=")]
            if len(toks) < 2:
                raise ValueError("%s: parameter %r" % (where, p))
            managed = "".join(toks[:-1])
            params.append((mode, c_type(managed, where), managed, toks[-1]))
    return c_type(ret_m, where), ret_m, m.group(2), params


def blank_strings(text):
    """Blank the contents of string and char literals (comments must already be stripped)."""
    return re.sub(r'@"(?:[^"]|"")*"|"(?:[^"\\\n]|\\.)*"|\'(?:[^\'\\\n]|\\.)*\'',
                  lambda m: '"' + " " * (len(m.group(0)) - 2) + '"', text)


TYPE_KW = re.compile(r"\b(namespace|class|struct|interface|enum|record)\s+([A-Za-z_][\w.]*)")


def type_spans(text):
    """[(start, end, full_name, simple_name, kind)] for the classes/structs/... of a C# file."""
    spans, stack, pending, file_ns = [], [], None, ""
    i, n = 0, len(text)
    while i < n:
        m = TYPE_KW.match(text, i) if (text[i].isalpha() and (i == 0 or not
                                         (text[i - 1].isalnum() or text[i - 1] in "_."))) else None
        if m:
            pending = (m.group(1), m.group(2))
            i = m.end()
            continue
        c = text[i]
        if c == ";" and pending and pending[0] == "namespace":
            file_ns, pending = pending[1], None
        elif c == ";" and pending:
            pending = None      # e.g. "record R(...);"
        elif c == "{":
            kind = pending[0] if pending else "block"
            name = pending[1] if pending else None
            stack.append([kind, name, i])
            pending = None
        elif c == "}" and stack:
            kind, name, start = stack.pop()
            if kind not in ("block", "namespace"):
                ns = ".".join(([file_ns] if file_ns else []) +
                              [x[1] for x in stack if x[0] == "namespace"])
                outer = [x[1] for x in stack if x[0] not in ("block", "namespace")]
                full = "+".join(outer + [name])
                spans.append((start, i, (ns + "." if ns else "") + full, name, kind))
        i += 1
    return spans


def assembly_of(path, src_root):
    """Assembly name of the part (0xx_ folder) a source file belongs to."""
    part = os.path.relpath(path, src_root).split(os.sep)[0]
    for proj in glob.glob(os.path.join(src_root, part, "*.csproj")):
        with open(proj, encoding="utf-8-sig", errors="replace") as f:
            m = re.search(r"<AssemblyName>\s*([^<\s]+)\s*</AssemblyName>", f.read())
        return m.group(1) if m else os.path.splitext(os.path.basename(proj))[0]
    return None


class Types:
    """Managed types of the tree: which have a public (IntPtr) constructor, where they live."""

    def __init__(self):
        self.by_simple = {}     # simple name -> set of full names
        self.ctor = set()       # full names with a public (IntPtr) constructor
        self.asm = {}           # full name -> assembly
        self.kind = {}

    def add_file(self, text, asm):
        for start, end, full, simple, kind in type_spans(text):
            self.by_simple.setdefault(simple, set()).add(full)
            self.asm[full] = asm
            self.kind[full] = kind
            if re.search(r"\bpublic\s+%s\s*\(\s*(?:System\.)?(?:IntPtr|nint)\s+\w+\s*\)"
                         % re.escape(simple), text[start:end]):
                self.ctor.add(full)

    def resolve(self, name, near_ns=""):
        """Full name for a type as written in code, or None."""
        name = name.replace("global::", "")
        simple = name.split(".")[-1]
        cands = [f for f in self.by_simple.get(simple, ())
                 if f.replace("+", ".").endswith(name)]
        if len(cands) > 1:
            same = [f for f in cands if near_ns and f.startswith(near_ns + ".")]
            cands = same if len(same) == 1 else cands
        return cands[0] if len(cands) == 1 else None

    def type_name(self, full, main_asm="ZAP"):
        """The name NZObject_GetManagedType must report (assembly-qualified outside ZAP.dll)."""
        asm = self.asm.get(full)
        return full if asm in (None, main_asm) else "%s, %s" % (full, asm)


def scan(src_root):
    decls, texts = [], []
    types = Types()
    files = sorted(glob.glob(os.path.join(src_root, "0*", "src", "**", "*.cs"), recursive=True))
    for path in files:
        with open(path, encoding="utf-8-sig", errors="replace") as f:
            text = strip_comments(f.read())
        blank = blank_strings(text)
        types.add_file(blank, assembly_of(path, src_root))
        spans = type_spans(blank)
        texts.append((path, text, spans))
        for m in ATTR_RE.finditer(text):
            end = bracket_end(text, m.start())
            attr = text[m.start():end]
            where = "%s:%d" % (os.path.relpath(path, src_root), text.count("\n", 0, m.start()) + 1)
            ret, ret_m, name, params = parse_decl(text[end:], where)
            ep = re.search(r'EntryPoint\s*=\s*"([^"]+)"', attr)
            inner = [sp for sp in spans if sp[0] < m.start() < sp[1]]
            owner = max(inner, key=lambda sp: sp[0])[2] if inner else None
            decls.append({"entry": ep.group(1) if ep else name, "method": name, "ret": ret,
                          "ret_m": ret_m, "params": params, "where": where, "owner": owner})
    return decls, texts, types


STRING_TYPE = "ZAP.Core.ZString"


def result_types(decls, texts, types):
    """For each IntPtr-returning method name: the managed type the code inflates its result as
    ("(T)Inflate(M(" or "Inflate(M(...)) as T"), "string" for "new ZString(M(", else None."""
    names = {d["method"] for d in decls if d["ret"] == "void *"}
    found = {}
    pat = re.compile(r"\(\s*([A-Za-z_][\w.]*)\s*\)\s*(?:[\w.]+\.)?Inflate\s*\(\s*(?:[\w.]+\.)?"
                     r"([A-Za-z_]\w*)\s*\(|new\s+(?:ZAP\.Core\.)?ZString\s*\(\s*(?:[\w.]+\.)?"
                     r"([A-Za-z_]\w*)\s*\(")
    # "v = M(...)" followed (in the same stretch of code) by "(T)Inflate(v)" / "Inflate(v) as T"
    assign = re.compile(r"\b([A-Za-z_]\w*)\s*=\s*(?:[\w.]+\.)?([A-Za-z_]\w*)\s*\(")
    for path, text, spans in texts:
        nsm = re.search(r"\bnamespace\s+([\w.]+)", text)
        near = nsm.group(1) if nsm else ""
        for m in pat.finditer(text):
            if m.group(3):
                meth, full = m.group(3), STRING_TYPE
            else:
                meth, full = m.group(2), types.resolve(m.group(1), near)
            if meth in names:
                found.setdefault(meth, set()).add(full)
        for m in assign.finditer(text):
            var, meth = m.group(1), m.group(2)
            if meth not in names:
                continue
            after = text[m.end():m.end() + 800]
            u = re.search(r"\(\s*([A-Za-z_][\w.]*)\s*\)\s*(?:[\w.]+\.)?Inflate\s*\(\s*%s\s*\)|"
                          r"Inflate\s*\(\s*%s\s*\)\s*as\s+([A-Za-z_][\w.]*)|"
                          r"new\s+(?:ZAP\.Core\.)?ZString\s*\(\s*%s\s*\)" % (var, var, var), after)
            if u:
                t = u.group(1) or u.group(2)
                found.setdefault(meth, set()).add(types.resolve(t, near) if t else STRING_TYPE)
    return {k: (next(iter(v)) if len(v) == 1 else None) for k, v in found.items()}


def abi_key(d):
    return (d["ret"], tuple(("*" if mode else "") + ct for mode, ct, _, _ in d["params"]))


def prototype(d, name=None):
    ps = []
    for i, (mode, ct, managed, pname) in enumerate(d["params"]):
        if mode:
            ps.append("%s%s*p%d" % (ct, "" if ct.endswith("*") else " ", i))
        else:
            ps.append("%s%sp%d" % (ct, "" if ct.endswith("*") else " ", i))
    ret = d["ret"]
    return "%s%s%s(%s)" % (ret, "" if ret.endswith("*") else " ", name or d["entry"],
                           ", ".join(ps) or "void")


HANDLE_RE = re.compile(r"_(Instance|New)$|_(Get|Create)")
OWNER_RE = re.compile(r"_(Instance|New)$|_Create")


def handle_type(d, rtypes, types):
    """Managed type name for the handle a generated function returns, or None."""
    if d["method"] in rtypes:
        full = rtypes[d["method"]]
        if full == STRING_TYPE:
            return STRING_TYPE
        return types.type_name(full) if full in types.ctor else None
    owner = d["owner"]
    if owner and OWNER_RE.search(d["entry"]) and owner in types.ctor:
        return types.type_name(owner)
    return None


def body(d, rtypes, types):
    lines = []
    for i, (mode, ct, _, _) in enumerate(d["params"]):
        if mode:
            zero = "NULL" if ct.endswith("*") else "0"
            lines.append("\tif (p%d) *p%d = %s;" % (i, i, zero))
        else:
            lines.append("\t(void)p%d;" % i)
    ret = d["ret"]
    if ret == "void":
        pass
    elif ret == "void *" and HANDLE_RE.search(d["entry"]):
        t = handle_type(d, rtypes, types)
        if t == STRING_TYPE:
            lines.append('\treturn zstr("");')
        elif t:
            lines.append('\treturn zobj_new(ZK_OTHER, "%s", NULL, NULL);' % t)
        else:
            lines.append("\treturn zobj_new(ZK_OTHER, NULL, NULL, NULL);")
    elif ret.endswith("*"):
        lines.append("\treturn NULL;")
    else:
        lines.append("\treturn 0;")
    return "\n".join(lines)


def defined_in_objects(objs):
    names = set()
    for o in objs:
        r = subprocess.run(["nm", "--defined-only", "-g", o], capture_output=True, text=True)
        if r.returncode != 0:
            sys.exit("gen_handles: nm %s: %s" % (o, r.stderr.strip()))
        for line in r.stdout.splitlines():
            parts = line.split()
            if len(parts) >= 3 and parts[1] in "TtDdBbRrWwVv":
                names.add(parts[2])
    return names


def defined_in_sources(folder, skip):
    """Names of functions defined (name(...) { at brace depth 0) in the *.c files of folder."""
    names = set()
    for path in sorted(glob.glob(os.path.join(folder, "*.c"))):
        if os.path.basename(path) == skip:
            continue
        with open(path, encoding="utf-8", errors="replace") as f:
            text = strip_comments(f.read())
        text = re.sub(r"(?m)^\s*#.*(\\\n.*)*$", lambda m: " " * len(m.group(0)), text)
        depth, i, n = 0, 0, len(text)
        ident = re.compile(r"[A-Za-z_]\w*")
        while i < n:
            c = text[i]
            if c == "{":
                depth += 1
            elif c == "}":
                depth -= 1
            elif c in "\"'":
                j = i + 1
                while j < n and text[j] != c:
                    j += 2 if text[j] == "\\" else 1
                i = j
            elif depth == 0 and (c.isalpha() or c == "_"):
                m = ident.match(text, i)
                j = m.end()
                k = j
                while k < n and text[k].isspace():
                    k += 1
                if k < n and text[k] == "(":
                    pd, k2 = 0, k
                    while k2 < n:
                        if text[k2] == "(":
                            pd += 1
                        elif text[k2] == ")":
                            pd -= 1
                            if pd == 0:
                                break
                        k2 += 1
                    k3 = k2 + 1
                    while k3 < n and text[k3].isspace():
                        k3 += 1
                    if k3 < n and text[k3] == "{":
                        names.add(m.group(0))
                i = j
                continue
            i += 1
    return names


def main(argv):
    out = os.path.join(HERE, OUT_NAME)
    src_root = os.path.abspath(os.path.join(HERE, "..", ".."))
    objs, listing = [], False
    it = iter(argv)
    for a in it:
        if a == "-o":
            out = next(it)
        elif a == "--src":
            src_root = next(it)
        elif a == "--list":
            listing = True
        else:
            objs.append(a)

    decls, texts, types = scan(src_root)
    if listing:
        for d in decls:
            print("%s\t%s\t%s" % (d["entry"], prototype(d), d["where"]))
        return 0

    first, order = {}, []
    for d in decls:
        e = d["entry"]
        if e not in first:
            first[e] = d
            order.append(e)
        elif abi_key(first[e]) != abi_key(d):
            sys.stderr.write("gen_handles: warning: %s declared differently at %s and %s; "
                             "using the first\n" % (e, first[e]["where"], d["where"]))

    objs = [o for o in objs if os.path.basename(o) != os.path.splitext(OUT_NAME)[0] + ".o"]
    done = (defined_in_objects(objs) if objs else
            defined_in_sources(os.path.dirname(os.path.abspath(out)), os.path.basename(out)))
    todo = sorted(e for e in order if e not in done)
    rtypes = result_types(decls, texts, types)

    lines = [
        "/*",
        " * Stand-in for the device firmware (lib__Internal.so), not the real firmware.",
        " * GENERATED by gen_handles.py from the [DllImport(\"__Internal\")] declarations; do not",
        " * edit, do not commit. Plain handle stand-ins for the %d entry points no other file of"
        % len(todo),
        " * this folder defines: they return 0 / NULL (0 is the OK ZResultCode) and write 0 into",
        " * every out/ref parameter; *_Instance / *_Get* / *_Create* / *_New returning IntPtr",
        " * give a fresh handle, typed as the managed code inflates it (a string result is the",
        " * empty string).",
        " */",
        "#include \"zobj.h\"",
        "",
    ]
    for e in todo:
        d = first[e]
        lines.append("/* %s */" % d["where"])
        lines.append(prototype(d))
        lines.append("{")
        b = body(d, rtypes, types)
        if b:
            lines.append(b)
        lines.append("}")
        lines.append("")
    text = "\n".join(lines)
    old = None
    if os.path.exists(out):
        with open(out) as f:
            old = f.read()
    if old != text:  # leave the file (and its timestamp) alone when nothing changed
        with open(out + ".tmp", "w") as f:
            f.write(text)
        os.replace(out + ".tmp", out)
    sys.stderr.write("gen_handles: %d declarations, %d entry points, %d defined elsewhere, "
                     "%d generated\n" % (len(decls), len(order), len(order) - len(todo), len(todo)))
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv[1:]))
