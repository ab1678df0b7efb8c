/*
 * Stand-in for the native library RtBWCtrlMid.dll, the front end of a bandwidth-control device
 * driver that cannot be had here. It is written from the P/Invoke declarations of 001_Dragon and
 * does the bookkeeping for real on Linux, but it controls no traffic:
 * - the rule table holds one rule per running process (/proc), hashed into 32 rows; each rule
 *   keeps the priority, blocked flag and send/receive limits that the API_Set* calls store and
 *   API_DrawListMem reads back;
 * - a rule's download/upload figures are the bytes per second that the kernel counts for the
 *   process's reads and writes (/proc/<pid>/io rchar/wchar, all I/O, not only sockets), and its
 *   connection exists while the process is alive and holds a socket;
 * - adapters are the interfaces in /sys/class/net except loopback; machine traffic comes from
 *   /proc/net/dev; the available bandwidth defaults to the first linked adapter's speed;
 * - API_SaveRules writes the rules to RtBWCtrlMid.rules in the working directory, and
 *   API_InitRuntimeEnv reads them back, matched by program path.
 * Built as RtBWCtrlMid.dll.so, the first name that .NET probes for DllImport("RtBWCtrlMid.dll").
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define TABLE_ROWS 32
#define NAME_LEN 260
#define MAX_ADAPTER 16
#define MAX_PRIORITY 9
#define UNDEFINED_ADAPTER 0xFF
#define RULES_FILE "RtBWCtrlMid.rules"

typedef struct Rule {
    int pid;
    char name[NAME_LEN];
    char path[NAME_LEN];
    int priority;
    int blocked;
    uint64_t sendLimit, recvLimit;
    uint64_t download, upload;         /* bytes per second at the last scan */
    uint64_t totalDown, totalUp;       /* bytes since the rule was made */
    uint64_t lastRead, lastWrite;
    double lastTime;
    int alive, hasSocket, shown;
    struct Rule *next;
} Rule;

typedef struct { Rule *first; } TableRow;

static TableRow table[TABLE_ROWS];
static uint64_t availableSend, availableRecv;
static int availableSet;
static int crBinding[MAX_PRIORITY];
static uint64_t lastRx, lastTx;
static double lastTrafficTime;

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static int read_text(const char *path, char *buf, size_t size)
{
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    size_t n = fread(buf, 1, size - 1, f);
    fclose(f);
    buf[n] = 0;
    while (n > 0 && isspace((unsigned char)buf[n - 1]))
        buf[--n] = 0;
    return 1;
}

/* UTF-8 into a null-terminated UTF-16 buffer of at most max units. */
static void to_utf16(const char *s, uint16_t *out, int max)
{
    int n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p && n < max - 2) {
        uint32_t c = *p++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (extra)
            c &= 0x3F >> extra;
        while (extra-- > 0 && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            out[n++] = (uint16_t)(0xD800 + (c >> 10));
            out[n++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        } else {
            out[n++] = (uint16_t)c;
        }
    }
    out[n] = 0;
}

static int process_has_socket(int pid)
{
    char dir[64], link[96], target[64];
    snprintf(dir, sizeof dir, "/proc/%d/fd", pid);
    DIR *d = opendir(dir);
    if (!d)
        return 0;
    int found = 0;
    struct dirent *e;
    while (!found && (e = readdir(d)) != NULL) {
        snprintf(link, sizeof link, "%s/%.20s", dir, e->d_name);
        ssize_t n = readlink(link, target, sizeof target - 1);
        if (n > 0) {
            target[n] = 0;
            found = strncmp(target, "socket:", 7) == 0;
        }
    }
    closedir(d);
    return found;
}

static Rule *find_rule_by_pid(int pid)
{
    for (Rule *r = table[pid % TABLE_ROWS].first; r; r = r->next)
        if (r->pid == pid)
            return r;
    return NULL;
}

/* A handle from the caller is used only if it is a rule of the table. */
static Rule *find_rule(uint64_t handle)
{
    for (int i = 0; i < TABLE_ROWS; i++)
        for (Rule *r = table[i].first; r; r = r->next)
            if ((uint64_t)(uintptr_t)r == handle)
                return r;
    return NULL;
}

static void read_io(int pid, uint64_t *rchar, uint64_t *wchar)
{
    char path[64], buf[512];
    snprintf(path, sizeof path, "/proc/%d/io", pid);
    *rchar = *wchar = 0;
    if (!read_text(path, buf, sizeof buf))
        return;
    char *p = strstr(buf, "rchar:");
    if (p)
        *rchar = strtoull(p + 6, NULL, 10);
    p = strstr(buf, "wchar:");
    if (p)
        *wchar = strtoull(p + 6, NULL, 10);
}

