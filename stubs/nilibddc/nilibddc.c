/* Stand-in for National Instruments' TDM C library (nilibddc.dll), with the entry points that
   TwinCAT.Scope2.Export.Diadem (CommonTdms) calls. Files, channel groups, channels, their
   properties and appended values are kept in memory; DDC_SaveFile writes them as a TDMS file
   (one segment: lead-in, metadata, raw data, little-endian) and its "_index" file (lead-in and
   metadata). Handles are checked against the open files. Time components are taken as UTC.
   SetDllDirectory stands in for kernel32's, which the assembly's dllmap points here. */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

enum { NoError = 0, OutOfMemory = -6201, InvalidArgument = -6202, InvalidDataType = -6203,
       InvalidFileHandle = -6206, InvalidChannelGroupHandle = -6207, InvalidChannelHandle = -6208,
       StorageCouldNotBeOpened = -6211, FileAlreadyExists = -6212, PropertyDoesNotExist = -6213,
       NotImplemented = -6217, CouldNotSaveFile = -6218, MaximumNumberOfDataValuesExceeded = -6219,
       InvalidChannelName = -6220, DuplicateChannelName = -6221, InvalidTimeValue = -6225,
       PropertyDataTypeMismatch = -6227, ChannelDataTypeMismatch = -6228 };

/* TDMS data type codes */
enum { T_I16 = 2, T_I32 = 3, T_U8 = 5, T_SGL = 9, T_DBL = 10, T_STR = 0x20, T_TIME = 0x44 };
enum { K_FILE = 1, K_GROUP = 2, K_CHANNEL = 3 };

typedef struct Buf { unsigned char *p; size_t n, cap; int fail; } Buf;

static void put(Buf *b, const void *src, size_t n)
{
    if (b->fail || n == 0) return;
    if (b->n + n > b->cap) {
        size_t cap = b->cap ? b->cap : 64;
        while (cap < b->n + n) cap *= 2;
        unsigned char *p = realloc(b->p, cap);
        if (!p) { b->fail = 1; return; }
        b->p = p; b->cap = cap;
    }
    memcpy(b->p + b->n, src, n);
    b->n += n;
}

static void put_le(Buf *b, uint64_t v, int size)
{
    unsigned char t[8];
    for (int i = 0; i < size; i++) t[i] = (unsigned char)(v >> (8 * i));
    put(b, t, size);
}

/* one value in host byte order, written little-endian */
static void put_host(Buf *b, const void *v, int size)
{
    static const uint16_t one = 1;
    const unsigned char *s = v;
    unsigned char t[8];
    for (int i = 0; i < size; i++) t[i] = *(const unsigned char *)&one ? s[i] : s[size - 1 - i];
    put(b, t, size);
}

static void put_str(Buf *b, const char *s, size_t n)
{
    put_le(b, n, 4);
    put(b, s, n);
}

typedef struct Prop { struct Prop *next; char *name; int type; Buf val; } Prop;

typedef struct Node {
    struct Node *next, *children;
    int kind, type; /* type: TDMS type of a channel's values */
    char *name;     /* the path of a file */
    Prop *props;
    uint64_t count;
    Buf data, ends; /* values; end offsets of string values */
} Node;

static Node *files;

static Node *find(void *h, int kind)
{
    for (Node *f = files; f; f = f->next) {
        if (kind == K_FILE && f == h) return f;
        for (Node *g = f->children; g; g = g->next) {
            if (kind == K_GROUP && g == h) return g;
            for (Node *c = g->children; kind == K_CHANNEL && c; c = c->next)
                if (c == h) return c;
        }
    }
    return NULL;
}

static void free_node(Node *n)
{
    while (n) {
        Node *next = n->next;
        free_node(n->children);
        for (Prop *p = n->props, *q; p; p = q) { q = p->next; free(p->name); free(p->val.p); free(p); }
        free(n->name); free(n->data.p); free(n->ends.p); free(n);
        n = next;
    }
}

/* the type of a property that each node of the kind has without being created */
static int predefined(int kind, const char *name)
{
    if (!strcmp(name, "description")) return T_STR;
    if (kind == K_FILE) {
        if (!strcmp(name, "name") || !strcmp(name, "title") || !strcmp(name, "author")) return T_STR;
        if (!strcmp(name, "datetime")) return T_TIME;
    }
    if (kind == K_CHANNEL) {
        if (!strcmp(name, "unit_string")) return T_STR;
        if (!strcmp(name, "minimum") || !strcmp(name, "maximum")) return T_DBL;
    }
    return 0;
}

