/*
 * Stand-in for MDCCommApi.dll, the library that talks MDC to the display over its port.
 * The calls are those SamsungMdcInterface makes (MdcMethods):
 *   int MDC_COMM_Start(void)                   opens the port: 1, or 0 while another process holds it
 *   int MDC_COMM_Send(char *buff, int length)  buff = [command, data length, data...]; 0 when carried out
 *   int MDC_COMM_Stop(void)                    closes the port: 1, or 0 when it was not open
 * The display is a file, the "port" ($MDC_COMM_PORT, default /tmp/MDCCommApi.port): it holds the
 * display's state (power, input source, volume, PIP) on one line and is locked while open.
 * Every command carried out is printed. A query (data length 0) is answered by posting the
 * registered MSG_MDC_COMM message to the form titled "Samsung MDC Controller" with WParam
 * pointing at the reply (byte 3 the command, byte 4 the value): under Mono's X11 WinForms that
 * is a ClientMessage of type _SWF_PostMessageAtom sent to the form's client window with
 * data.l = {client window, message id, reply address, 0}. X carries these as 32-bit values
 * (read back sign-extended), so the replies live in a buffer mapped below 2 GiB.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <fcntl.h>
#include <unistd.h>
#include <pthread.h>
#include <sys/file.h>
#include <sys/mman.h>
#include <X11/Xlib.h>

#define CMD_VOLUME 0x12
#define CMD_SOURCE 0x14
#define CMD_PIP 0xE0
#define CMD_SCREEN 0xF9
#define FORM_TITLE "Samsung MDC Controller"
#define REPLY_SIZE 16
#define REPLY_SLOTS 256

extern int RegisterWindowMessage(const char *name); /* the User32.dll stand-in */

static struct {
    int power, source, volume, pip, pip_x, pip_y, pip_w, pip_h, pip_source;
} display = { 1, 0x20, 10, 0, 0, 0, 0, 0, 0 };

static const char *STATE_FORMAT =
    "power=%d source=0x%x volume=%d pip=%d pip_x=%d pip_y=%d pip_w=%d pip_h=%d pip_source=0x%x\n";

static int port = -1;
static Display *x;
static unsigned char *replies;
static unsigned next_reply;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static const char *port_path(void)
{
    const char *path = getenv("MDC_COMM_PORT");
    return path && *path ? path : "/tmp/MDCCommApi.port";
}

static void say(const char *what)
{
    printf("MDCCommApi stand-in: %s\n", what);
    fflush(stdout);
}

static void save_state(void)
{
    char line[256];
    int n = snprintf(line, sizeof line, STATE_FORMAT, display.power, display.source, display.volume, display.pip,
                     display.pip_x, display.pip_y, display.pip_w, display.pip_h, display.pip_source);
    if (ftruncate(port, 0) != 0 || pwrite(port, line, n, 0) != n)
        say("could not write the display state");
}

static void load_state(void)
{
    char line[256];
    ssize_t n = pread(port, line, sizeof line - 1, 0);
    if (n <= 0)
        return; /* a new display keeps its factory state */
    line[n] = '\0';
    sscanf(line, STATE_FORMAT, &display.power, &display.source, &display.volume, &display.pip,
           &display.pip_x, &display.pip_y, &display.pip_w, &display.pip_h, &display.pip_source);
}