/* Walks /proc: new processes get a rule, known ones get fresh counters, gone ones lose their
 * connection. Rules are never freed, so handles held by the caller stay valid. */
static void scan_processes(void)
{
    for (int i = 0; i < TABLE_ROWS; i++)
        for (Rule *r = table[i].first; r; r = r->next)
            r->alive = 0;

    DIR *d = opendir("/proc");
    if (!d)
        return;
    struct dirent *e;
    double t = now_seconds();
    while ((e = readdir(d)) != NULL) {
        if (!isdigit((unsigned char)e->d_name[0]))
            continue;
        int pid = atoi(e->d_name);
        Rule *r = find_rule_by_pid(pid);
        if (!r) {
            r = calloc(1, sizeof(Rule));
            r->pid = pid;
            r->priority = 0;
            r->shown = 1;
            char path[64];
            snprintf(path, sizeof path, "/proc/%d/exe", pid);
            ssize_t n = readlink(path, r->path, NAME_LEN - 1);
            r->path[n > 0 ? n : 0] = 0;
            const char *slash = strrchr(r->path, '/');
            if (slash && slash[1])
                snprintf(r->name, NAME_LEN, "%s", slash + 1);
            else {
                snprintf(path, sizeof path, "/proc/%d/comm", pid);
                read_text(path, r->name, NAME_LEN);
            }
            read_io(pid, &r->lastRead, &r->lastWrite);
            r->lastTime = t;
            /* Appended at the end of its row. */
            Rule **tail = &table[pid % TABLE_ROWS].first;
            while (*tail)
                tail = &(*tail)->next;
            *tail = r;
        } else {
            uint64_t rd, wr;
            read_io(pid, &rd, &wr);
            double dt = t - r->lastTime;
            uint64_t dRead = rd >= r->lastRead ? rd - r->lastRead : 0;
            uint64_t dWrite = wr >= r->lastWrite ? wr - r->lastWrite : 0;
            if (dt > 0) {
                r->download = (uint64_t)(dRead / dt);
                r->upload = (uint64_t)(dWrite / dt);
            }
            r->totalDown += dRead;
            r->totalUp += dWrite;
            r->lastRead = rd;
            r->lastWrite = wr;
            r->lastTime = t;
        }
        r->alive = 1;
        r->hasSocket = process_has_socket(pid);
    }
    closedir(d);
}

/* Interfaces of /sys/class/net except loopback, sorted by name. */
static int list_adapters(char names[][64])
{
    int count = 0;
    DIR *d = opendir("/sys/class/net");
    if (!d)
        return 0;
    struct dirent *e;
    while ((e = readdir(d)) != NULL && count < MAX_ADAPTER) {
        if (e->d_name[0] == '.' || strcmp(e->d_name, "lo") == 0)
            continue;
        snprintf(names[count++], 64, "%.63s", e->d_name);
    }
    closedir(d);
    qsort(names, count, 64, (int (*)(const void *, const void *))strcmp);
    return count;
}

static int adapter_name(int index, char *name)
{
    char names[MAX_ADAPTER][64];
    int count = list_adapters(names);
    if (index < 0 || index >= count)
        return 0;
    strcpy(name, names[index]);
    return 1;
}

static int adapter_is_link(const char *name)
{
    char path[128], state[32];
    snprintf(path, sizeof path, "/sys/class/net/%s/operstate", name);
    return read_text(path, state, sizeof state) && strcmp(state, "up") == 0;
}

static void load_rules(void)
{
    FILE *f = fopen(RULES_FILE, "r");
    if (!f)
        return;
    char line[NAME_LEN * 3];
    while (fgets(line, sizeof line, f)) {
        char path[NAME_LEN];
        int priority, blocked;
        unsigned long long send, recv;
        if (sscanf(line, "%259[^\t]\t%d\t%d\t%llu\t%llu", path, &priority, &blocked, &send, &recv) != 5)
            continue;
        for (int i = 0; i < TABLE_ROWS; i++)
            for (Rule *r = table[i].first; r; r = r->next)
                if (strcmp(r->path, path) == 0) {
                    r->priority = priority;
                    r->blocked = blocked;
                    r->sendLimit = send;
                    r->recvLimit = recv;
                }
    }
    fclose(f);
}

EXPORT int API_InitRuntimeEnv(void)
{
    scan_processes();
    load_rules();
    return 1;
}

EXPORT void API_SaveRules(void)
{
    FILE *f = fopen(RULES_FILE, "w");
    if (!f)
        return;
    for (int i = 0; i < TABLE_ROWS; i++)
        for (Rule *r = table[i].first; r; r = r->next)
            if (r->path[0])
                fprintf(f, "%s\t%d\t%d\t%llu\t%llu\n", r->path, r->priority, r->blocked,
                        (unsigned long long)r->sendLimit, (unsigned long long)r->recvLimit);
    fclose(f);
}