/* Create adds the property or replaces it; Set changes an existing or predefined one of that type. */
static int set_prop(Node *n, const char *name, int type, Buf *val, int create)
{
    Prop *p, **tail = &n->props;
    int ret = NoError;
    if (val->fail) ret = OutOfMemory;
    else if (!name || !*name) ret = InvalidArgument;
    else {
        for (p = n->props; p && strcmp(p->name, name); p = p->next) tail = &p->next;
        int known = p ? p->type : predefined(n->kind, name);
        if (!create && !known) ret = PropertyDoesNotExist;
        else if (!create && known != type) ret = PropertyDataTypeMismatch;
        else if (!p && (!(p = calloc(1, sizeof *p)) || !(p->name = strdup(name)))) { free(p); ret = OutOfMemory; }
        else {
            *tail = p;
            free(p->val.p);
            p->type = type; p->val = *val;
            return NoError;
        }
    }
    free(val->p);
    return ret;
}

static int prop_num(void *h, int kind, const char *name, int type, const void *v, int size, int create)
{
    Node *n = find(h, kind);
    if (!n) return kind == K_FILE ? InvalidFileHandle : kind == K_GROUP ? InvalidChannelGroupHandle : InvalidChannelHandle;
    Buf b = {0};
    put_host(&b, v, size);
    return set_prop(n, name, type, &b, create);
}

static int prop_str(void *h, int kind, const char *name, const char *v, int create)
{
    Node *n = find(h, kind);
    if (!n) return kind == K_FILE ? InvalidFileHandle : kind == K_GROUP ? InvalidChannelGroupHandle : InvalidChannelHandle;
    if (!v) return InvalidArgument;
    Buf b = {0};
    put_str(&b, v, strlen(v));
    return set_prop(n, name, T_STR, &b, create);
}

#define PROPERTY_ENTRIES(Op, Level, Kind, Create) \
    EXPORT int DDC_##Op##Level##PropertyUInt8(void *h, const char *n, uint8_t v) { return prop_num(h, Kind, n, T_U8, &v, 1, Create); } \
    EXPORT int DDC_##Op##Level##PropertyInt16(void *h, const char *n, int16_t v) { return prop_num(h, Kind, n, T_I16, &v, 2, Create); } \
    EXPORT int DDC_##Op##Level##PropertyInt32(void *h, const char *n, int32_t v) { return prop_num(h, Kind, n, T_I32, &v, 4, Create); } \
    EXPORT int DDC_##Op##Level##PropertyFloat(void *h, const char *n, float v) { return prop_num(h, Kind, n, T_SGL, &v, 4, Create); } \
    EXPORT int DDC_##Op##Level##PropertyDouble(void *h, const char *n, double v) { return prop_num(h, Kind, n, T_DBL, &v, 8, Create); } \
    EXPORT int DDC_##Op##Level##PropertyString(void *h, const char *n, const char *v) { return prop_str(h, Kind, n, v, Create); }

PROPERTY_ENTRIES(Create, File, K_FILE, 1)
PROPERTY_ENTRIES(Create, ChannelGroup, K_GROUP, 1)
PROPERTY_ENTRIES(Create, Channel, K_CHANNEL, 1)
PROPERTY_ENTRIES(Set, File, K_FILE, 0)
PROPERTY_ENTRIES(Set, ChannelGroup, K_GROUP, 0)
PROPERTY_ENTRIES(Set, Channel, K_CHANNEL, 0)

static int64_t days_from_civil(int64_t y, unsigned m, unsigned d)
{
    y -= m <= 2;
    int64_t era = (y >= 0 ? y : y - 399) / 400;
    unsigned yoe = (unsigned)(y - era * 400);
    unsigned doy = (153 * (m > 2 ? m - 3 : m + 9) + 2) / 5 + d - 1;
    return era * 146097 + (int64_t)(yoe * 365 + yoe / 4 - yoe / 100 + doy) - 719468;
}

