/*
 * obtanix.c - stand-in for the Notes client and its C-API helper library "ObtaNix"
 * (built as bin/libObtaNix.so). It exports every function that
 * MOSSConverter.MiviVio.Native.ObtaNixNative declares (Cdecl) and does their work on Notes
 * databases kept as plain text files. All strings are UTF-8.
 *
 * WHERE DATABASES ARE: OpenDatabase(server, path) ignores the server (every database is local).
 * An absolute path is used as it is; any other path ('\' read as '/') is taken under the data
 * folder: $NOTES_DATA, else the folder holding libObtaNix.so (bin/, where the build also copies
 * sample.nsf and ObtaNixCollection.nsf).
 *
 * FILE FORMAT (one database per file, UTF-8, line by line):
 *   # comment                     blank lines and lines whose first non-blank is '#' are skipped
 *   key = value                   a property: of the database before the first "note" line, of
 *                                 the current note after it
 *   NAME TYPE [FLAGS] = value     an item of the current note (item names have no blanks); a hex
 *                                 value may start on the next line (" = value" left out)
 *   <blank>hex...                 a line starting with a blank continues the hex of the last item
 * Database properties: title, categories, templateclass, designclass, replicaid (text), created,
 *   modified (times; default: the file's modification time), buildversion, odsversion,
 *   currentsize (KB), allocatedsize (bytes), roles (comma-separated role names) and, repeated,
 *   acl = LEVEL FLAGS ROLES NAME   LEVEL: noaccess|depositor|reader|author|editor|designer|manager;
 *   FLAGS: '-' or comma-separated AccessControlFlags names (authornocreate, server, nodelete,
 *   createpragent, createprfolder, person, group, createfolder, createlotusscript, publicreader,
 *   publicwriter, monitorsdisallowed, releaselockeddoc, adminreaderauthor, adminserver) or a
 *   number; ROLES: '-' or comma-separated roles of the "roles" list; NAME: the rest of the line.
 *   The ACL callback gets a pointer to a 10-byte privilege bitmap: role i of "roles" is bit i+5.
 * note = CLASS                    starts a note. CLASS: DocumentType names, blank-separated
 *   (document, info, form, view, icon, design, acl, helpindex, help, filter, field, replformula,
 *   private, default) or a number. Note IDs are 4, 8, 12... in file order.
 * Note properties: unid (32 hex digits), created, modified, accessed (default: created from the
 *   database's created, modified from created, accessed from modified), author (when missing
 *   GetDocumentAuthor answers 546 and the caller falls back to $UpdatedBy).
 * TYPE: an ItemType name (text, textlist, rfc822text, number, numberrange, time, timerange,
 *   formula, userid, notereflist, notelinklist, composite, object, viewformat, userdata, ...) or a
 *   number. FLAGS: '-' or comma-separated ItemFlag names (sign, seal, summary, readwriters, names,
 *   placeholder, protected, readers, unchanged) or a number.
 * Values: text, userid, rfc822text, formula, number and time take the rest of the line;
 *   textlist, numberrange, timerange, notereflist and notelinklist are '|'-separated lists.
 *   Escapes: \n line break, \t tab, \| and \\. Numbers use '.', times are "yyyy-MM-dd HH:mm:ss"
 *   (empty: no time), note references are UNIDs, note links "REPLICAID/VIEWUNID/NOTEUNID" (16, 32
 *   and 32 hex digits; answered as notes:///REPLICAID/VIEWUNID/NOTEUNID). A formula (item or
 *   inside a binary record) is kept as its text, NUL-terminated inside binary records: a compiled
 *   formula cannot be decompiled here. Every other type is hex of its binary value, little-endian,
 *   without the leading data-type word: composite = the CD records (BSIG/WSIG/LSIG headers, each
 *   record padded to an even length), viewformat = VIEW_TABLE_FORMAT, VIEW_COLUMN_FORMATs, their
 *   strings, VIEW_TABLE_FORMAT2, VIEW_COLUMN_FORMAT2s [, VIEW_TABLE_FORMAT3], object =
 *   FILEOBJECT + file name, userdata = name length byte + name + data. '#' starts a comment in hex.
 *   Texts inside binary records are UTF-8. The file of an object ($FILE) lies beside the database:
 *   <database file>.files/<note UNID>/<file name>.
 * Value lengths are counted as Notes counts them: the data-type word (2) plus the value bytes.
 *
 * COLLECTIONS: GetDesignView gives the design collection (every note that is not a data document);
 * a view collection holds the data documents (class document) of the data database, in file order,
 * when the view's $Formula is "SELECT @All" (the only selection the stand-in evaluates).
 *
 * CALLS: handles of databases and notes are pointers, a BLOCKID holds its item's pointer, a
 * collection handle indexes a table. Text results are malloc'd UTF-8 (the marshaller frees them);
 * GetCDRecordString answers a BSTR (UTF-16 after its byte length), as the texts of CD records carry
 * NUL separators. Times are answered as stored. Status codes: 546 item not found (also the end of
 * an item enumeration), 1028 entry not found (view, form), 0x103 no such file, 0x104 damaged file,
 * 0x106 write error, 0x107 bad handle or argument, 0x108 wrong data type, 0x109 formula.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <locale.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>

typedef uint16_t STATUS;
enum { ST_NOEXIST = 0x0103, ST_BADFILE = 0x0104, ST_IO = 0x0106, ST_BADARG = 0x0107,
       ST_BADTYPE = 0x0108, ST_FORMULA = 0x0109, ST_ITEM_NOT_FOUND = 546, ST_NOT_FOUND = 1028 };
enum { T_COMPOSITE = 1, T_OBJECT = 3, T_REFLIST = 4, T_LINKLIST = 7, T_USERDATA = 14, T_NUMBER = 768,
       T_NUMBERRANGE = 769, T_TIME = 1024, T_TIMERANGE = 1025, T_TEXT = 1280, T_TEXTLIST = 1281,
       T_RFC822 = 1282, T_FORMULA = 1536, T_USERID = 1792 };
enum { C_DOCUMENT = 1, C_INFO = 2, C_FORM = 4, C_VIEW = 8, C_HELP = 256, NOTEID_DESIGN = 0xFFFF0020 };

#pragma pack(push, 1)
typedef struct { uint32_t pool; uint16_t block; } BLOCKID; /* holds an item pointer (48 bits) */
typedef struct { uint16_t Level; uint8_t MinLevel, MaxLevel; uint32_t Tumbler[32]; } COLLECTIONPOSITION;
#pragma pack(pop)