EXPORT uint64_t API_GetRuleTableMemAddr(void)
{
    scan_processes();
    return (uint64_t)(uintptr_t)table;
}

EXPORT uint64_t API_GetTableRow(uint64_t pqRuleTable, uint32_t nRow)
{
    if (pqRuleTable != (uint64_t)(uintptr_t)table || nRow >= TABLE_ROWS)
        return 0;
    return (uint64_t)(uintptr_t)&table[nRow];
}

EXPORT uint64_t API_GetFirstRule(uint64_t pqRuleRow)
{
    for (int i = 0; i < TABLE_ROWS; i++)
        if ((uint64_t)(uintptr_t)&table[i] == pqRuleRow)
            return (uint64_t)(uintptr_t)table[i].first;
    return 0;
}

EXPORT uint64_t API_GetNextRule(uint64_t psrRule)
{
    Rule *r = find_rule(psrRule);
    return r ? (uint64_t)(uintptr_t)r->next : 0;
}

EXPORT char API_GetProcessNameByRule(uint64_t psrRule, uint16_t *processName, uint16_t *processPath)
{
    Rule *r = find_rule(psrRule);
    if (!r)
        return 0;
    to_utf16(r->name, processName, NAME_LEN);
    to_utf16(r->path, processPath, NAME_LEN);
    return 1;
}

EXPORT void API_DrawListMem(uint64_t psrRule, uint64_t *nDownload, uint64_t *nUpload, uint64_t *nPriority,
                            uint64_t *nBlock, uint64_t *nSendLimit, uint64_t *nRecvLimit)
{
    Rule *r = find_rule(psrRule);
    if (!r)
        return;
    *nDownload = r->download;
    *nUpload = r->upload;
    *nPriority = (uint64_t)r->priority;
    *nBlock = (uint64_t)r->blocked;
    *nSendLimit = r->sendLimit;
    *nRecvLimit = r->recvLimit;
}

EXPORT char API_IsPsrRuleConnExist(uint64_t psrRule)
{
    Rule *r = find_rule(psrRule);
    return r && r->alive && r->hasSocket;
}

EXPORT char API_IsShown(uint64_t psrRule)
{
    Rule *r = find_rule(psrRule);
    return r && r->shown;
}

EXPORT char API_IsRuleExist(uint64_t psrRule)
{
    return find_rule(psrRule) != NULL;
}

EXPORT void API_SetRulePosition2End(uint64_t psrRule)
{
    Rule *r = find_rule(psrRule);
    if (!r)
        return;
    Rule **link = &table[r->pid % TABLE_ROWS].first;
    while (*link != r)
        link = &(*link)->next;
    *link = r->next;
    while (*link)
        link = &(*link)->next;
    *link = r;
    r->next = NULL;
}

EXPORT char API_SetRuleBlocked(uint64_t psrRule, int blBlock)
{
    Rule *r = find_rule(psrRule);
    if (r)
        r->blocked = blBlock != 0;
    return r != NULL;
}

EXPORT char API_SetRulePriority(uint64_t psrRule, int nPriority)
{
    Rule *r = find_rule(psrRule);
    if (r)
        r->priority = nPriority;
    return r != NULL;
}

EXPORT char API_SetRuleSendLimit(uint64_t psrRule, uint64_t nLimit)
{
    Rule *r = find_rule(psrRule);
    if (r)
        r->sendLimit = nLimit;
    return r != NULL;
}

EXPORT char API_SetRuleRecvLimit(uint64_t psrRule, uint64_t nLimit)
{
    Rule *r = find_rule(psrRule);
    if (r)
        r->recvLimit = nLimit;
    return r != NULL;
}

EXPORT void API_SetAvailableBW(uint64_t nMaxSend, uint64_t nMaxRecv)
{
    availableSend = nMaxSend;
    availableRecv = nMaxRecv;
    availableSet = 1;
}

/* Until set, both directions are the first linked adapter's speed in bytes per second. */
EXPORT void API_GetAvailableBW(uint32_t *nMaxDN, uint32_t *nMaxUP)
{
    if (!availableSet) {
        char names[MAX_ADAPTER][64], path[128], speed[32];
        int count = list_adapters(names);
        uint64_t bytes = 0;
        for (int i = 0; i < count && bytes == 0; i++) {
            snprintf(path, sizeof path, "/sys/class/net/%s/speed", names[i]);
            if (adapter_is_link(names[i]) && read_text(path, speed, sizeof speed) && atol(speed) > 0)
                bytes = (uint64_t)atol(speed) * 1000000 / 8;
        }
        availableSend = availableRecv = bytes;
    }
    *nMaxDN = (uint32_t)(availableRecv > UINT32_MAX ? UINT32_MAX : availableRecv);
    *nMaxUP = (uint32_t)(availableSend > UINT32_MAX ? UINT32_MAX : availableSend);
}