/* a TDMS time stamp: fractions of a second in 2^-64, then seconds since 1904-01-01 00:00 UTC */
static int put_time(Buf *b, unsigned y, unsigned mo, unsigned d, unsigned h, unsigned mi, unsigned s, double ms)
{
    static const unsigned char mdays[] = { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    int leap = (y % 4 == 0 && y % 100 != 0) || y % 400 == 0;
    if (y < 1 || mo < 1 || mo > 12 || d < 1 || d > mdays[mo - 1] || (mo == 2 && d == 29 && !leap)
        || h > 23 || mi > 59 || s > 59 || !(ms >= 0 && ms < 1000))
        return InvalidTimeValue;
    int64_t secs = (days_from_civil(y, mo, d) - days_from_civil(1904, 1, 1)) * 86400 + h * 3600 + mi * 60 + s;
    double frac = ldexp(ms / 1000.0, 64);
    put_le(b, frac >= 18446744073709551615.0 ? UINT64_MAX : (uint64_t)frac, 8);
    put_le(b, (uint64_t)secs, 8);
    return NoError;
}

EXPORT int DDC_SetFilePropertyTimestampComponents(void *h, const char *name, uint16_t year, uint16_t month,
    uint16_t day, uint16_t hour, uint16_t minute, uint16_t second, double milliSecond)
{
    Node *n = find(h, K_FILE);
    if (!n) return InvalidFileHandle;
    Buf b = {0};
    int ret = put_time(&b, year, month, day, hour, minute, second, milliSecond);
    if (ret < 0) { free(b.p); return ret; }
    return set_prop(n, name, T_TIME, &b, 0);
}

static Node *new_node(int kind, const char *name)
{
    Node *n = calloc(1, sizeof *n);
    if (n && !(n->name = strdup(name))) { free(n); n = NULL; }
    if (n) n->kind = kind;
    return n;
}

static int add_string_props(Node *n, const char *const *names, const char *const *values, int count)
{
    for (int i = 0; i < count; i++) {
        if (!values[i]) continue;
        Buf b = {0};
        put_str(&b, values[i], strlen(values[i]));
        int ret = set_prop(n, names[i], T_STR, &b, 1);
        if (ret < 0) return ret;
    }
    return NoError;
}

EXPORT int DDC_CreateFile(const char *filePath, const char *fileType, const char *name, const char *description,
    const char *title, const char *author, void **file)
{
    static const char *const names[] = { "name", "description", "title", "author" };
    if (!filePath || !*filePath || !file) return InvalidArgument;
    if (fileType && strcmp(fileType, "TDMS")) return NotImplemented;
    FILE *f = fopen(filePath, "rb");
    if (f) { fclose(f); return FileAlreadyExists; }
    if (!(f = fopen(filePath, "wb"))) return StorageCouldNotBeOpened;
    fclose(f);
    Node *n = new_node(K_FILE, filePath);
    if (!n) return OutOfMemory;
    const char *values[] = { name, description, title, author };
    int ret = add_string_props(n, names, values, 4);
    if (ret < 0) { free_node(n); return ret; }
    n->next = files; files = n;
    *file = n;
    return NoError;
}

static int add_child(Node *parent, Node *n, void **handle)
{
    Node **tail = &parent->children;
    while (*tail) tail = &(*tail)->next;
    *tail = n;
    *handle = n;
    return NoError;
}

static Node *child(Node *parent, const char *name)
{
    Node *c = parent->children;
    while (c && strcmp(c->name, name)) c = c->next;
    return c;
}

EXPORT int DDC_AddChannelGroup(void *file, const char *name, const char *description, void **group)
{
    static const char *const names[] = { "description" };
    Node *f = find(file, K_FILE);
    if (!f) return InvalidFileHandle;
    if (!name || !*name || !group || child(f, name)) return InvalidArgument;
    Node *g = new_node(K_GROUP, name);
    if (!g) return OutOfMemory;
    int ret = add_string_props(g, names, &description, 1);
    if (ret < 0) { free_node(g); return ret; }
    return add_child(f, g, group);
}

EXPORT int DDC_AddChannel(void *group, int dataType, const char *name, const char *description,
    const char *unitString, void **channel)
{
    static const char *const names[] = { "description", "unit_string" };
    static const int types[][2] = { { 5, T_U8 }, { 2, T_I16 }, { 3, T_I32 }, { 9, T_SGL }, { 10, T_DBL },
                                    { 23, T_STR }, { 30, T_TIME } };
    Node *g = find(group, K_GROUP);
    if (!g) return InvalidChannelGroupHandle;
    int type = 0;
    for (size_t i = 0; i < sizeof types / sizeof types[0]; i++)
        if (types[i][0] == dataType) type = types[i][1];
    if (!type) return InvalidDataType;
    if (!name || !*name) return InvalidChannelName;
    if (!channel) return InvalidArgument;
    if (child(g, name)) return DuplicateChannelName;
    Node *c = new_node(K_CHANNEL, name);
    if (!c) return OutOfMemory;
    c->type = type;
    const char *values[] = { description, unitString };
    int ret = add_string_props(c, names, values, 2);
    if (ret < 0) { free_node(c); return ret; }
    return add_child(g, c, channel);
}

static int append_check(void *h, int type, const void *values, int n, Node **c)
{
    if (!(*c = find(h, K_CHANNEL))) return InvalidChannelHandle;
    if (n < 0 || (n > 0 && !values)) return InvalidArgument;
    return (*c)->type == type ? NoError : ChannelDataTypeMismatch;
}

static int append(void *h, int type, const void *values, int n, int size)
{
    Node *c;
    int ret = append_check(h, type, values, n, &c);
    if (ret < 0) return ret;
    for (int i = 0; i < n; i++) put_host(&c->data, (const unsigned char *)values + (size_t)i * size, size);
    if (c->data.fail) return OutOfMemory;
    c->count += (uint64_t)n;
    return NoError;
}

EXPORT int DDC_AppendDataValuesUInt8(void *h, const uint8_t *v, int n) { return append(h, T_U8, v, n, 1); }
EXPORT int DDC_AppendDataValuesInt16(void *h, const int16_t *v, int n) { return append(h, T_I16, v, n, 2); }
EXPORT int DDC_AppendDataValuesInt32(void *h, const int32_t *v, int n) { return append(h, T_I32, v, n, 4); }
EXPORT int DDC_AppendDataValuesFloat(void *h, const float *v, int n) { return append(h, T_SGL, v, n, 4); }
EXPORT int DDC_AppendDataValuesDouble(void *h, const double *v, int n) { return append(h, T_DBL, v, n, 8); }

EXPORT int DDC_AppendDataValuesString(void *h, const char **values, int n)
{
    Node *c;
    int ret = append_check(h, T_STR, values, n, &c);
    if (ret < 0) return ret;
    for (int i = 0; i < n; i++) {
        const char *s = values[i] ? values[i] : "";
        if (c->data.n + strlen(s) > UINT32_MAX) return MaximumNumberOfDataValuesExceeded;
        put(&c->data, s, strlen(s));
        put_le(&c->ends, c->data.n, 4);
        if (c->data.fail || c->ends.fail) return OutOfMemory;
        c->count++;
    }
    return NoError;
}

EXPORT int DDC_AppendDataValuesTimestampComponents(void *h, const uint32_t *year, const uint32_t *month,
    const uint32_t *day, const uint32_t *hour, const uint32_t *minute, const uint32_t *second,
    const double *milliSecond, int n)
{
    Node *c;
    int ret = append_check(h, T_TIME, year, n, &c);
    if (ret < 0) return ret;
    if (n > 0 && !(month && day && hour && minute && second && milliSecond)) return InvalidArgument;
    Buf b = {0};
    for (int i = 0; i < n && ret == NoError; i++)
        ret = put_time(&b, year[i], month[i], day[i], hour[i], minute[i], second[i], milliSecond[i]);
    if (ret == NoError) put(&c->data, b.p, b.n);
    free(b.p);
    if (ret < 0) return ret;
    if (c->data.fail) return OutOfMemory;
    c->count += (uint64_t)n;
    return NoError;
}

/* object path: /'group'/'channel', with quotes in names doubled; "/" for the file */
static void put_path(Buf *b, const Node *group, const Node *channel)
{
    Buf p = {0};
    for (const Node *n = group; n; n = n == group ? channel : NULL) {
        put(&p, "/'", 2);
        for (const char *s = n->name; *s; s++) put(&p, *s == '\'' ? "''" : s, *s == '\'' ? 2 : 1);
        put(&p, "'", 1);
    }
    if (!group) put(&p, "/", 1);
    put_str(b, (const char *)p.p, p.n);
    b->fail |= p.fail;
    free(p.p);
}

static void put_object(Buf *meta, Buf *raw, const Node *owner, const Node *group, const Node *channel)
{
    put_path(meta, group, channel);
    if (channel && channel->count > 0) {
        put_le(meta, channel->type == T_STR ? 28 : 20, 4); /* length of the raw data index */
        put_le(meta, (uint64_t)channel->type, 4);
        put_le(meta, 1, 4); /* array dimension */
        put_le(meta, channel->count, 8);
        if (channel->type == T_STR) put_le(meta, channel->ends.n + channel->data.n, 8);
        put(raw, channel->ends.p, channel->ends.n);
        put(raw, channel->data.p, channel->data.n);
    } else
        put_le(meta, 0xFFFFFFFF, 4); /* no raw data */
    uint32_t count = 0;
    for (const Prop *p = owner->props; p; p = p->next) count++;
    put_le(meta, count, 4);
    for (const Prop *p = owner->props; p; p = p->next) {
        put_str(meta, p->name, strlen(p->name));
        put_le(meta, (uint64_t)p->type, 4);
        put(meta, p->val.p, p->val.n);
    }
}

/* the data file (tag "TDSm") holds the raw data, the index file ("TDSh") the rest */
static int write_segment(const char *path, const char *tag, const Buf *meta, const Buf *raw, int withRaw)
{
    Buf lead = {0};
    put(&lead, tag, 4);
    put_le(&lead, 0x2 | 0x4 | (raw->n ? 0x8 : 0), 4); /* meta data, new object list, raw data */
    put_le(&lead, 4713, 4);                            /* version */
    put_le(&lead, meta->n + raw->n, 8);                /* next segment offset */
    put_le(&lead, meta->n, 8);                         /* raw data offset */
    FILE *f = lead.fail ? NULL : fopen(path, "wb");
    int ok = f && fwrite(lead.p, 1, lead.n, f) == lead.n && fwrite(meta->p, 1, meta->n, f) == meta->n
             && (!withRaw || fwrite(raw->p, 1, raw->n, f) == raw->n);
    if (f && fclose(f)) ok = 0;
    free(lead.p);
    return ok ? NoError : CouldNotSaveFile;
}

/* writes the whole file anew, so that each save holds everything appended so far */
EXPORT int DDC_SaveFile(void *file)
{
    Node *f = find(file, K_FILE);
    if (!f) return InvalidFileHandle;
    Buf meta = {0}, raw = {0};
    uint32_t objects = 1;
    for (const Node *g = f->children; g; g = g->next, objects++)
        for (const Node *c = g->children; c; c = c->next) objects++;
    put_le(&meta, objects, 4);
    put_object(&meta, &raw, f, NULL, NULL);
    for (const Node *g = f->children; g; g = g->next) {
        put_object(&meta, &raw, g, g, NULL);
        for (const Node *c = g->children; c; c = c->next) put_object(&meta, &raw, c, g, c);
    }
    int ret = meta.fail || raw.fail ? OutOfMemory : write_segment(f->name, "TDSm", &meta, &raw, 1);
    if (ret == NoError) {
        size_t n = strlen(f->name);
        char *index = malloc(n + 7);
        if (!index) ret = OutOfMemory;
        else {
            memcpy(index, f->name, n);
            memcpy(index + n, "_index", 7);
            ret = write_segment(index, "TDSh", &meta, &raw, 0);
            free(index);
        }
    }
    free(meta.p); free(raw.p);
    return ret;
}

/* unsaved changes are dropped */
EXPORT int DDC_CloseFile(void *file)
{
    Node **link = &files;
    while (*link && *link != file) link = &(*link)->next;
    if (!*link) return InvalidFileHandle;
    Node *f = *link;
    *link = f->next;
    f->next = NULL;
    free_node(f);
    return NoError;
}

#ifndef _WIN32
static char *dllDirectory;

/* kernel32's SetDllDirectory: keeps the folder; this library itself is found beside the assemblies */
EXPORT int SetDllDirectory(const char *path)
{
    char *copy = path ? strdup(path) : NULL;
    if (path && !copy) return 0;
    free(dllDirectory);
    dllDirectory = copy;
    return 1;
}
#endif