typedef struct { const char *name; unsigned val; } named_t;
typedef struct { char *k, *v; } kv_t;
typedef struct { kv_t *p; int n; } kvs_t;
struct note;
typedef struct { char *name; uint16_t type, flags; uint8_t *val; uint32_t len; char **v; int n, idx; struct note *note; } item_t;
typedef struct note { struct db *db; uint32_t id; uint16_t cls; kvs_t kv; item_t **it; int nit; } note_t;
typedef struct db { char *path; kvs_t kv; note_t **nt; int nnt; } db_t;
typedef struct { db_t *db; uint32_t *ids, n; } coll_t;

static coll_t *colls[4096];
static kvs_t env;
static char lasterr[4200];
static locale_t cloc;

static const named_t TYPES[] = { {"text", T_TEXT}, {"textlist", T_TEXTLIST}, {"rfc822text", T_RFC822},
  {"number", T_NUMBER}, {"numberrange", T_NUMBERRANGE}, {"time", T_TIME}, {"timerange", T_TIMERANGE},
  {"formula", T_FORMULA}, {"userid", T_USERID}, {"notereflist", T_REFLIST}, {"notelinklist", T_LINKLIST},
  {"composite", T_COMPOSITE}, {"object", T_OBJECT}, {"viewformat", 5}, {"userdata", T_USERDATA}, {0, 0} };
static const named_t IFLAGS[] = { {"sign", 1}, {"seal", 2}, {"summary", 4}, {"readwriters", 32}, {"names", 64},
  {"placeholder", 256}, {"protected", 512}, {"readers", 1024}, {"unchanged", 4096}, {0, 0} };
static const named_t CLASSES[] = { {"document", 1}, {"info", 2}, {"form", 4}, {"view", 8}, {"icon", 16},
  {"design", 32}, {"acl", 64}, {"helpindex", 128}, {"help", 256}, {"filter", 512}, {"field", 1024},
  {"replformula", 2048}, {"private", 4096}, {"default", 32768}, {0, 0} };
static const named_t LEVELS[] = { {"noaccess", 0}, {"depositor", 1}, {"reader", 2}, {"author", 3},
  {"editor", 4}, {"designer", 5}, {"manager", 6}, {0, 0} };
static const named_t AFLAGS[] = { {"authornocreate", 1}, {"server", 2}, {"nodelete", 4}, {"createpragent", 8},
  {"createprfolder", 16}, {"person", 32}, {"group", 64}, {"createfolder", 128}, {"createlotusscript", 256},
  {"publicreader", 512}, {"publicwriter", 1024}, {"monitorsdisallowed", 2048}, {"releaselockeddoc", 4096},
  {"adminreaderauthor", 16384}, {"adminserver", 32768}, {0, 0} };

/* ---- small helpers ---- */
static const char *kv_get(const kvs_t *s, const char *k) {
  for (int i = 0; i < s->n; i++) if (!strcmp(s->p[i].k, k)) return s->p[i].v;
  return NULL;
}
static void kv_add(kvs_t *s, const char *k, const char *v) {
  s->p = realloc(s->p, (s->n + 1) * sizeof(kv_t));
  s->p[s->n].k = strdup(k); s->p[s->n++].v = strdup(v);
}
static const char *kv_str(const kvs_t *s, const char *k) { const char *v = kv_get(s, k); return v ? v : ""; }

/* OR of the names/numbers in s (separated by ',' or blanks); -1 for an unknown name */
static long parse_bits(const char *s, const named_t *t) {
  long r = 0; char w[64];
  for (s += strspn(s, ", \t"); *s; s += strspn(s, ", \t")) {
    size_t n = strcspn(s, ", \t");
    if (n >= sizeof w) return -1;
    memcpy(w, s, n); w[n] = 0; s += n;
    if (!strcmp(w, "-")) continue;
    if (isdigit((unsigned char)w[0])) { r |= strtol(w, NULL, 0); continue; }
    const named_t *p = t;
    while (p->name && strcasecmp(p->name, w)) p++;
    if (!p->name) return -1;
    r |= p->val;
  }
  return r;
}

