/*
 * Stand-in for the instrument maker's native uci.dll (the instrument communication library) and
 * for the instruments behind it, so that the programs and tests run where neither can be had.
 * It exports only the uci_* functions that 004_ucics/UCIInterop declares, with the structs laid
 * out as the managed ones (Pack = 1, UTF-16 strings).
 *
 * What it does, plainly:
 * - The devices present are the node records in the environment variable UCI_NODES: records
 *   separated by ';', each "Name|DevType|SN|UCIAddr". The address tags give the rest:
 *   [T:usb] or [T:TCPIP] (the transport), [PID:0x....] [VID:0x....] [ADDR:...] for USB,
 *   [IP:...] [PORT:...] for LAN.
 * - A session opens for a well-formed address ("[T:usb|TCPIP|COM]..."). IDN? answers the name of
 *   the node with that address.
 * - A written command "HEADER value" or "HEADER:value" is kept for the device; a query "HEADER?"
 *   answers what was kept, and a query of a header never written fails. Commands are separated
 *   by ';'.
 * - With "devchange:1;" set, every call compares UCI_NODES with what it saw before and sends
 *   DUR_DEVCHANGE_INSERT / _REMOVE (then _UPDATE) through the notify callback. A removed device
 *   breaks its open sessions (Connect_Break) until it is inserted again (DUR_DEVICE_OPENED).
 * - Error texts are English whatever "lang:" says.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pthread.h>

#define EXPORT __attribute__((visibility("default")))

enum {
    UCI_OK = 0,
    ERR_INVALID_SESSION = -1019,
    ERR_CONNECT_INVALID_ADDRESS = -1040,
    ERR_CONNECT_BREAK = -1038,
    ERR_NO_REPLY = -1073,
    ERR_ARGS_INVALID = -1100,
    ERR_NOT_ENOUGH = -1118,
    ERR_TRANSFER_BREAK = -1112,
    ERR_FILE_NOT_FOUND = -1138,
    ERR_FILE_INVALID = -1135,
};

enum { NODE_LAN = 0x01, NODE_USB = 0x10 };
enum { MSG_DEVCHANGE_UPDATE = 1, MSG_DEVCHANGE_INSERT = 2, MSG_DEVCHANGE_REMOVE = 3, MSG_DEVICE_OPENED = 4, MSG_FILE_TRANSFER = 5 };

#pragma pack(push, 1)
typedef struct { const uint16_t *CMDString; uint32_t TimeOut; uint32_t RetCount; uint32_t DataSize; void *Data; } RParams;
typedef struct { int32_t Type; uint32_t TimeOut; } QParams;
typedef struct { const uint16_t *CMDString; uint32_t TimeOut; int32_t ReadyCode; } WParams;
typedef struct { const uint16_t *CMDString; uint32_t TimeOut; } CommandParams;
typedef struct { const uint16_t *FilePath; uint8_t CH; uint8_t Mode; int32_t Medium; uint32_t TimeOut; } WFileParams;
typedef struct { const uint16_t *CMDString; const uint16_t *FilePath; uint32_t FileSize; uint32_t TimeOut; } RFileParams;
typedef struct {
    int32_t Type;
    uint16_t Name[50];
    uint16_t DevType[10];
    struct { uint16_t IP[16]; int32_t Port; } LAN;
    struct { uint16_t PID; uint16_t VID; uint16_t Addr[32]; } USB;
    uint16_t UCIAddr[256];
    uint16_t SN[50];
    int32_t Status;
    uint16_t IDN[20];
} Node;
typedef struct { int32_t Message; uint32_t Session; uint16_t PID; uint16_t VID; int32_t FrameCount; int32_t FrameSum; uint8_t Reserved[128]; } UCIMSG;
#pragma pack(pop)

typedef int (*uci_notify)(UCIMSG *msg);

typedef struct { char name[64], devtype[16], sn[64], addr[256]; } DevRecord;
typedef struct KeptValue { char addr[256]; char header[128]; uint8_t *data; uint32_t len; struct KeptValue *next; } KeptValue;

#define MAX_SESSIONS 64
typedef struct { int used, broken; char addr[256]; uint8_t *reply; uint32_t replyLen; } Session;

static pthread_mutex_t _lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static Session _sessions[MAX_SESSIONS];
static KeptValue *_kept;
static uci_notify _notify;
static int _devchange;
static char *_seenNodes;
static uint16_t _lastError[256];

/* ---- text helpers ---- */
static void to_ascii(const uint16_t *src, char *dst, size_t size)
{
    size_t i = 0;
    for (; src && src[i] && i + 1 < size; i++)
        dst[i] = src[i] < 0x80 ? (char)src[i] : '?';
    dst[i] = 0;
}

