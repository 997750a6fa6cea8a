/* Stand-in for the user32.dll call of XPUtilities (ExitWindowsEx): prints the requested shutdown
   and its reason; nothing restarts. */
#include <stdint.h>
#include "report.h"

int ExitWindowsEx(uint32_t flags, uint32_t reason)
{
    report("user32 ExitWindowsEx flags 0x%X (%s%s) reason 0x%08X (nothing restarted)", flags,
           flags & 0x2 ? "reboot" : flags & 0x8 ? "power off" : flags & 0x1 ? "shut down" : "log off",
           flags & 0x4 ? ", forced" : "", reason);
    return 1;
}