/* text-syntax types; list types split on '|' */
static int is_text_type(unsigned t) {
  return t == T_TEXT || t == T_TEXTLIST || t == T_RFC822 || t == T_NUMBER || t == T_NUMBERRANGE || t == T_TIME ||
         t == T_TIMERANGE || t == T_FORMULA || t == T_USERID || t == T_REFLIST || t == T_LINKLIST;
}
static int is_list_type(unsigned t) {
  return t == T_TEXTLIST || t == T_NUMBERRANGE || t == T_TIMERANGE || t == T_REFLIST || t == T_LINKLIST;
}

static void parse_text(item_t *it, const char *s) {
  char *buf = malloc(strlen(s) * 2 + 1), *o = buf;
  it->v = malloc(sizeof(char *)); it->v[0] = buf; it->n = 1; it->len = 2;
  for (; *s; s++) {
    if (*s == '\\' && s[1]) {
      s++;
      if (*s == 'n') { *o++ = '\r'; *o++ = '\n'; } else *o++ = *s == 't' ? '\t' : *s;
    } else if (*s == '|' && is_list_type(it->type)) {
      *o++ = 0; it->v = realloc(it->v, (it->n + 1) * sizeof(char *)); it->v[it->n++] = o;
    } else *o++ = *s;
  }
  *o = 0;
  for (int i = 0; i < it->n; i++) it->len += 2 + strlen(it->v[i]);
}

static int add_hex(item_t *it, const char *s) {
  for (; *s && *s != '#'; s++) {
    if (isspace((unsigned char)*s)) continue;
    if (!isxdigit((unsigned char)s[0]) || !isxdigit((unsigned char)s[1])) return -1;
    char h[3] = { s[0], s[1], 0 }; uint32_t used = it->len - 2; s++;
    if (used && used % 1024 == 0) { it->val = realloc(it->val, used + 1024 + 256); memset(it->val + used, 0, 1024 + 256); }
    it->val[used] = (uint8_t)strtoul(h, NULL, 16); it->len++;
  }
  return 0;
}

static void fmt_mtime(const char *path, char *out) {
  struct stat st; struct tm tm; time_t t = stat(path, &st) ? 0 : st.st_mtime;
  strftime(out, 24, "%Y-%m-%d %H:%M:%S", localtime_r(&t, &tm));
}

static void free_db(db_t *db) {
  for (int i = 0; i < db->nnt; i++) {
    note_t *n = db->nt[i];
    for (int j = 0; j < n->nit; j++) {
      item_t *it = n->it[j];
      if (it->v) free(it->v[0]);
      free(it->v); free(it->val); free(it->name); free(it);
    }
    for (int j = 0; j < n->kv.n; j++) { free(n->kv.p[j].k); free(n->kv.p[j].v); }
    free(n->kv.p); free(n->it); free(n);
  }
  for (int j = 0; j < db->kv.n; j++) { free(db->kv.p[j].k); free(db->kv.p[j].v); }
  free(db->kv.p); free(db->nt); free(db->path); free(db);
}

static STATUS load_error(db_t *db, int line, const char *why) {
  snprintf(lasterr, sizeof lasterr, "%s:%d: %s", db->path, line, why);
  free_db(db);
  return ST_BADFILE;
}

static STATUS load_db(const char *path, db_t **out) {
  FILE *f = fopen(path, "rb");
  if (!f) { snprintf(lasterr, sizeof lasterr, "%.4000s", path); return ST_NOEXIST; }
  db_t *db = calloc(1, sizeof *db);
  char *line = NULL, tm[24]; const char *why = NULL; size_t cap = 0; ssize_t len; int no = 0;
  note_t *note = NULL; item_t *last = NULL;
  db->path = strdup(path);
  while (!why && (len = getline(&line, &cap, f)) >= 0) {
    no++;
    while (len && (line[len - 1] == '\n' || line[len - 1] == '\r')) line[--len] = 0;
    char *p = line + strspn(line, " \t");
    if (!*p || *p == '#') continue;
    if (p != line) { /* continuation of the hex of the last item */
      if (!last || is_text_type(last->type) || add_hex(last, p)) why = "unexpected continuation";
      continue;
    }
    char *eq = strchr(line, '='), *val = "", *tok[4], *save; int nt = 0;
    if (eq) { *eq = 0; val = eq[1] == ' ' ? eq + 2 : eq + 1; }
    for (char *t = strtok_r(line, " \t", &save); t && nt < 4; t = strtok_r(NULL, " \t", &save)) tok[nt++] = t;
    if (nt == 1 && eq) {
      if (!strcmp(tok[0], "note")) {
        long c = parse_bits(val, CLASSES);
        if (c <= 0) { why = "bad note class"; continue; }
        note = calloc(1, sizeof *note); note->db = db; note->cls = (uint16_t)c;
        db->nt = realloc(db->nt, (db->nnt + 1) * sizeof(note_t *)); db->nt[db->nnt++] = note;
        note->id = 4 * db->nnt; last = NULL;
      } else kv_add(note ? &note->kv : &db->kv, tok[0], val);
    } else if (nt >= 2 && nt <= 3 && note) {
      long t = parse_bits(tok[1], TYPES), fl = nt == 3 ? parse_bits(tok[2], IFLAGS) : 0;
      if (t < 0 || fl < 0) { why = "bad item type or flags"; continue; }
      item_t *it = last = calloc(1, sizeof *it);
      it->name = strdup(tok[0]); it->type = (uint16_t)t; it->flags = (uint16_t)fl; it->note = note; it->len = 2;
      it->idx = note->nit;
      note->it = realloc(note->it, (note->nit + 1) * sizeof(item_t *)); note->it[note->nit++] = it;
      if (is_text_type(it->type)) parse_text(it, val);
      else if (it->val = calloc(1, 1024 + 256), add_hex(it, val)) why = "bad hex";
    } else why = "bad line";
  }
  fclose(f); free(line);
  if (why) return load_error(db, no, why);
  fmt_mtime(path, tm);
  if (!kv_get(&db->kv, "created")) kv_add(&db->kv, "created", tm);
  if (!kv_get(&db->kv, "modified")) kv_add(&db->kv, "modified", tm);
  for (int i = 0; i < db->nnt; i++) {
    note_t *n = db->nt[i]; char u[33];
    if (!kv_get(&n->kv, "unid")) { snprintf(u, sizeof u, "%024X%08X", 0, n->id); kv_add(&n->kv, "unid", u); }
    if (!kv_get(&n->kv, "created")) kv_add(&n->kv, "created", kv_get(&db->kv, "created"));
    if (!kv_get(&n->kv, "modified")) kv_add(&n->kv, "modified", kv_get(&n->kv, "created"));
    if (!kv_get(&n->kv, "accessed")) kv_add(&n->kv, "accessed", kv_get(&n->kv, "modified"));
  }
  *out = db;
  return 0;
}