static void to_utf16(const char *src, uint16_t *dst, size_t count)
{
    size_t i = 0;
    for (; src[i] && i + 1 < count; i++)
        dst[i] = (unsigned char)src[i];
    dst[i] = 0;
}

static int fail(int code, const char *text)
{
    to_utf16(text, _lastError, sizeof(_lastError) / sizeof(_lastError[0]));
    return code;
}

static void trim(char *s)
{
    size_t n = strlen(s), b = 0;
    while (n > 0 && strchr(" \t\r\n", s[n - 1])) s[--n] = 0;
    while (s[b] && strchr(" \t\r\n", s[b])) b++;
    memmove(s, s + b, n - b + 1);
}

/* Text of tag "[NAME:" up to "]" in addr, or "" */
static void tag(const char *addr, const char *name, char *out, size_t size)
{
    char key[32];
    snprintf(key, sizeof(key), "[%s:", name);
    const char *p = strcasestr(addr, key), *e;
    out[0] = 0;
    if (p && (e = strchr(p += strlen(key), ']')) && (size_t)(e - p) < size) {
        memcpy(out, p, e - p);
        out[e - p] = 0;
    }
}

/* ---- devices (UCI_NODES) ---- */
static int parse_nodes(const char *text, DevRecord *recs, int max)
{
    int n = 0;
    char *copy = strdup(text ? text : ""), *save = NULL;
    for (char *r = strtok_r(copy, ";", &save); r && n < max; r = strtok_r(NULL, ";", &save)) {
        char *f[4] = { 0 }, *s2 = NULL;
        int k = 0;
        for (char *t = strtok_r(r, "|", &s2); t && k < 4; t = strtok_r(NULL, "|", &s2)) f[k++] = t;
        if (k < 4) continue;
        memset(&recs[n], 0, sizeof(DevRecord));
        snprintf(recs[n].name, sizeof(recs[n].name), "%s", f[0]);
        snprintf(recs[n].devtype, sizeof(recs[n].devtype), "%s", f[1]);
        snprintf(recs[n].sn, sizeof(recs[n].sn), "%s", f[2]);
        snprintf(recs[n].addr, sizeof(recs[n].addr), "%s", f[3]);
        trim(recs[n].name); trim(recs[n].addr);
        n++;
    }
    free(copy);
    return n;
}

static int node_type(const char *addr)
{
    char t[16];
    tag(addr, "T", t, sizeof(t));
    return strcasecmp(t, "usb") == 0 ? NODE_USB : strcasecmp(t, "TCPIP") == 0 ? NODE_LAN : 0;
}

static const DevRecord *find_device(const char *addr, DevRecord *recs, int n)
{
    for (int i = 0; i < n; i++)
        if (strcmp(recs[i].addr, addr) == 0) return &recs[i];
    return NULL;
}

static void send_msg(int message, uint32_t session, const DevRecord *dev)
{
    UCIMSG msg;
    char id[16];
    if (!_notify) return;
    memset(&msg, 0, sizeof(msg));
    msg.Message = message;
    msg.Session = session;
    if (dev) {
        tag(dev->addr, "PID", id, sizeof(id)); msg.PID = (uint16_t)strtoul(id, NULL, 16);
        tag(dev->addr, "VID", id, sizeof(id)); msg.VID = (uint16_t)strtoul(id, NULL, 16);
        to_utf16(dev->name, (uint16_t *)msg.Reserved, sizeof(msg.Reserved) / 2);
    }
    _notify(&msg);
}

/* Notifies the devices inserted and removed since the last call */
static void check_devchange(void)
{
    DevRecord before[64], now[64];
    const char *env = getenv("UCI_NODES");
    if (!_devchange || strcmp(env ? env : "", _seenNodes ? _seenNodes : "") == 0) return;
    int nb = parse_nodes(_seenNodes, before, 64), nn = parse_nodes(env, now, 64);
    free(_seenNodes);
    _seenNodes = strdup(env ? env : "");
    for (int i = 0; i < nn; i++) {
        if (find_device(now[i].addr, before, nb)) continue;
        send_msg(MSG_DEVCHANGE_INSERT, 0xffffffff, &now[i]);
        for (int s = 0; s < MAX_SESSIONS; s++)
            if (_sessions[s].used && _sessions[s].broken && strcmp(_sessions[s].addr, now[i].addr) == 0) {
                _sessions[s].broken = 0;
                send_msg(MSG_DEVICE_OPENED, s + 1, &now[i]);
            }
    }
    for (int i = 0; i < nb; i++) {
        if (find_device(before[i].addr, now, nn)) continue;
        for (int s = 0; s < MAX_SESSIONS; s++)
            if (_sessions[s].used && strcmp(_sessions[s].addr, before[i].addr) == 0) _sessions[s].broken = 1;
        send_msg(MSG_DEVCHANGE_REMOVE, 0xffffffff, &before[i]);
    }
    send_msg(MSG_DEVCHANGE_UPDATE, 0xffffffff, NULL);
}

