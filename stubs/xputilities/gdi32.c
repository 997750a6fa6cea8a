/* Stand-in for the gdi32.dll call of XPUtilities (AddFontResourceW): reads the font file's header
   and gives the number of fonts it holds (0 when it is no TrueType/OpenType file), prints it, and
   loads nothing. */
#include <stdint.h>
#include "report.h"

static uint32_t be32(const unsigned char *b) { return (uint32_t)b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]; }

int AddFontResourceW(const uint16_t *name)
{
    char path[1024];
    size_t n = 0;
    /* UTF-16 to UTF-8 (surrogate pairs included). */
    for (; name && *name && n + 4 < sizeof path; name++) {
        uint32_t c = *name;
        if (c >= 0xD800 && c < 0xDC00 && name[1] >= 0xDC00 && name[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++name - 0xDC00);
        if (c < 0x80) path[n++] = (char)c;
        else if (c < 0x800) { path[n++] = 0xC0 | c >> 6; path[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { path[n++] = 0xE0 | c >> 12; path[n++] = 0x80 | (c >> 6 & 0x3F); path[n++] = 0x80 | (c & 0x3F); }
        else { path[n++] = 0xF0 | c >> 18; path[n++] = 0x80 | (c >> 12 & 0x3F); path[n++] = 0x80 | (c >> 6 & 0x3F); path[n++] = 0x80 | (c & 0x3F); }
    }
    path[n] = 0;

    unsigned char header[12];
    int fonts = 0;
    FILE *file = fopen(path, "rb");
    if (file && fread(header, 1, sizeof header, file) == sizeof header) {
        uint32_t tag = be32(header);
        if (tag == 0x74746366) /* 'ttcf': a collection */
            fonts = (int)be32(header + 8);
        else if (tag == 0x00010000 || tag == 0x4F54544F /* 'OTTO' */ || tag == 0x74727565 /* 'true' */)
            fonts = 1;
    }
    if (file) fclose(file);
    report("gdi32 AddFontResourceW %s: %d font(s) (nothing loaded)", path, fonts);
    return fonts;
}