/* malloc'd UTF-8 copy of n bytes; invalid UTF-8 bytes become '?' (Mono rejects them) */
static char *dup_utf8(const char *s, size_t n) {
  char *r = malloc(n + 1); const unsigned char *u = (const unsigned char *)s;
  size_t i = 0;
  while (i < n) {
    int k = u[i] < 0x80 ? 1 : (u[i] & 0xE0) == 0xC0 && u[i] >= 0xC2 ? 2 : (u[i] & 0xF0) == 0xE0 ? 3 : (u[i] & 0xF8) == 0xF0 && u[i] < 0xF5 ? 4 : 0;
    int ok = k && i + k <= n;
    for (int j = 1; ok && j < k; j++) ok = (u[i + j] & 0xC0) == 0x80;
    if (!ok) { r[i++] = '?'; continue; }
    memcpy(r + i, s + i, k); i += k;
  }
  r[n] = 0;
  return r;
}
static STATUS out_str(char **o, const char *s) { *o = dup_utf8(s ? s : "", s ? strlen(s) : 0); return 0; }

static item_t *ITEM(BLOCKID b) { return (item_t *)(uintptr_t)((uint64_t)b.pool | (uint64_t)b.block << 32); }
static BLOCKID BID(item_t *it) { BLOCKID b = { (uint32_t)(uintptr_t)it, (uint16_t)((uint64_t)(uintptr_t)it >> 32) }; return b; }
static const char *first(item_t *it) { return it && it->n ? it->v[0] : NULL; }

static item_t *find_item(note_t *n, const char *name, int from) {
  for (int i = from; i < n->nit; i++) if (!name || !strcasecmp(n->it[i]->name, name)) return n->it[i];
  return NULL;
}

/* does a design note carry the name (in $TITLE, '|'-separated, trimmed, any case)? */
static int has_name(note_t *n, const char *name) {
  item_t *t = find_item(n, "$TITLE", 0);
  for (int i = 0; t && i < t->n; i++) {
    const char *s = t->v[i];
    while (*s) {
      size_t l = strcspn(s, "|"), b = strspn(s, " ");
      size_t e = l; while (e > b && s[e - 1] == ' ') e--;
      if (e - b == strlen(name) && !strncasecmp(s + b, name, e - b)) return 1;
      s += l; if (*s) s++;
    }
  }
  return 0;
}
static STATUS find_design(db_t *db, uint16_t cls, const char *name, uint32_t *nid) {
  for (int i = 0; db && i < db->nnt; i++)
    if ((db->nt[i]->cls & 0x6FFF) == cls && (!name || has_name(db->nt[i], name))) { *nid = db->nt[i]->id; return 0; }
  *nid = 0;
  return db ? ST_NOT_FOUND : ST_BADARG;
}

/* ---- init / env / status ---- */
uint16_t Initialize(void) { if (!cloc) cloc = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0); return 0; }
void Terminate(void) {}
uint16_t InitThread(void) { return Initialize(); }
void TermThread(void) {}
char *GetEnvironmentString(const char *k) { char *r; out_str(&r, kv_get(&env, k)); return r; }
void SetEnvironmentString(const char *k, const char *v) {
  for (int i = 0; i < env.n; i++) if (!strcmp(env.p[i].k, k)) { free(env.p[i].v); env.p[i].v = strdup(v); return; }
  kv_add(&env, k, v);
}
uint16_t GetErrorCode(uint16_t s) { return s & 0x3FFF; }
char *STATUS2BSTR(uint16_t s) {
  const char *m;
  char buf[4300];
  switch (s & 0x3FFF) {
    case 0: m = "No error"; break;
    case ST_NOEXIST: m = "File does not exist"; break;
    case ST_BADFILE: m = "Database file is damaged"; break;
    case ST_IO: m = "File cannot be written"; break;
    case ST_BADARG: m = "Invalid handle or argument"; break;
    case ST_BADTYPE: m = "Item is not of this data type"; break;
    case ST_FORMULA: m = "Selection formula cannot be evaluated"; break;
    case ST_ITEM_NOT_FOUND: m = "Note item not found"; break;
    case ST_NOT_FOUND: m = "Entry not found in index"; break;
    default: m = "Unknown error";
  }
  if ((s == ST_NOEXIST || s == ST_BADFILE) && *lasterr) snprintf(buf, sizeof buf, "%s: %s", m, lasterr);
  else snprintf(buf, sizeof buf, "%s", m);
  return dup_utf8(buf, strlen(buf));
}

