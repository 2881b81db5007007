/*
 * ConsoleLib: the native side of ConsoleLib.cs. A buffer of cells, each a character byte and a
 * colour byte, drawn on an ANSI terminal. Characters are code page 437 bytes, written as their
 * Unicode pictures in UTF-8; a colour is 16 * background + foreground in the Windows console's
 * order, written as ANSI colours.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct
{
    unsigned char ch;
    unsigned char col;
} Cell;

/* The cells as the program set them, and as they were last written to the terminal */
static Cell *cells = NULL;
static Cell *shown = NULL;
static int width = 0, height = 0;

/* Code page 437 pictures of characters 0 to 31 and 127 to 255 */
static const char lowGlyphs[] = " ☺☻♥♦♣♠•◘○◙♂♀♪♫☼►◄↕‼¶§▬↨↑↓→←∟↔▲▼";
static const char highGlyphs[] = "⌂ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜ¢£¥₧ƒáíóúñÑªº¿⌐¬½¼¡«»░▒▓│┤╡╢╖╕╣║╗╝╜╛┐└┴┬├─┼╞╟╚╔╩╦╠═╬╧╨╤╥╙╘╒╓╫╪┘┌█▄▌▐▀αßΓπΣσµτΦΘΩδ∞φε∩≡±≥≤⌠⌡÷≈°∙·√ⁿ²■ ";
static char printable[95];
static const char *glyphs[256];
static int glyphLengths[256];

/* Windows colour order (black, blue, green, cyan, red, magenta, brown, grey) to ANSI order */
static const int ansiColor[8] = { 0, 4, 2, 6, 1, 5, 3, 7 };

static char *out = NULL;
static size_t outLength = 0;

static void Put(const char *text, size_t length)
{
    memcpy(out + outLength, text, length);
    outLength += length;
}

static void Flush(void)
{
    size_t done = 0;
    while (done < outLength)
    {
        ssize_t n = write(STDOUT_FILENO, out + done, outLength - done);
        if (n <= 0)
            break;
        done += n;
    }
    outLength = 0;
}

/* Points each glyph at its UTF-8 bytes in the tables above */
static void ReadGlyphs(const char *table, int first, int count)
{
    const unsigned char *p = (const unsigned char *)table;
    for (int i = 0; i < count; i++)
    {
        int length = *p < 0x80 ? 1 : *p < 0xE0 ? 2 : *p < 0xF0 ? 3 : 4;
        glyphs[first + i] = (const char *)p;
        glyphLengths[first + i] = length;
        p += length;
    }
}

/* Writes the cells that differ from what the terminal shows, or all of them */
static void Draw(int all)
{
    int lastColor = -1, cursorX = -1, cursorY = -1;
    char code[48];

    /* Before InitConsole, or after QuitConsole, there is nothing to draw */
    if (out == NULL)
        return;

    /* Like a Windows console's buffer write, drawing leaves the cursor and its colours where
       they were */
    Put("\0337", 2);
    for (int y = 0; y < height; y++)
    {
        for (int x = 0; x < width; x++)
        {
            Cell *c = &cells[y * width + x];
            Cell *s = &shown[y * width + x];
            if (!all && c->ch == s->ch && c->col == s->col)
                continue;
            if (x != cursorX || y != cursorY)
                Put(code, sprintf(code, "\033[%d;%dH", y + 1, x + 1));
            if (c->col != lastColor)
            {
                int fg = c->col & 15, bg = c->col >> 4;
                Put(code, sprintf(code, "\033[%d;%dm",
                    (fg < 8 ? 30 : 90) + ansiColor[fg & 7], (bg < 8 ? 40 : 100) + ansiColor[bg & 7]));
                lastColor = c->col;
            }
            Put(glyphs[c->ch], glyphLengths[c->ch]);
            cursorX = x + 1;
            cursorY = y;
            *s = *c;
        }
    }
    Put("\0338", 2);
    Flush();
}

void InitConsole(const char *title, int w, int h)
{
    ReadGlyphs(lowGlyphs, 0, 32);
    ReadGlyphs(highGlyphs, 127, 129);
    for (int i = 32; i < 127; i++)
    {
        /* Printable ASCII is written as itself */
        printable[i - 32] = (char)i;
        glyphs[i] = &printable[i - 32];
        glyphLengths[i] = 1;
    }

    width = w;
    height = h;
    cells = malloc(sizeof(Cell) * w * h);
    shown = malloc(sizeof(Cell) * w * h);
    /* Room for every cell with a cursor move, a colour change and a 3-byte glyph */
    out = malloc((size_t)w * h * 40 + 64);
    for (int i = 0; i < w * h; i++)
    {
        cells[i].ch = ' ';
        cells[i].col = 7;
        shown[i] = cells[i];
    }

    outLength = 0;
    Put("\033]0;", 4);
    Put(title, strlen(title));
    Put("\007\033[0;37;40m\033[2J\033[H", 18);
    Flush();
}

/* The cell at a position, or NULL outside the buffer */
static Cell *At(int x, int y)
{
    if (x < 0 || y < 0 || x >= width || y >= height)
        return NULL;
    return &cells[y * width + x];
}

void SetCC(int x, int y, unsigned char ch, unsigned char col)
{
    Cell *c = At(x, y);
    if (c != NULL)
    {
        c->ch = ch;
        c->col = col;
    }
}

void SetChar(int x, int y, unsigned char ch)
{
    Cell *c = At(x, y);
    if (c != NULL)
        c->ch = ch;
}

void SetColor(int x, int y, unsigned char col)
{
    Cell *c = At(x, y);
    if (c != NULL)
        c->col = col;
}

unsigned char GetChar(int x, int y)
{
    Cell *c = At(x, y);
    return c != NULL ? c->ch : 0;
}

unsigned char GetColor(int x, int y)
{
    Cell *c = At(x, y);
    return c != NULL ? c->col : 0;
}

void UpdateConsole(void)
{
    Draw(0);
}

void ForceUpdate(void)
{
    Draw(1);
}

void WriteGarbage(void)
{
    for (int i = 0; i < width * height; i++)
    {
        cells[i].ch = (unsigned char)rand();
        cells[i].col = (unsigned char)rand();
    }
}

void QuitConsole(void)
{
    /* Default colours, and the cursor shown again */
    outLength = 0;
    Put("\033[0m\033[?25h", 10);
    Flush();

    free(cells);
    free(shown);
    free(out);
    cells = shown = NULL;
    out = NULL;
    width = height = 0;
}
