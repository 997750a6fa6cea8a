/*
 * Stands in for the modem-control lines (DTR, RTS, ...) of the display's serial port when the
 * port is a pseudo-terminal made by socat. Mono's SerialPort sets DTR and RTS on every Open
 * (TIOCMGET/TIOCMSET), which a pseudo-terminal refuses with ENOTTY. Preloaded (LD_PRELOAD) into
 * the process that opens the port, this keeps each terminal's line state itself whenever the
 * kernel refuses those requests on a terminal; every other ioctl goes through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

#define MAX_FD 4096

static int lines[MAX_FD];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!next)
        next = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = next(fd, request, arg);
    if (result == -1 && errno == ENOTTY && fd >= 0 && fd < MAX_FD && isatty(fd)) {
        int *bits = (int *)arg;
        switch (request) {
        case TIOCMGET: *bits = lines[fd]; return 0;
        case TIOCMSET: lines[fd] = *bits; return 0;
        case TIOCMBIS: lines[fd] |= *bits; return 0;
        case TIOCMBIC: lines[fd] &= ~*bits; return 0;
        }
        errno = ENOTTY;
    }
    return result;
}