/* ---- database ---- */
uint16_t OpenDatabase(const char *server, const char *path, db_t **h) {
  char full[8200], *q;
  *h = NULL;
  if (!path || !*path) return ST_NOEXIST;
  if (path[0] == '/') snprintf(full, sizeof full, "%s", path);
  else {
    const char *dir = getenv("NOTES_DATA"); char lib[4096] = "."; Dl_info di;
    if (!dir && dladdr((void *)OpenDatabase, &di) && di.dli_fname) {
      snprintf(lib, sizeof lib, "%s", di.dli_fname);
      if ((q = strrchr(lib, '/'))) *q = 0; else strcpy(lib, ".");
    }
    snprintf(full, sizeof full, "%s/%s", dir ? dir : lib, path);
  }
  for (q = full; *q; q++) if (*q == '\\') *q = '/';
  Initialize();
  return load_db(full, h);
}
uint16_t CloseDatabase(db_t *db) { if (!db) return ST_BADARG; free_db(db); return 0; }
static uint16_t db_text(db_t *db, const char *k, char **s) { if (!db) { *s = NULL; return ST_BADARG; } return out_str(s, kv_get(&db->kv, k)); }
uint16_t GetDatabaseTitle(db_t *db, char **s) { return db_text(db, "title", s); }
uint16_t GetDatabaseCategories(db_t *db, char **s) { return db_text(db, "categories", s); }
uint16_t GetDatabaseClass(db_t *db, char **s) { return db_text(db, "templateclass", s); }
uint16_t GetDatabaseDesignClass(db_t *db, char **s) { return db_text(db, "designclass", s); }
uint16_t GetDatabaseReplicaID(db_t *db, char **s) { return db_text(db, "replicaid", s); }
uint16_t GetDatabaseCreated(db_t *db, char **s) { return db_text(db, "created", s); }
uint16_t GetDatabaseModified(db_t *db, char **s) { return db_text(db, "modified", s); }
uint16_t GetDatabaseFullPath(db_t *db, char **s) {
  char buf[4096];
  if (!db) { *s = NULL; return ST_BADARG; }
  return out_str(s, realpath(db->path, buf) ? buf : db->path);
}
static uint16_t db_num(db_t *db, const char *k, unsigned long *v) { if (!db) return ST_BADARG; *v = strtoul(kv_str(&db->kv, k), NULL, 0); return 0; }
uint16_t GetDatabaseBuildVersion(db_t *db, uint16_t *w) { unsigned long v = 0; STATUS s = db_num(db, "buildversion", &v); *w = (uint16_t)v; return s; }
uint16_t GetDatabaseODSVersion(db_t *db, uint16_t *w) { unsigned long v = 0; STATUS s = db_num(db, "odsversion", &v); *w = (uint16_t)v; return s; }
uint16_t GetDatabaseCurrentSize(db_t *db, uint32_t *d) { unsigned long v = 0; STATUS s = db_num(db, "currentsize", &v); *d = (uint32_t)v; return s; }
uint16_t GetDatabaseAllocatedSize(db_t *db, uint32_t *d) { unsigned long v = 0; STATUS s = db_num(db, "allocatedsize", &v); *d = (uint32_t)v; return s; }

uint16_t EnumAccessControlList(db_t *db, void (*cb)(const char *, uint16_t, void *, uint16_t)) {
  if (!db) return ST_BADARG;
  for (int i = 0; i < db->kv.n; i++) {
    if (strcmp(db->kv.p[i].k, "acl")) continue;
    char *s = strdup(db->kv.p[i].v), *tok[3], *save = NULL; uint8_t priv[10] = { 0 };
    tok[0] = strtok_r(s, " ", &save); tok[1] = strtok_r(NULL, " ", &save); tok[2] = strtok_r(NULL, " ", &save);
    const char *name = save ? save + strspn(save, " ") : NULL;
    long lv = tok[0] ? parse_bits(tok[0], LEVELS) : -1, fl = tok[1] ? parse_bits(tok[1], AFLAGS) : -1;
    if (lv < 0 || fl < 0 || !tok[2] || !name || !*name) { free(s); snprintf(lasterr, sizeof lasterr, "%s: acl = %s", db->path, db->kv.p[i].v); return ST_BADFILE; }
    /* roles: bit i+5 for role i of the database's "roles" list */
    const char *roles = kv_str(&db->kv, "roles");
    for (char *r = strtok_r(tok[2], ",", &save); r; r = strtok_r(NULL, ",", &save)) {
      int k = 0; const char *p = roles;
      while (*p) {
        size_t l = strcspn(p, ",");
        if (l == strlen(r) && !strncmp(p, r, l) && k + 5 < 80) priv[(k + 5) / 8] |= 1 << ((k + 5) % 8);
        p += l; if (*p) p++; k++;
      }
    }
    cb(name, (uint16_t)lv, priv, (uint16_t)fl);
    free(s);
  }
  return 0;
}

