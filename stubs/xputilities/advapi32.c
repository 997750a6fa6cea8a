/* Stand-in for the advapi32.dll calls of XPUtilities (OpenProcessToken, LookupPrivilegeValueW,
   AdjustTokenPrivileges): a token records the access it was opened with (adjusting needs
   TOKEN_ADJUST_PRIVILEGES), privilege names get locally unique ids in the order they are first looked up.
   Prints each call; no real privilege of this machine changes. */
#include <errno.h>
#include <stdint.h>
#include <string.h>
#include "report.h"

#define TOKEN_ADJUST_PRIVILEGES 0x0020

typedef struct { uint32_t access; } TOKEN;
typedef struct { uint32_t low; int32_t high; uint32_t attributes; } LUID_AND_ATTRIBUTES;
typedef struct { uint32_t count; LUID_AND_ATTRIBUTES privileges[1]; } TOKEN_PRIVILEGES;

static char names[32][64];
static uint32_t nameCount;

int OpenProcessToken(void *process, uint32_t access, TOKEN **token)
{
    if (!token) { errno = EINVAL; return 0; }
    *token = calloc(1, sizeof **token);
    (*token)->access = access;
    report("advapi32 OpenProcessToken process %p access 0x%X", process, access);
    return 1;
}

int LookupPrivilegeValueW(const uint16_t *system, const uint16_t *name, LUID_AND_ATTRIBUTES *luid)
{
    char ascii[64];
    size_t n = 0;
    for (; name && name[n] && n + 1 < sizeof ascii; n++) ascii[n] = name[n] < 0x80 ? (char)name[n] : '?';
    ascii[n] = 0;
    if (!luid || !n) { errno = EINVAL; return 0; }
    uint32_t i = 0;
    while (i < nameCount && strcmp(names[i], ascii) != 0) i++;
    if (i == nameCount && nameCount < 32) strcpy(names[nameCount++], ascii);
    luid->low = i + 1;
    luid->high = 0;
    report("advapi32 LookupPrivilegeValueW %s: luid %u", ascii, luid->low);
    return 1;
}

int AdjustTokenPrivileges(TOKEN *token, int disableAll, const TOKEN_PRIVILEGES *state, uint32_t length, void *previous, uint32_t *returned)
{
    if (!token || !(token->access & TOKEN_ADJUST_PRIVILEGES) || (!disableAll && !state)) { errno = EACCES; return 0; }
    for (uint32_t i = 0; !disableAll && i < state->count; i++) {
        uint32_t luid = state->privileges[i].low;
        const char *name = luid >= 1 && luid <= nameCount ? names[luid - 1] : "?";
        report("advapi32 AdjustTokenPrivileges %s %s", name, state->privileges[i].attributes & 2 ? "enabled" : "disabled");
    }
    return 1;
}
