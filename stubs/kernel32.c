/*
 * Windows の kernel32.dll の GetPrivateProfileStringW の代わり（Mono 用のスタブ）。
 * LD_PRELOAD で読み込ませる。文字列は UTF-16（2バイト単位）でやりとりし、
 * INI ファイルは UTF-8 として読む。
 * gcc -shared -fPIC -o libkernel32.so kernel32.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef uint16_t WCHAR;

/* UTF-16 のファイル名を UTF-8 に（'\\' は '/' に） */
static void to_utf8(const WCHAR *s, char *out, size_t size)
{
    size_t n = 0;
    for (; *s && n + 4 < size; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        }
        if (c == '\\') c = '/';
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | (c >> 18); out[n++] = 0x80 | ((c >> 12) & 0x3F); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
}

/* UTF-8 のテキストを UTF-16 に。書いた単位数を返す */
static size_t to_utf16(const unsigned char *s, size_t len, WCHAR *out)
{
    size_t n = 0, i = 0;
    if (len >= 3 && s[0] == 0xEF && s[1] == 0xBB && s[2] == 0xBF) i = 3;
    while (i < len) {
        uint32_t c = s[i];
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c = more == 3 ? c & 0x07 : more == 2 ? c & 0x0F : more == 1 ? c & 0x1F : c;
        for (i++; more > 0 && i < len; more--, i++) c = (c << 6) | (s[i] & 0x3F);
        if (c >= 0x10000) {
            out[n++] = 0xD800 + ((c - 0x10000) >> 10);
            out[n++] = 0xDC00 + ((c - 0x10000) & 0x3FF);
        } else {
            out[n++] = (WCHAR)c;
        }
    }
    return n;
}

static int is_blank(WCHAR c) { return c == ' ' || c == '\t' || c == '\r'; }
static WCHAR fold(WCHAR c) { return c >= 'A' && c <= 'Z' ? c + 32 : c; }

/* [b, e) の前後の空白を除く */
static void trim(const WCHAR **b, const WCHAR **e)
{
    while (*b < *e && is_blank(**b)) (*b)++;
    while (*e > *b && is_blank((*e)[-1])) (*e)--;
}

/* [b, e) と name（前後の空白を除く）が大文字小文字を区別せずに等しいか */
static int same_name(const WCHAR *b, const WCHAR *e, const WCHAR *name)
{
    const WCHAR *ne = name;
    while (*ne) ne++;
    trim(&b, &e);
    trim(&name, &ne);
    if (e - b != ne - name) return 0;
    for (; b < e; b++, name++) {
        if (fold(*b) != fold(*name)) return 0;
    }
    return 1;
}

/* [b, e) を最大 nSize-1 文字コピーし、コピーした文字数を返す */
static uint32_t copy_out(const WCHAR *b, const WCHAR *e, WCHAR *ret, uint32_t nSize)
{
    uint32_t n = 0;
    if (nSize == 0) return 0;
    for (; b < e && n < nSize - 1; b++) ret[n++] = *b;
    ret[n] = 0;
    return n;
}

uint32_t GetPrivateProfileStringW(const WCHAR *lpAppName, const WCHAR *lpKeyName,
        const WCHAR *lpDefault, WCHAR *lpReturnedString, uint32_t nSize, const WCHAR *lpFileName)
{
    static const WCHAR empty[1] = { 0 };
    const WCHAR *db = lpDefault ? lpDefault : empty, *de = db;
    char path[4096];
    unsigned char *text = NULL;
    WCHAR *wtext = NULL;
    size_t len = 0, wlen = 0;
    uint32_t result;
    FILE *f;

    while (*de) de++;
    trim(&db, &de);

    to_utf8(lpFileName, path, sizeof(path));
    f = fopen(path, "rb");
    if (f) {
        fseek(f, 0, SEEK_END);
        len = (size_t)ftell(f);
        fseek(f, 0, SEEK_SET);
        text = malloc(len + 1);
        wtext = malloc((len + 1) * sizeof(WCHAR));
        len = fread(text, 1, len, f);
        fclose(f);
        wlen = to_utf16(text, len, wtext);
    }

    result = copy_out(db, de, lpReturnedString, nSize);
    if (wtext) {
        const WCHAR *p = wtext, *end = wtext + wlen;
        int in_section = 0;
        while (p < end) {
            const WCHAR *b = p, *e, *eq;
            while (p < end && *p != '\n') p++;
            e = p++;
            trim(&b, &e);
            if (b < e && *b == '[') {
                const WCHAR *close = b;
                while (close < e && *close != ']') close++;
                in_section = same_name(b + 1, close, lpAppName);
                continue;
            }
            if (!in_section) continue;
            for (eq = b; eq < e && *eq != '='; eq++) {}
            if (eq < e && same_name(b, eq, lpKeyName)) {
                const WCHAR *vb = eq + 1;
                trim(&vb, &e);
                result = copy_out(vb, e, lpReturnedString, nSize);
                break;
            }
        }
    }
    free(text);
    free(wtext);
    return result;
}