/* ---- design lookup ---- */
uint16_t GetDesignView(db_t *db, uint32_t *nid) { *nid = NOTEID_DESIGN; return db ? 0 : ST_BADARG; }
uint16_t FindView(db_t *db, const char *name, uint32_t *nid) { return find_design(db, C_VIEW, name, nid); }
uint16_t FindFormDesignDocument(db_t *db, const char *name, uint32_t *nid) { return find_design(db, C_FORM, name, nid); }
uint16_t GetHelpAboutDocument(db_t *db, uint32_t *nid) { return find_design(db, C_INFO, NULL, nid); }
uint16_t GetHelpUsingDocument(db_t *db, uint32_t *nid) { return find_design(db, C_HELP, NULL, nid); }

/* ---- collections ---- */
static note_t *note_by_id(db_t *db, uint32_t nid) {
  return db && nid >= 4 && nid % 4 == 0 && nid / 4 <= (uint32_t)db->nnt ? db->nt[nid / 4 - 1] : NULL;
}
uint16_t OpenDocumentCollection(db_t *data, db_t *viewdb, uint32_t nidView, int32_t flag, uint16_t *h) {
  int design = nidView == NOTEID_DESIGN && viewdb == data;
  *h = 0;
  if (!data) return ST_BADARG;
  if (!design) {
    note_t *v = note_by_id(viewdb, nidView);
    const char *f = v ? first(find_item(v, "$Formula", 0)) : NULL;
    if (!v) return ST_NOT_FOUND;
    if (!f || strcasecmp(f + strspn(f, " "), "SELECT @All")) return ST_FORMULA;
  }
  coll_t *c = calloc(1, sizeof *c);
  c->db = data; c->ids = malloc((data->nnt + 1) * sizeof(uint32_t));
  for (int i = 0; i < data->nnt; i++)
    if (((data->nt[i]->cls & 0x6FFF) == C_DOCUMENT) != design) c->ids[c->n++] = data->nt[i]->id;
  for (int i = 0; i < 4096; i++)
    if (__sync_bool_compare_and_swap(&colls[i], NULL, c)) { *h = (uint16_t)(i + 1); return 0; }
  free(c->ids); free(c);
  return ST_BADARG;
}
static coll_t *COLL(uint16_t h) { return h && h <= 4096 ? colls[h - 1] : NULL; }
uint16_t CloseDocumentCollection(uint16_t h) {
  coll_t *c = COLL(h);
  if (!c) return ST_BADARG;
  colls[h - 1] = NULL; free(c->ids); free(c);
  return 0;
}
uint16_t GetDocumentCollectionCount(uint16_t h, uint32_t *n) { coll_t *c = COLL(h); *n = c ? c->n : 0; return c ? 0 : ST_BADARG; }
uint16_t NextDocumentCollectionEntry(uint16_t h, COLLECTIONPOSITION *pos, uint32_t *nid, int32_t *found) {
  coll_t *c = COLL(h);
  *nid = 0; *found = 0;
  if (!c) return ST_BADARG;
  if (pos->Tumbler[0] < c->n) { *nid = c->ids[pos->Tumbler[0]++]; *found = 1; }
  return 0;
}

/* ---- documents ---- */
uint16_t OpenDocument(db_t *db, uint32_t nid, note_t **h) { *h = note_by_id(db, nid); return *h ? 0 : ST_NOT_FOUND; }
uint16_t CloseDocument(note_t *n) { return n ? 0 : ST_BADARG; }
uint16_t GetDocumentClass(note_t *n, uint16_t *c) { *c = n ? n->cls : 0; return n ? 0 : ST_BADARG; }
uint16_t GetDocumentDesignFlags(note_t *n, char **s) { return out_str(s, n ? first(find_item(n, "$Flags", 0)) : NULL); }
uint16_t GetDocumentUNID(note_t *n, char **s) { return out_str(s, kv_get(&n->kv, "unid")); }
uint16_t GetDocumentCreated(note_t *n, char **s) { return out_str(s, kv_get(&n->kv, "created")); }
uint16_t GetDocumentModified(note_t *n, char **s) { return out_str(s, kv_get(&n->kv, "modified")); }
uint16_t GetDocumentAccessed(note_t *n, char **s) { return out_str(s, kv_get(&n->kv, "accessed")); }
uint16_t GetDocumentAuthor(note_t *n, char **s) {
  const char *a = kv_get(&n->kv, "author");
  out_str(s, a);
  return a ? 0 : ST_ITEM_NOT_FOUND;
}