/* Machine-wide KB per second since the previous call, summed over all adapters but loopback. */
EXPORT void API_GetTrafficUsage(int *ppnUP, int *ppnDN)
{
    FILE *f = fopen("/proc/net/dev", "r");
    uint64_t rx = 0, tx = 0;
    char line[512];
    while (f && fgets(line, sizeof line, f)) {
        char *colon = strchr(line, ':');
        if (!colon)
            continue;
        *colon = 0;
        char *name = line;
        while (*name == ' ')
            name++;
        if (strcmp(name, "lo") == 0)
            continue;
        unsigned long long v[9];
        if (sscanf(colon + 1, "%llu %llu %llu %llu %llu %llu %llu %llu %llu",
                   &v[0], &v[1], &v[2], &v[3], &v[4], &v[5], &v[6], &v[7], &v[8]) == 9) {
            rx += v[0];
            tx += v[8];
        }
    }
    if (f)
        fclose(f);
    double t = now_seconds(), dt = t - lastTrafficTime;
    *ppnDN = *ppnUP = 0;
    if (lastTrafficTime > 0 && dt > 0) {
        *ppnDN = (int)((rx >= lastRx ? rx - lastRx : 0) / dt / 1024);
        *ppnUP = (int)((tx >= lastTx ? tx - lastTx : 0) / dt / 1024);
    }
    lastRx = rx;
    lastTx = tx;
    lastTrafficTime = t;
}

/* Rows "name,size,total" joined by ';': the five rules with the most bytes in the asked
 * direction, then "Others" with the rest. */
EXPORT int API_CalTop5Down(uint16_t *strMaxProcess, int IsDownload)
{
    Rule *top[5] = {0};
    uint64_t total = 0;
    for (int i = 0; i < TABLE_ROWS; i++)
        for (Rule *r = table[i].first; r; r = r->next) {
            uint64_t size = IsDownload ? r->totalDown : r->totalUp;
            total += size;
            for (int k = 0; k < 5; k++) {
                if (!top[k] || size > (IsDownload ? top[k]->totalDown : top[k]->totalUp)) {
                    memmove(&top[k + 1], &top[k], (4 - k) * sizeof(Rule *));
                    top[k] = r;
                    break;
                }
            }
        }

    char text[1024] = "";
    uint64_t others = total;
    for (int k = 0; k < 5 && top[k]; k++) {
        uint64_t size = IsDownload ? top[k]->totalDown : top[k]->totalUp;
        others -= size;
        size_t used = strlen(text);
        snprintf(text + used, sizeof text - used, "%.100s,%llu,%llu;", top[k]->name,
                 (unsigned long long)size, (unsigned long long)total);
    }
    size_t used = strlen(text);
    snprintf(text + used, sizeof text - used, "Others,%llu,%llu", (unsigned long long)others,
             (unsigned long long)total);
    to_utf16(text, strMaxProcess, 1024);
    return 1;
}

EXPORT void API_GetNetAdapterCount(int *nCount)
{
    char names[MAX_ADAPTER][64];
    *nCount = list_adapters(names);
}

EXPORT char API_GetSpeciAdapIsLink(int adpIndex, int *isLink)
{
    char name[64];
    if (!adapter_name(adpIndex, name))
        return 0;
    *isLink = adapter_is_link(name);
    return 1;
}

/* Type 1 is wireless, 0 wired. */
EXPORT char API_GetSpeciAdapType(int adpIndex, int *adapterType)
{
    char name[64], path[128];
    if (!adapter_name(adpIndex, name))
        return 0;
    snprintf(path, sizeof path, "/sys/class/net/%s/wireless", name);
    *adapterType = access(path, F_OK) == 0 ? 1 : 0;
    return 1;
}

/* Every priority starts bound to the first adapter. */
EXPORT void API_SetCRPriorityBindAdapter(int nPriorityIdx, int nAdapterIdx)
{
    if (nPriorityIdx >= 0 && nPriorityIdx < MAX_PRIORITY)
        crBinding[nPriorityIdx] = nAdapterIdx;
}

EXPORT int API_GetCRPriorityBindAdapter(int nPriorityIdx)
{
    if (nPriorityIdx < 0 || nPriorityIdx >= MAX_PRIORITY)
        return UNDEFINED_ADAPTER;
    return crBinding[nPriorityIdx];
}

/* Button position i stands for adapter i; positions past the adapters stay as given. */
EXPORT void API_DllMapping2EnableAdapter(int nMaxSize, int *mappingArray)
{
    int count = 0;
    API_GetNetAdapterCount(&count);
    for (int i = 0; i < nMaxSize && i < count; i++)
        mappingArray[i] = i;
}
