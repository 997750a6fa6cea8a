/* Stand-in for the kernel32.dll calls of XPUtilities (SetLocalTime, GlobalMemoryStatusEx).
   SetLocalTime checks and prints the requested time and leaves this machine's clock as it is;
   GlobalMemoryStatusEx reports this machine's memory (sysinfo). */
#include <errno.h>
#include <stdint.h>
#include <sys/sysinfo.h>
#include "report.h"

typedef struct {
    uint16_t year, month, dayOfWeek, day, hour, minute, second, milliseconds;
} SYSTEMTIME;

typedef struct {
    uint32_t length, memoryLoad;
    uint64_t totalPhys, availPhys, totalPageFile, availPageFile, totalVirtual, availVirtual, availExtendedVirtual;
} MEMORYSTATUSEX;

int SetLocalTime(const SYSTEMTIME *time)
{
    static const int days[] = { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    if (!time || time->year < 1601 || time->year > 30827 || time->month < 1 || time->month > 12 ||
        time->day < 1 || time->day > days[time->month - 1] || time->hour > 23 || time->minute > 59 ||
        time->second > 59 || time->milliseconds > 999) {
        report("kernel32 SetLocalTime: invalid time refused");
        errno = EINVAL;
        return 0;
    }
    report("kernel32 SetLocalTime %04u-%02u-%02u %02u:%02u:%02u.%03u (clock left unchanged)",
           time->year, time->month, time->day, time->hour, time->minute, time->second, time->milliseconds);
    return 1;
}

int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
    struct sysinfo info;
    if (!status || status->length != sizeof *status || sysinfo(&info) != 0) {
        errno = EINVAL;
        return 0;
    }
    uint64_t unit = info.mem_unit;
    status->totalPhys = info.totalram * unit;
    status->availPhys = info.freeram * unit;
    status->totalPageFile = (info.totalram + info.totalswap) * unit;
    status->availPageFile = (info.freeram + info.freeswap) * unit;
    status->memoryLoad = status->totalPhys ? (uint32_t)(100 - status->availPhys * 100 / status->totalPhys) : 0;
    report("kernel32 GlobalMemoryStatusEx: %llu bytes physical memory", (unsigned long long)status->totalPhys);
    return 1;
}