/* ---- items ---- */
static uint16_t item_out(item_t *it, BLOCKID *bid, uint16_t *type) {
  if (!it) { memset(bid, 0, sizeof *bid); *type = 0; return ST_ITEM_NOT_FOUND; }
  *bid = BID(it); *type = it->type;
  return 0;
}
uint16_t GetItemInfoFirst(note_t *n, const char *name, BLOCKID *bid, uint16_t *type) {
  return item_out(n ? find_item(n, name, 0) : NULL, bid, type);
}
uint16_t GetItemInfoNext(note_t *n, BLOCKID prev, const char *name, BLOCKID *bid, uint16_t *type) {
  item_t *p = ITEM(prev);
  return item_out(n && p ? find_item(n, name, p->idx + 1) : NULL, bid, type);
}
uint16_t GetItemInfoDetail(note_t *n, BLOCKID b, char **name, uint16_t *flags, BLOCKID *val, uint32_t *len) {
  item_t *it = ITEM(b);
  *flags = it->flags; *val = b; *len = it->len;
  return out_str(name, it->name);
}
uint16_t GetItemConvertedText(uint16_t type, BLOCKID b, uint32_t len, char **s) {
  item_t *it = ITEM(b);
  size_t l = 1;
  for (int i = 0; i < it->n; i++) l += strlen(it->v[i]) + 2;
  char *r = calloc(1, l);
  for (int i = 0; i < it->n; i++) { if (i) strcat(r, ", "); strcat(r, it->v[i]); }
  out_str(s, r); free(r);
  return 0;
}
static uint16_t list_count(BLOCKID b, uint16_t *n) { item_t *it = ITEM(b); *n = (uint16_t)it->n; return is_text_type(it->type) ? 0 : ST_BADTYPE; }
static uint16_t list_value(BLOCKID b, uint16_t i, char **s) {
  item_t *it = ITEM(b);
  if (!is_text_type(it->type) || i >= it->n) { *s = NULL; return ST_BADARG; }
  return out_str(s, it->v[i]);
}
uint16_t GetItemTextValue(BLOCKID b, uint32_t len, char **s) { return out_str(s, first(ITEM(b))); }
uint16_t GetItemTextListCount(BLOCKID b, uint16_t *n) { return list_count(b, n); }
uint16_t GetItemTextListValue(BLOCKID b, uint16_t i, char **s) { return list_value(b, i, s); }
uint16_t GetItemNumberRangeCount(BLOCKID b, uint16_t *n) { return list_count(b, n); }
uint16_t GetItemTimeRangeCount(BLOCKID b, uint16_t *n) { return list_count(b, n); }
uint16_t GetItemTimeRangeValue(BLOCKID b, uint16_t i, char **s) { return list_value(b, i, s); }
uint16_t GetItemRefListCount(BLOCKID b, uint16_t *n) { return list_count(b, n); }
uint16_t GetItemRefListValue(BLOCKID b, uint16_t i, char **s) { return list_value(b, i, s); }
uint16_t GetItemLinkListCount(BLOCKID b, uint16_t *n) { return list_count(b, n); }
uint16_t GetItemLinkListValue(BLOCKID b, uint16_t i, char **s) {
  item_t *it = ITEM(b); char buf[256];
  if (it->type != T_LINKLIST || i >= it->n) { *s = NULL; return ST_BADARG; }
  snprintf(buf, sizeof buf, "notes:///%s", it->v[i]);
  return out_str(s, buf);
}
uint16_t GetItemNumberRangeValue(BLOCKID b, uint16_t i, double *d) {
  item_t *it = ITEM(b);
  *d = 0;
  if (!is_text_type(it->type) || i >= it->n) return ST_BADARG;
  Initialize(); *d = strtod_l(it->v[i], NULL, cloc);
  return 0;
}
uint16_t GetItemNumberValue(BLOCKID b, double *d) { return GetItemNumberRangeValue(b, 0, d); }
uint16_t GetItemTimeValue(BLOCKID b, char **s) { return out_str(s, first(ITEM(b))); }
uint16_t GetItemFormulaValue(BLOCKID b, char **s) { return out_str(s, first(ITEM(b))); }
uint16_t GetItemUserDataName(BLOCKID b, char **s) {
  item_t *it = ITEM(b);
  if (it->type != T_USERDATA || it->len < 3 || it->val[0] > it->len - 3) { *s = NULL; return ST_BADTYPE; }
  *s = dup_utf8((char *)it->val + 1, it->val[0]);
  return 0;
}
void *LockItemValueBlock(BLOCKID b, uint32_t off) { item_t *it = ITEM(b); return it->val && off <= it->len - 2 ? it->val + off : NULL; }
void UnlockItemValueBlock(BLOCKID b) {}
uint16_t GetItemOffsetString(BLOCKID b, uint32_t off, uint16_t l, char **s) {
  item_t *it = ITEM(b);
  if (!it->val || (uint64_t)off + l > it->len - 2) { *s = NULL; return ST_BADARG; }
  *s = dup_utf8((char *)it->val + off, l);
  return 0;
}
uint16_t GetItemOffsetFormula(BLOCKID b, uint32_t off, char **s) {
  item_t *it = ITEM(b);
  if (!it->val || off > it->len - 2) { *s = NULL; return ST_BADARG; }
  *s = dup_utf8((char *)it->val + off, strnlen((char *)it->val + off, it->len - 2 - off));
  return 0;
}