static int list_nodes(int typeMask, Node *out, int capacity)
{
    DevRecord recs[64];
    char text[64];
    int n = parse_nodes(getenv("UCI_NODES"), recs, 64), count = 0;
    for (int i = 0; i < n; i++) {
        int type = node_type(recs[i].addr);
        if (!(type & typeMask)) continue;
        if (count < capacity) {
            Node *node = &out[count];
            memset(node, 0, sizeof(Node));
            node->Type = type;
            to_utf16(recs[i].name, node->Name, 50);
            to_utf16(recs[i].devtype, node->DevType, 10);
            to_utf16(recs[i].addr, node->UCIAddr, 256);
            to_utf16(recs[i].sn, node->SN, 50);
            to_utf16(recs[i].name, node->IDN, 20);
            tag(recs[i].addr, "IP", text, sizeof(text)); to_utf16(text, node->LAN.IP, 16);
            tag(recs[i].addr, "PORT", text, sizeof(text)); node->LAN.Port = atoi(text);
            tag(recs[i].addr, "PID", text, sizeof(text)); node->USB.PID = (uint16_t)strtoul(text, NULL, 16);
            tag(recs[i].addr, "VID", text, sizeof(text)); node->USB.VID = (uint16_t)strtoul(text, NULL, 16);
            tag(recs[i].addr, "ADDR", text, sizeof(text)); to_utf16(text, node->USB.Addr, 32);
        }
        count++;
    }
    return count;
}

/* ---- the device's kept values ---- */
static KeptValue *find_kept(const char *addr, const char *header)
{
    for (KeptValue *k = _kept; k; k = k->next)
        if (strcmp(k->addr, addr) == 0 && strcasecmp(k->header, header) == 0) return k;
    return NULL;
}

static void keep(const char *addr, const char *header, const uint8_t *data, uint32_t len)
{
    KeptValue *k = find_kept(addr, header);
    if (!k) {
        k = calloc(1, sizeof(KeptValue));
        snprintf(k->addr, sizeof(k->addr), "%s", addr);
        snprintf(k->header, sizeof(k->header), "%s", header);
        k->next = _kept;
        _kept = k;
    }
    free(k->data);
    k->data = malloc(len ? len : 1);
    memcpy(k->data, data, len);
    k->len = len;
}

static void set_reply(Session *s, const uint8_t *data, uint32_t len, int append)
{
    if (!append || !s->reply) { free(s->reply); s->reply = NULL; s->replyLen = 0; }
    s->reply = realloc(s->reply, s->replyLen + len + 1);
    if (s->replyLen) s->reply[s->replyLen++] = ';';
    memcpy(s->reply + s->replyLen, data, len);
    s->replyLen += len;
}

static Session *get_session(uint32_t session, int *err)
{
    check_devchange();
    if (session < 1 || session > MAX_SESSIONS || !_sessions[session - 1].used) {
        *err = fail(ERR_INVALID_SESSION, "invalid session");
        return NULL;
    }
    if (_sessions[session - 1].broken) {
        *err = fail(ERR_CONNECT_BREAK, "the device was removed");
        return NULL;
    }
    return &_sessions[session - 1];
}

