/*
 * Stand-in for the VISA library (visa32.dll) and for the instrument behind it.
 *
 * It exports only the vi* functions that VisaService.VisaHelper (002_VirtualConsole) calls:
 * viOpenDefaultRM, viOpen, viWrite, viRead and viClose, with the VISA signatures and types.
 * On Linux DllImport("visa32.dll") loads it when it is built as libvisa32.dll.so:
 *     gcc -shared -fPIC -O2 -o libvisa32.dll.so stubs/visa/visa.c
 *
 * What it does:
 * - viOpen opens a session for a well-formed resource string: "USB..." or "TCPIP..." ending
 *   in "::INSTR". Any other string fails (VI_ERROR_INV_RSRC_NAME when it is not an INSTR
 *   resource, VI_ERROR_RSRC_NFOUND for other interfaces).
 * - Each resource string is one instrument: what it was told is kept across sessions.
 * - A written message "HEADER value" keeps value under HEADER; "HEADER?" makes the next
 *   viRead answer the kept value. A value written as a definite-length block
 *   ("#<n><len><data>") is kept as that block, data bytes included, and answered back as such.
 * - "*IDN?" answers a name taken from the resource string (its fields between the interface
 *   and "::INSTR", joined by commas).
 * - A query with nothing kept leaves no reply: viRead then times out (VI_ERROR_TMO).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint32_t ViUInt32;
typedef int32_t ViStatus;
typedef ViUInt32 ViObject;
typedef ViObject ViSession;
typedef ViSession *ViPSession;
typedef ViUInt32 ViAccessMode;
typedef ViUInt32 *ViPUInt32;
typedef const char *ViRsrc;
typedef unsigned char *ViBuf;
typedef unsigned char *ViPBuf;

#define VI_SUCCESS             ((ViStatus)0)
#define VI_SUCCESS_MAX_CNT     ((ViStatus)0x3FFF0006)
#define VI_ERROR_INV_OBJECT    ((ViStatus)0xBFFF000E)
#define VI_ERROR_RSRC_NFOUND   ((ViStatus)0xBFFF0011)
#define VI_ERROR_INV_RSRC_NAME ((ViStatus)0xBFFF0012)
#define VI_ERROR_TMO           ((ViStatus)0xBFFF0015)
#define VI_ERROR_ALLOC         ((ViStatus)0xBFFF003C)

#define MAX_SESSIONS 64

/* One kept setting of an instrument. */
typedef struct Setting
{
    char *header;
    unsigned char *value;
    size_t length;
    struct Setting *next;
} Setting;

/* One instrument, named by its resource string. */
typedef struct Instrument
{
    char *resource;
    Setting *settings;
    struct Instrument *next;
} Instrument;

/* A session: the resource manager (instrument == NULL) or an instrument session. */
typedef struct Session
{
    int used;
    Instrument *instrument;
    unsigned char *reply;
    size_t replyLength;
    size_t replyPos;
} Session;

static Session sessions[MAX_SESSIONS];
static Instrument *instruments;

/* Session numbers are the table index plus one, so 0 is never a session. */
static Session *find_session(ViSession vi)
{
    if (vi == 0 || vi > MAX_SESSIONS || !sessions[vi - 1].used)
        return NULL;
    return &sessions[vi - 1];
}

static ViSession new_session(Instrument *instrument)
{
    for (ViUInt32 i = 0; i < MAX_SESSIONS; i++)
    {
        if (!sessions[i].used)
        {
            memset(&sessions[i], 0, sizeof(Session));
            sessions[i].used = 1;
            sessions[i].instrument = instrument;
            return i + 1;
        }
    }
    return 0;
}

static Instrument *get_instrument(const char *resource)
{
    Instrument *inst;
    for (inst = instruments; inst != NULL; inst = inst->next)
    {
        if (strcasecmp(inst->resource, resource) == 0)
            return inst;
    }
    inst = calloc(1, sizeof(Instrument));
    inst->resource = strdup(resource);
    inst->next = instruments;
    instruments = inst;
    return inst;
}

static void set_reply(Session *s, const unsigned char *data, size_t length)
{
    free(s->reply);
    s->reply = malloc(length + 1);
    memcpy(s->reply, data, length);
    s->reply[length] = '\n';
    s->replyLength = length + 1;
    s->replyPos = 0;
}

/* "USB0::0x1234::0x5678::SN01::INSTR" -> "0x1234,0x5678,SN01" */
static void answer_idn(Session *s)
{
    const char *resource = s->instrument->resource;
    const char *start = strstr(resource, "::");
    size_t end = strlen(resource) - strlen("::INSTR");
    char *name = calloc(1, strlen(resource) + 1);
    size_t n = 0;

    start = (start != NULL) ? start + 2 : resource + end;
    for (const char *p = start; p < resource + end; p++)
    {
        if (p[0] == ':' && p[1] == ':')
        {
            name[n++] = ',';
            p++;
        }
        else
        {
            name[n++] = *p;
        }
    }
    set_reply(s, (unsigned char *)name, n);
    free(name);
}