static uint16_t copy_file(note_t *n, const char *name, const char *dst) {
  char src[4096], buf[65536]; size_t k;
  if (!n || !name || !dst) return ST_BADARG;
  snprintf(src, sizeof src, "%s.files/%s/%s", n->db->path, kv_get(&n->kv, "unid"), name);
  FILE *in = fopen(src, "rb"), *out;
  if (!in) { snprintf(lasterr, sizeof lasterr, "%.4000s", src); return ST_NOEXIST; }
  if (!(out = fopen(dst, "wb"))) { fclose(in); return ST_IO; }
  while ((k = fread(buf, 1, sizeof buf, in)) > 0) if (fwrite(buf, 1, k, out) != k) break;
  int bad = ferror(in) || fclose(out); fclose(in);
  return bad ? ST_IO : 0;
}
uint16_t ExtractItemObjectValue(note_t *n, BLOCKID b, const char *path) {
  item_t *it = ITEM(b); char name[1024]; uint16_t otype, l;
  if (it->type != T_OBJECT || it->len - 2 < 36) return ST_BADTYPE;
  memcpy(&otype, it->val, 2); memcpy(&l, it->val + 6, 2);
  if (otype != 0 || 36 + (uint32_t)l > it->len - 2 || l >= sizeof name) return ST_BADTYPE;
  memcpy(name, it->val + 36, l); name[l] = 0;
  return copy_file(n, name, path);
}
uint16_t ExtractItemOleObjectValue(note_t *n, const char *name, const char *path) { return copy_file(n, name, path); }

/* ---- CD records ---- */
uint16_t EnumCDRecordList(BLOCKID b, uint32_t len, void (*cb)(void *, uint16_t, uint32_t)) {
  item_t *it = ITEM(b);
  uint8_t *p = it->val, *end = it->val + it->len - 2;
  while (p && p + 2 <= end) {
    uint16_t sig, type; uint32_t rl;
    if (p[1] == 0xFF) { memcpy(&sig, p, 2); type = sig; if (p + 4 > end) break; memcpy(&sig, p + 2, 2); rl = sig; }
    else if (p[1] == 0) { type = p[0]; if (p + 6 > end) break; memcpy(&rl, p + 2, 4); }
    else { type = p[0]; rl = p[1]; }
    if (rl < 2 || rl > (uint32_t)(end - p)) break;
    cb(p, type, rl);
    p += rl + (rl & 1);
  }
  return p && p < end ? ST_BADFILE : 0;
}
/* answered as a BSTR: the texts of CD records hold NUL separators (file hotspots, CD_LINK2) */
uint16_t GetCDRecordString(uint8_t *rec, uint32_t off, uint32_t len, uint16_t **s) {
  char *u = dup_utf8((char *)rec + off, len);
  uint32_t *b = malloc(4 + 2 * len + 2), n = 0;
  uint16_t *w = (uint16_t *)(b + 1);
  for (const unsigned char *p = (unsigned char *)u, *e = p + len; p < e;) {
    uint32_t c = *p++;
    int k = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
    if (k) c &= 0x3F >> k;
    while (k-- && p < e) c = c << 6 | (*p++ & 0x3F);
    if (c >= 0x10000) { c -= 0x10000; w[n++] = (uint16_t)(0xD800 | c >> 10); c = 0xDC00 | (c & 0x3FF); }
    w[n++] = (uint16_t)c;
  }
  free(u);
  w[n] = 0; b[0] = 2 * n; *s = w;
  return 0;
}
uint16_t GetCDRecordSZString(uint8_t *rec, uint32_t off, uint32_t max, char **s) { *s = dup_utf8((char *)rec + off, strnlen((char *)rec + off, max)); return 0; }
uint16_t GetCDRecordFormula(uint8_t *rec, uint32_t off, char **s) { return out_str(s, (char *)rec + off); }
uint16_t GetCDRecordWord(uint8_t *rec, uint32_t off, uint16_t *w) { memcpy(w, rec + off, 2); return 0; }
uint16_t GetCDRecordByte(uint8_t *rec, uint32_t off, uint8_t *b) { *b = rec[off]; return 0; }

/* ---- fonts: FONTID = Face | Attrib << 8 | Color << 16 | PointSize << 24 ---- */
#define ATTR(f) (((f) >> 8) & 0xFF)
uint8_t GetFontFaceID(uint32_t f) { return f & 0xFF; }
uint8_t GetFontColor(uint32_t f) { return (f >> 16) & 0xFF; }
uint8_t GetFontSize(uint32_t f) { return f >> 24; }
int32_t IsFontBold(uint32_t f) { return (ATTR(f) & 0x01) != 0; }
int32_t IsFontItalic(uint32_t f) { return (ATTR(f) & 0x02) != 0; }
int32_t IsFontUnderline(uint32_t f) { return (ATTR(f) & 0x04) != 0; }
int32_t IsFontStrikeOut(uint32_t f) { return (ATTR(f) & 0x08) != 0; }
int32_t IsFontSuperScript(uint32_t f) { return (ATTR(f) & 0x90) == 0x10; }
int32_t IsFontSubScript(uint32_t f) { return (ATTR(f) & 0xA0) == 0x20; }
int32_t IsFontEffect(uint32_t f) { return (ATTR(f) & 0x80) != 0; }
int32_t IsFontEmboss(uint32_t f) { return (ATTR(f) & 0xB0) == 0x90; }
int32_t IsFontExtrude(uint32_t f) { return (ATTR(f) & 0xB0) == 0xA0; }
int32_t IsFontPlain(uint32_t f) { return ATTR(f) == 0; }