/* Runs the ';'-separated commands; queries leave their answers as the session's reply */
static int run_commands(Session *s, const uint16_t *cmd)
{
    static char text[4096];
    char *save = NULL;
    int queries = 0;
    to_ascii(cmd, text, sizeof(text));
    for (char *part = strtok_r(text, ";", &save); part; part = strtok_r(NULL, ";", &save)) {
        trim(part);
        size_t n = strlen(part);
        if (n == 0) continue;
        if (part[n - 1] == '?') {
            part[n - 1] = 0;
            trim(part);
            if (strcasecmp(part, "IDN") == 0 || strcasecmp(part, "*IDN") == 0) {
                DevRecord recs[64];
                const DevRecord *dev = find_device(s->addr, recs, parse_nodes(getenv("UCI_NODES"), recs, 64));
                if (!dev) return fail(ERR_NO_REPLY, "the device gave no name");
                set_reply(s, (const uint8_t *)dev->name, strlen(dev->name), queries++);
                continue;
            }
            KeptValue *k = find_kept(s->addr, part);
            if (!k) return fail(ERR_NO_REPLY, "no reply to the query");
            set_reply(s, k->data, k->len, queries++);
        } else {
            char *sep = strchr(part, ' ');
            if (!sep) sep = strrchr(part, ':');
            if (sep && sep != part) {
                *sep++ = 0;
                trim(part);
                trim(sep);
            } else {
                sep = part + n;
            }
            keep(s->addr, part, (const uint8_t *)sep, strlen(sep));
        }
    }
    return UCI_OK;
}

/* ---- exports ---- */
EXPORT int uci_Open(const uint16_t *name, uint32_t *session, uint32_t timeout)
{
    char addr[256];
    int r;
    (void)timeout;
    pthread_mutex_lock(&_lock);
    check_devchange();
    *session = 0xffffffff;
    to_ascii(name, addr, sizeof(addr));
    if (strncasecmp(addr, "[T:", 3) != 0 || (!node_type(addr) && strncasecmp(addr, "[T:COM]", 7) != 0)) {
        r = fail(ERR_CONNECT_INVALID_ADDRESS, "invalid address");
    } else {
        r = fail(ERR_ARGS_INVALID, "too many sessions");
        for (int i = 0; i < MAX_SESSIONS; i++) {
            if (_sessions[i].used) continue;
            memset(&_sessions[i], 0, sizeof(Session));
            _sessions[i].used = 1;
            snprintf(_sessions[i].addr, sizeof(_sessions[i].addr), "%s", addr);
            *session = i + 1;
            r = UCI_OK;
            break;
        }
    }
    pthread_mutex_unlock(&_lock);
    return r;
}

EXPORT int uci_Close(uint32_t session)
{
    int r = UCI_OK;
    pthread_mutex_lock(&_lock);
    if (session < 1 || session > MAX_SESSIONS || !_sessions[session - 1].used) {
        r = fail(ERR_INVALID_SESSION, "invalid session");
    } else {
        free(_sessions[session - 1].reply);
        memset(&_sessions[session - 1], 0, sizeof(Session));
    }
    pthread_mutex_unlock(&_lock);
    return r;
}

EXPORT int uci_Write(uint32_t session, WParams *params, const uint8_t *data, uint32_t len)
{
    int r = UCI_OK;
    pthread_mutex_lock(&_lock);
    Session *s = get_session(session, &r);
    if (s) {
        r = run_commands(s, params->CMDString);
        if (r == UCI_OK && data && len) {
            char header[128];
            to_ascii(params->CMDString, header, sizeof(header));
            trim(header);
            keep(s->addr, header, data, len);
        }
    }
    pthread_mutex_unlock(&_lock);
    return r;
}

EXPORT int uci_SendCommand(uint32_t session, CommandParams *params)
{
    int r = UCI_OK;
    pthread_mutex_lock(&_lock);
    Session *s = get_session(session, &r);
    if (s) r = run_commands(s, params->CMDString);
    pthread_mutex_unlock(&_lock);
    return r;
}

EXPORT int uci_Read(uint32_t session, RParams *params, uint8_t *data, uint32_t len)
{
    int r = UCI_OK;
    pthread_mutex_lock(&_lock);
    Session *s = get_session(session, &r);
    if (s && params->CMDString && params->CMDString[0]) r = run_commands(s, params->CMDString);
    if (s && r == UCI_OK) {
        if (!s->reply) {
            r = fail(ERR_NO_REPLY, "nothing to read");
        } else {
            r = (int)(s->replyLen < len ? s->replyLen : len);
            memcpy(data, s->reply, r);
            params->RetCount = r;
            free(s->reply);
            s->reply = NULL;
            s->replyLen = 0;
        }
    }
    pthread_mutex_unlock(&_lock);
    return r;
}

EXPORT int uci_Query(RParams *params, void *data, uint32_t count)
{
    char cmd[64];
    int r;
    pthread_mutex_lock(&_lock);
    check_devchange();
    to_ascii(params->CMDString, cmd, sizeof(cmd));
    if (strcmp(cmd, "[nodes?];") != 0 || !params->Data || params->DataSize < sizeof(QParams)) {
        r = fail(ERR_ARGS_INVALID, "unsupported query");
    } else {
        r = list_nodes(((QParams *)params->Data)->Type, (Node *)data, (int)(count / sizeof(Node)));
        params->RetCount = r;
    }
    pthread_mutex_unlock(&_lock);
    return r;
}