static void keep_setting(Instrument *inst, const char *header, const unsigned char *value, size_t length)
{
    Setting *set;
    for (set = inst->settings; set != NULL; set = set->next)
    {
        if (strcasecmp(set->header, header) == 0)
            break;
    }
    if (set == NULL)
    {
        set = calloc(1, sizeof(Setting));
        set->header = strdup(header);
        set->next = inst->settings;
        inst->settings = set;
    }
    free(set->value);
    set->value = malloc(length > 0 ? length : 1);
    memcpy(set->value, value, length);
    set->length = length;
}

static void answer_setting(Session *s, const char *header)
{
    Setting *set;
    for (set = s->instrument->settings; set != NULL; set = set->next)
    {
        if (strcasecmp(set->header, header) == 0)
        {
            set_reply(s, set->value, set->length);
            return;
        }
    }
}

/* Length of a definite-length block "#<n><len><data>" at value, or 0 when value is not one. */
static size_t block_length(const unsigned char *value, size_t length)
{
    size_t digits, count = 0;
    if (length < 2 || value[0] != '#' || value[1] < '1' || value[1] > '9')
        return 0;
    digits = value[1] - '0';
    if (length < 2 + digits)
        return 0;
    for (size_t i = 0; i < digits; i++)
    {
        if (value[2 + i] < '0' || value[2 + i] > '9')
            return 0;
        count = count * 10 + (value[2 + i] - '0');
    }
    if (length < 2 + digits + count)
        count = length - 2 - digits;
    return 2 + digits + count;
}

ViStatus viOpenDefaultRM(ViPSession vi)
{
    *vi = new_session(NULL);
    return (*vi != 0) ? VI_SUCCESS : VI_ERROR_ALLOC;
}

ViStatus viOpen(ViSession sesn, ViRsrc name, ViAccessMode mode, ViUInt32 timeout, ViPSession vi)
{
    Session *rm = find_session(sesn);
    size_t length;
    (void)mode;
    (void)timeout;

    *vi = 0;
    if (rm == NULL || rm->instrument != NULL)
        return VI_ERROR_INV_OBJECT;
    length = (name != NULL) ? strlen(name) : 0;
    if (length <= strlen("::INSTR") || strcasecmp(name + length - strlen("::INSTR"), "::INSTR") != 0)
        return VI_ERROR_INV_RSRC_NAME;
    if (strncasecmp(name, "USB", 3) != 0 && strncasecmp(name, "TCPIP", 5) != 0)
        return VI_ERROR_RSRC_NFOUND;
    *vi = new_session(get_instrument(name));
    return (*vi != 0) ? VI_SUCCESS : VI_ERROR_ALLOC;
}

ViStatus viWrite(ViSession vi, ViBuf buf, ViUInt32 cnt, ViPUInt32 retCnt)
{
    Session *s = find_session(vi);
    size_t headerLength = 0, valueStart, length = cnt, block;
    char *header;

    if (retCnt != NULL)
        *retCnt = 0;
    if (s == NULL || s->instrument == NULL)
        return VI_ERROR_INV_OBJECT;

    while (headerLength < length && buf[headerLength] != ' ' && buf[headerLength] != '\n' && buf[headerLength] != '\r')
        headerLength++;
    valueStart = headerLength;
    while (valueStart < length && buf[valueStart] == ' ')
        valueStart++;
    block = block_length(buf + valueStart, length - valueStart);
    if (block > 0)
    {
        length = valueStart + block;
    }
    else
    {
        while (length > valueStart && (buf[length - 1] == '\n' || buf[length - 1] == '\r' || buf[length - 1] == ' '))
            length--;
    }

    header = calloc(1, headerLength + 1);
    memcpy(header, buf, headerLength);
    if (headerLength > 0 && header[headerLength - 1] == '?')
    {
        if (strcasecmp(header, "*IDN?") == 0)
        {
            answer_idn(s);
        }
        else
        {
            header[headerLength - 1] = '\0';
            answer_setting(s, header);
        }
    }
    else if (headerLength > 0)
    {
        keep_setting(s->instrument, header, buf + valueStart, length - valueStart);
    }
    free(header);

    if (retCnt != NULL)
        *retCnt = cnt;
    return VI_SUCCESS;
}

ViStatus viRead(ViSession vi, ViPBuf buf, ViUInt32 cnt, ViPUInt32 retCnt)
{
    Session *s = find_session(vi);
    size_t n;

    if (retCnt != NULL)
        *retCnt = 0;
    if (s == NULL || s->instrument == NULL)
        return VI_ERROR_INV_OBJECT;
    if (s->reply == NULL)
        return VI_ERROR_TMO;

    n = s->replyLength - s->replyPos;
    if (n > cnt)
        n = cnt;
    memcpy(buf, s->reply + s->replyPos, n);
    s->replyPos += n;
    if (retCnt != NULL)
        *retCnt = (ViUInt32)n;
    if (s->replyPos < s->replyLength)
        return VI_SUCCESS_MAX_CNT;

    free(s->reply);
    s->reply = NULL;
    return VI_SUCCESS;
}

ViStatus viClose(ViObject vi)
{
    Session *s = find_session(vi);
    if (s == NULL)
        return VI_ERROR_INV_OBJECT;

    /* Closing the resource manager here closes only itself: VisaHelper closes its instrument
       session first. */
    free(s->reply);
    memset(s, 0, sizeof(Session));
    return VI_SUCCESS;
}
