/*
 * Stand-in for the VISA library (visa32.dll) and for the instrument behind it.
 *
 * It exports only the vi* functions that VisaService.VisaHelper (002_VirtualConsole) calls:
 * viOpenDefaultRM, viOpen, viWrite and viClose, with the VISA signatures and types.
 * On Linux DllImport("visa32.dll") loads it when it is built as libvisa32.dll.so:
 *     gcc -shared -fPIC -O2 -o libvisa32.dll.so stubs/visa/visa.c
 *
 * What it does:
 * - viOpen opens a session for a well-formed resource string: "USB..." or "TCPIP..." ending
 *   in "::INSTR". Any other string fails (VI_ERROR_INV_RSRC_NAME when it is not an INSTR
 *   resource, VI_ERROR_RSRC_NFOUND for other interfaces).
 * - Each resource string is one instrument, which keeps the last message written to it, byte
 *   for byte; visa_Received gives it back, so a test can see what the instrument received.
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

#define VI_SUCCESS             ((ViStatus)0)
#define VI_ERROR_INV_OBJECT    ((ViStatus)0xBFFF000E)
#define VI_ERROR_RSRC_NFOUND   ((ViStatus)0xBFFF0011)
#define VI_ERROR_INV_RSRC_NAME ((ViStatus)0xBFFF0012)
#define VI_ERROR_ALLOC         ((ViStatus)0xBFFF003C)

#define MAX_SESSIONS 64

/* One instrument, named by its resource string, with the last message it received. */
typedef struct Instrument
{
    char *resource;
    unsigned char *received;
    size_t receivedLength;
    struct Instrument *next;
} Instrument;

/* A session: the resource manager (instrument == NULL) or an instrument session. */
typedef struct Session
{
    int used;
    Instrument *instrument;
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

    if (retCnt != NULL)
        *retCnt = 0;
    if (s == NULL || s->instrument == NULL)
        return VI_ERROR_INV_OBJECT;

    free(s->instrument->received);
    s->instrument->received = malloc(cnt > 0 ? cnt : 1);
    memcpy(s->instrument->received, buf, cnt);
    s->instrument->receivedLength = cnt;
    if (retCnt != NULL)
        *retCnt = cnt;
    return VI_SUCCESS;
}

ViStatus viClose(ViObject vi)
{
    Session *s = find_session(vi);
    if (s == NULL)
        return VI_ERROR_INV_OBJECT;

    /* Closing the resource manager here closes only itself: VisaHelper closes its instrument
       session first. */
    memset(s, 0, sizeof(Session));
    return VI_SUCCESS;
}

/* Not VISA: copies the last message the instrument received into buf and returns its length
   (which may exceed cnt), or -1 when it has received none. */
int32_t visa_Received(ViRsrc resource, ViBuf buf, ViUInt32 cnt)
{
    Instrument *inst = get_instrument(resource);
    if (inst->received == NULL)
        return -1;
    memcpy(buf, inst->received, inst->receivedLength < cnt ? inst->receivedLength : cnt);
    return (int32_t)inst->receivedLength;
}