EXPORT int uci_QueryNodes(QParams *params, Node *out, int *count, uint32_t timeout)
{
    (void)timeout;
    pthread_mutex_lock(&_lock);
    check_devchange();
    *count = list_nodes(params->Type, out, *count);
    pthread_mutex_unlock(&_lock);
    return *count;
}

EXPORT int uci_SetNotify(uci_notify notify)
{
    _notify = notify;
    return UCI_OK;
}

EXPORT int uci_SetAttribute(uint32_t session, const uint16_t *attrs, const uint8_t *data, uint32_t len)
{
    char text[256];
    (void)session; (void)data; (void)len;
    pthread_mutex_lock(&_lock);
    to_ascii(attrs, text, sizeof(text));
    char *p = strcasestr(text, "devchange:");
    if (p) {
        _devchange = atoi(p + strlen("devchange:"));
        const char *env = getenv("UCI_NODES");
        free(_seenNodes);
        _seenNodes = strdup(env ? env : "");
    }
    pthread_mutex_unlock(&_lock);
    return UCI_OK;
}

EXPORT int uci_WriteFromFile(uint32_t session, WFileParams *params)
{
    char path[1024], header[32];
    int r = UCI_OK;
    pthread_mutex_lock(&_lock);
    Session *s = get_session(session, &r);
    if (s) {
        to_ascii(params->FilePath, path, sizeof(path));
        FILE *f = fopen(path, "rb");
        if (!f) {
            r = fail(ERR_FILE_NOT_FOUND, "file not found");
        } else {
            fseek(f, 0, SEEK_END);
            long size = ftell(f);
            fseek(f, 0, SEEK_SET);
            uint8_t *buf = malloc(size ? size : 1);
            size_t got = fread(buf, 1, size, f);
            fclose(f);
            const int frame = 1024;
            UCIMSG msg;
            memset(&msg, 0, sizeof(msg));
            msg.Message = MSG_FILE_TRANSFER;
            msg.Session = session;
            msg.FrameSum = (int)((got + frame - 1) / frame);
            /* FrameCount -1 announces the start; a callback answering -1 stops the transfer */
            for (msg.FrameCount = -1; msg.FrameCount <= msg.FrameSum; msg.FrameCount += msg.FrameCount == -1 ? 2 : 1) {
                if (_notify && _notify(&msg) == -1) { r = fail(ERR_TRANSFER_BREAK, "transfer cancelled"); break; }
            }
            if (r == UCI_OK) {
                snprintf(header, sizeof(header), "file%d.%d", params->CH, params->Mode);
                keep(s->addr, header, buf, (uint32_t)got);
                r = (int)got;
            }
            free(buf);
        }
    }
    pthread_mutex_unlock(&_lock);
    return r;
}

EXPORT int uci_ReadToFile(uint32_t session, RFileParams *params)
{
    char path[1024];
    int r = UCI_OK;
    pthread_mutex_lock(&_lock);
    Session *s = get_session(session, &r);
    if (s) r = run_commands(s, params->CMDString);
    if (s && r == UCI_OK) {
        if (!s->reply || (params->FileSize && s->replyLen < params->FileSize)) {
            r = fail(ERR_NOT_ENOUGH, "the device sent less than the expected size");
        } else {
            to_ascii(params->FilePath, path, sizeof(path));
            FILE *f = fopen(path, "wb");
            if (!f) {
                r = fail(ERR_FILE_INVALID, "cannot create the file");
            } else {
                r = (int)fwrite(s->reply, 1, s->replyLen, f);
                fclose(f);
            }
        }
        free(s->reply);
        s->reply = NULL;
        s->replyLen = 0;
    }
    pthread_mutex_unlock(&_lock);
    return r;
}

EXPORT const uint16_t *uci_GetLastError(void)
{
    return _lastError;
}

EXPORT int uci_ExInstance(void)
{
    pthread_mutex_lock(&_lock);
    for (int i = 0; i < MAX_SESSIONS; i++) {
        free(_sessions[i].reply);
        memset(&_sessions[i], 0, sizeof(Session));
    }
    while (_kept) {
        KeptValue *next = _kept->next;
        free(_kept->data);
        free(_kept);
        _kept = next;
    }
    _notify = NULL;
    _devchange = 0;
    pthread_mutex_unlock(&_lock);
    return UCI_OK;
}
