/* Shared by the XPUtilities stand-ins: says what was asked on stdout and, when the environment
   names a file in XPUTILITIES_STUB_LOG, appends the same line there. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static void report(const char *format, ...)
{
    char line[1024];
    va_list args;
    va_start(args, format);
    vsnprintf(line, sizeof line, format, args);
    va_end(args);
    printf("[xputilities stand-in] %s\n", line);
    fflush(stdout);
    const char *logName = getenv("XPUTILITIES_STUB_LOG");
    FILE *log = logName && *logName ? fopen(logName, "a") : NULL;
    if (log) {
        fprintf(log, "%s\n", line);
        fclose(log);
    }
}
