/*
 * Stand-in for the two calls the code makes into the Windows User32.dll ("User32.dll" / "user32"):
 *   RegisterWindowMessage - FormMdcController registers "MSG_MDC_COMM"; the MDCCommApi stand-in
 *                           registers the same name to post its replies, so both get one id.
 *   SendMessage           - UACHelper sets a button's shield; there are no Windows buttons here,
 *                           so it prints what was asked and changes nothing.
 */
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <pthread.h>

#define FIRST_MESSAGE 0xC000 /* registered messages lie in 0xC000..0xFFFF */
#define MAX_MESSAGES 256

static char names[MAX_MESSAGES][256];
static int count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* The same id for the same name (case-insensitive, as window message names are); 0 when full. */
int RegisterWindowMessage(const char *name)
{
    int i, id = 0;
    if (name == NULL || name[0] == '\0' || strlen(name) >= sizeof names[0])
        return 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < count && strcasecmp(names[i], name) != 0; i++)
        ;
    if (i == count && count < MAX_MESSAGES)
        strcpy(names[count++], name);
    if (i < count)
        id = FIRST_MESSAGE + i;
    pthread_mutex_unlock(&lock);
    return id;
}

uint32_t SendMessage(void *hwnd, uint32_t msg, uint32_t wparam, uint32_t lparam)
{
    printf("User32 stand-in: SendMessage(hWnd=%p, msg=0x%04x, wParam=0x%x, lParam=0x%x) - no window, nothing changed\n",
           hwnd, msg, wparam, lparam);
    fflush(stdout);
    return 0;
}