int MDC_COMM_Start(void)
{
    char text[512];
    int result = 0;
    pthread_mutex_lock(&lock);
    if (port < 0) {
        int fd = open(port_path(), O_RDWR | O_CREAT, 0644);
        if (fd >= 0 && flock(fd, LOCK_EX | LOCK_NB) == 0) {
            port = fd;
            load_state();
            save_state();
            if (replies == NULL) {
                void *p = mmap((void *)0x10000000, REPLY_SIZE * REPLY_SLOTS, PROT_READ | PROT_WRITE,
                               MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
                if (p != MAP_FAILED && (unsigned long)p + REPLY_SIZE * REPLY_SLOTS <= 0x80000000UL)
                    replies = p;
                else if (p != MAP_FAILED)
                    munmap(p, REPLY_SIZE * REPLY_SLOTS);
            }
            x = XOpenDisplay(NULL);
            snprintf(text, sizeof text, "port %s opened%s%s", port_path(), x ? "" : " (no X display: queries go unanswered)",
                     replies ? "" : " (no reply buffer below 2 GiB: queries go unanswered)");
            result = 1;
        } else {
            if (fd >= 0)
                close(fd);
            snprintf(text, sizeof text, "port %s busy or unavailable", port_path());
        }
    } else {
        snprintf(text, sizeof text, "port %s already open", port_path());
    }
    say(text);
    pthread_mutex_unlock(&lock);
    return result;
}

int MDC_COMM_Stop(void)
{
    int result = 0;
    pthread_mutex_lock(&lock);
    if (port >= 0) {
        close(port); /* releases the lock */
        port = -1;
        if (x)
            XCloseDisplay(x);
        x = NULL;
        result = 1;
        say("port closed");
    } else {
        say("stop: no port open");
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* The form's client window: the child of the top-level window titled FORM_TITLE. */
static Window find_form(void)
{
    Window root, parent, *tops = NULL, *children = NULL, found = 0;
    unsigned ntops = 0, nchildren = 0, i;
    if (!XQueryTree(x, DefaultRootWindow(x), &root, &parent, &tops, &ntops))
        return 0;
    for (i = 0; i < ntops && !found; i++) {
        char *name = NULL;
        if (XFetchName(x, tops[i], &name) && name) {
            if (strcmp(name, FORM_TITLE) == 0 && XQueryTree(x, tops[i], &root, &parent, &children, &nchildren)) {
                if (nchildren > 0)
                    found = children[0];
                if (children)
                    XFree(children);
            }
            XFree(name);
        }
    }
    if (tops)
        XFree(tops);
    return found;
}

/* Answers a query: posts MSG_MDC_COMM with the reply [0, 0, 0, command, value]. */
static void post_reply(int command, int value)
{
    char text[160];
    unsigned char *reply;
    Window form;
    XEvent event;
    int message = RegisterWindowMessage("MSG_MDC_COMM");

    if (!x || !replies || !(form = find_form())) {
        snprintf(text, sizeof text, "query 0x%02x = 0x%02x not answered: no form \"%s\" to post to", command, value, FORM_TITLE);
        say(text);
        return;
    }
    reply = replies + REPLY_SIZE * (next_reply++ % REPLY_SLOTS);
    memset(reply, 0, REPLY_SIZE);
    reply[3] = (unsigned char)command;
    reply[4] = (unsigned char)value;

    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = form;
    event.xclient.message_type = XInternAtom(x, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = (long)form;
    event.xclient.data.l[1] = message;
    event.xclient.data.l[2] = (long)reply;
    event.xclient.data.l[3] = 0;
    XSendEvent(x, form, False, 0, &event);
    XFlush(x);
    snprintf(text, sizeof text, "query 0x%02x answered 0x%02x (message 0x%04x to window 0x%lx)", command, value, message, form);
    say(text);
}

int MDC_COMM_Send(const unsigned char *buff, int length)
{
    char text[256];
    int result = 0;
    const unsigned char *data = buff + 2;

    pthread_mutex_lock(&lock);
    if (port < 0) {
        say("send: port not open");
        result = -1;
    } else if (buff == NULL || length < 2 || buff[1] != length - 2) {
        say("send: malformed command (expected [command, data length, data...])");
        result = -2;
    } else if (buff[1] == 0) {
        switch (buff[0]) {
        case CMD_SCREEN: post_reply(buff[0], display.power); break;
        case CMD_SOURCE: post_reply(buff[0], display.source); break;
        case CMD_VOLUME: post_reply(buff[0], display.volume); break;
        case CMD_PIP: post_reply(buff[0], display.pip); break;
        default: result = -3; break;
        }
    } else if (buff[0] == CMD_SCREEN && buff[1] == 1) {
        display.power = data[0] != 0;
        snprintf(text, sizeof text, "screen %s", display.power ? "on" : "off");
    } else if (buff[0] == CMD_SOURCE && buff[1] == 1) {
        display.source = data[0];
        snprintf(text, sizeof text, "input source 0x%02x", display.source);
    } else if (buff[0] == CMD_VOLUME && buff[1] == 1) {
        display.volume = data[0];
        snprintf(text, sizeof text, "volume %d", display.volume);
    } else if (buff[0] == CMD_PIP && buff[1] == 1 && data[0] == 0) {
        display.pip = 0;
        snprintf(text, sizeof text, "PIP off");
    } else if (buff[0] == CMD_PIP && buff[1] == 12 && data[0] == 1) {
        display.pip = 1;
        display.pip_x = data[1] << 8 | data[2];
        display.pip_y = data[3] << 8 | data[4];
        display.pip_w = data[5] << 8 | data[6];
        display.pip_h = data[7] << 8 | data[8];
        display.pip_source = data[9];
        snprintf(text, sizeof text, "PIP on at %d,%d size %dx%d source 0x%02x",
                 display.pip_x, display.pip_y, display.pip_w, display.pip_h, display.pip_source);
    } else {
        result = -3;
    }
    if (result == -3) {
        snprintf(text, sizeof text, "unsupported command 0x%02x with %d data bytes", buff[0], buff[1]);
        say(text);
    } else if (result == 0 && buff[1] != 0) {
        save_state();
        say(text);
    }
    pthread_mutex_unlock(&lock);
    return result;
}
