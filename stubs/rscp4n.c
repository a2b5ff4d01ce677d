/*
 * Stand-in for the native code page library (librscp4n), which can't be had here.
 * It holds only the rscpC... functions that the C# code calls, built on glibc's iconv.
 * Unicode is code page 0, as UTF-16 in the machine's order; the other code pages are the
 * ones that CheckCharsetOfString's language table names.
 */
#include <errno.h>
#include <iconv.h>
#include <locale.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define RSCP4N_TOOLONG 32
#define RSCP4N_INVAL 16
#define RSCP4N_CALL 64
#define RSCP4N_NOOBJ 128
#define RSCP4N_NOCONV 2048

#define RSCP_NO_SHORT_CNV 0
#define RSCP_SB2UC 1
#define RSCP_DB2UC 2
#define RSCP_UC2SB 3
#define RSCP_UC2DB 4

#if __BYTE_ORDER__ == __ORDER_BIG_ENDIAN__
#define UNICODE_CHARSET "UTF-16BE"
#else
#define UNICODE_CHARSET "UTF-16LE"
#endif

#define REPL_CHAR '#'

/* kind: 0 Unicode, 1 single-byte, 2 double-byte, 3 transliteration (only into it) */
static const struct { int cp; const char *charset; int kind; } code_pages[] = {
    {0, UNICODE_CHARSET, 0},
    {1100, "ISO-8859-1", 1}, {1101, "ASCII", 1}, {1106, "ISO646-DE", 1},
    {1401, "ISO-8859-2", 1}, {1500, "ISO-8859-5", 1}, {1610, "ISO-8859-9", 1},
    {1700, "ISO-8859-7", 1}, {1800, "ISO-8859-8", 1}, {1900, "ISO-8859-4", 1},
    {8600, "TIS-620", 1}, {8700, "ISO-8859-6", 1},
    {8000, "SHIFT_JIS", 2}, {8300, "BIG5", 2}, {8400, "GB2312", 2}, {8500, "EUC-KR", 2},
    {1155, "ASCII", 3}, {1157, "ISO646-DE", 3},
};

typedef struct rscpCObj {
    int fromCp, toCp, ignoreErr;
    int fromKind, toKind;
    char fromCharset[32], toCharset[48];
} rscpCObj_t;

static int find_code_page(int cp)
{
    for (size_t i = 0; i < sizeof code_pages / sizeof code_pages[0]; i++)
        if (code_pages[i].cp == cp)
            return (int) i;
    return -1;
}

/* Transliteration needs an LC_CTYPE that has its tables. */
static locale_t translit_locale(void)
{
    static locale_t loc;
    if (!loc)
        loc = newlocale(LC_CTYPE_MASK, "C.UTF-8", (locale_t) 0);
    return loc;
}

int rscpCOpenConvObj(int fromCp, int toCp, int ignoreErr, rscpCObj_t **ppConvObj)
{
    int from = find_code_page(fromCp), to = find_code_page(toCp);
    *ppConvObj = NULL;
    if (from < 0 || to < 0)
        return RSCP4N_INVAL;
    rscpCObj_t *obj = calloc(1, sizeof *obj);
    obj->fromCp = fromCp;
    obj->toCp = toCp;
    obj->ignoreErr = ignoreErr;
    obj->fromKind = code_pages[from].kind;
    obj->toKind = code_pages[to].kind;
    strcpy(obj->fromCharset, code_pages[from].charset);
    strcpy(obj->toCharset, code_pages[to].charset);
    if (obj->toKind == 3)
        strcat(obj->toCharset, "//TRANSLIT");
    iconv_t cd = iconv_open(obj->toCharset, obj->fromCharset);
    if (cd == (iconv_t) -1) {
        free(obj);
        return RSCP4N_INVAL;
    }
    iconv_close(cd);
    *ppConvObj = obj;
    return 0;
}

int rscpCGetShortCutType(rscpCObj_t *obj)
{
    if (!obj)
        return RSCP_NO_SHORT_CNV;
    if (obj->toKind == 0 && obj->fromKind == 1)
        return RSCP_SB2UC;
    if (obj->toKind == 0 && obj->fromKind == 2)
        return RSCP_DB2UC;
    if (obj->fromKind == 0 && obj->toKind == 1)
        return RSCP_UC2SB;
    if (obj->fromKind == 0 && obj->toKind == 2)
        return RSCP_UC2DB;
    return RSCP_NO_SHORT_CNV;
}

/*
 * Converts inLen bytes at in into at most outLen bytes at out; with outLen < 0 it only counts.
 * *inDone gets the input bytes done (where it stopped on an error), *outDone the output bytes.
 * With ignoreErr, what can't be converted becomes '#' and the conversion goes on.
 */
int rscpCConvert(rscpCObj_t *obj, char *in, int inLen, char *out, int outLen, int *inDone, int *outDone)
{
    char scratch[256];
    int ret = 0, count = 0;
    *inDone = *outDone = 0;
    if (!obj)
        return RSCP4N_NOOBJ;
    locale_t prev = uselocale(translit_locale());
    iconv_t cd = iconv_open(obj->toCharset, obj->fromCharset);
    uint16_t ucRepl = REPL_CHAR;
    const char *repl = obj->toKind == 0 ? (const char *) &ucRepl : "#";
    size_t replLen = obj->toKind == 0 ? 2 : 1;
    int unit = obj->fromKind == 0 ? 2 : 1;
    char *ip = in, *op = out;
    size_t il = (size_t) inLen, ol = outLen < 0 ? 0 : (size_t) outLen;
    while (il > 0) {
        if (outLen < 0) {
            op = scratch;
            ol = sizeof scratch;
        }
        char *opStart = op;
        size_t r = iconv(cd, &ip, &il, &op, &ol);
        count += (int) (op - opStart);
        if (r != (size_t) -1)
            break;
        if (errno == E2BIG) {
            if (outLen < 0)
                continue;
            ret = RSCP4N_TOOLONG;
            break;
        }
        if (!obj->ignoreErr) {
            ret = RSCP4N_NOCONV;
            break;
        }
        if (outLen >= 0 && ol < replLen) {
            ret = RSCP4N_TOOLONG;
            break;
        }
        if (outLen >= 0) {
            memcpy(op, repl, replLen);
            op += replLen;
            ol -= replLen;
        }
        count += (int) replLen;
        /* A surrogate pair that can't be converted gives one '#'. */
        size_t skip = unit;
        if (unit == 2 && il >= 4) {
            uint16_t hi, lo;
            memcpy(&hi, ip, 2);
            memcpy(&lo, ip + 2, 2);
            if ((hi & 0xFC00) == 0xD800 && (lo & 0xFC00) == 0xDC00)
                skip = 4;
        }
        if (skip > il)
            skip = il;
        ip += skip;
        il -= skip;
    }
    iconv_close(cd);
    uselocale(prev);
    *inDone = (int) (ip - in);
    *outDone = count;
    return ret;
}

/* Converts one whole sequence: the output length, -1 where it can't, -2 where it is cut off. */
static int convert_one(iconv_t cd, const void *in, size_t inLen, void *out, size_t outSize)
{
    char *ip = (char *) in, *op = out;
    size_t il = inLen, ol = outSize;
    iconv(cd, NULL, NULL, NULL, NULL);
    if (iconv(cd, &ip, &il, &op, &ol) == (size_t) -1)
        return errno == EINVAL ? -2 : -1;
    return (int) (outSize - ol);
}

static int open_tab(rscpCObj_t *obj, int type, const char *to, const char *from, iconv_t *cd)
{
    if (!obj)
        return RSCP4N_NOOBJ;
    if (rscpCGetShortCutType(obj) != type)
        return RSCP4N_CALL;
    *cd = iconv_open(to, from);
    return *cd == (iconv_t) -1 ? RSCP4N_INVAL : 0;
}

int rscpCGetSingleByte2UnicodeTab(rscpCObj_t *obj, uint16_t *tab)
{
    iconv_t cd;
    int ret = open_tab(obj, RSCP_SB2UC, UNICODE_CHARSET, obj ? obj->fromCharset : "", &cd);
    if (ret)
        return ret;
    for (int b = 0; b < 256; b++) {
        unsigned char in = (unsigned char) b;
        uint16_t uc;
        tab[b] = convert_one(cd, &in, 1, &uc, sizeof uc) == 2 ? uc : REPL_CHAR;
    }
    iconv_close(cd);
    return 0;
}

int rscpCGetUnicode2SingleByteTab(rscpCObj_t *obj, unsigned char *tab, int *used)
{
    iconv_t cd;
    int ret = open_tab(obj, RSCP_UC2SB, obj ? obj->toCharset : "", UNICODE_CHARSET, &cd);
    if (ret)
        return ret;
    *used = 0;
    for (int cp = 0; cp < 0x10000; cp++) {
        uint16_t uc = (uint16_t) cp;
        unsigned char b;
        tab[cp] = REPL_CHAR;
        if ((cp & 0xF800) != 0xD800 && convert_one(cd, &uc, 2, &b, 1) == 1) {
            tab[cp] = b;
            *used = cp + 1;
        }
    }
    iconv_close(cd);
    return 0;
}

/*
 * valueTab: per BMP code point one byte (below 256) or lead << 8 | trail; per high surrogate
 * its block of 1024 in dbTab. These code pages have nothing past the BMP: one block, all '#'.
 */
int rscpCGetUnicode2DoubleByteTab(rscpCObj_t *obj, uint16_t *valueTab, uint16_t *dbTab, int *used)
{
    iconv_t cd;
    int ret = open_tab(obj, RSCP_UC2DB, obj ? obj->toCharset : "", UNICODE_CHARSET, &cd);
    if (ret)
        return ret;
    for (int cp = 0; cp < 0x10000; cp++) {
        uint16_t uc = (uint16_t) cp;
        unsigned char b[4];
        valueTab[cp] = REPL_CHAR;
        if ((cp & 0xFC00) == 0xD800)
            valueTab[cp] = 0;
        else if ((cp & 0xFC00) == 0xDC00)
            continue;
        else {
            int n = convert_one(cd, &uc, 2, b, sizeof b);
            if (n == 1)
                valueTab[cp] = b[0];
            else if (n == 2)
                valueTab[cp] = (uint16_t) (b[0] << 8 | b[1]);
        }
    }
    for (int i = 0; i < 1024; i++)
        dbTab[i] = REPL_CHAR;
    *used = 1024;
    iconv_close(cd);
    return 0;
}

/*
 * Per lead byte its length (1 or 2) and, for length 1, its character; per two-byte sequence
 * (lead << 8 | trail) its code point; per lead byte the character for its broken sequence.
 */
int rscpCGetDoubleByte2UnicodeTab(rscpCObj_t *obj, unsigned char *leadLength, uint16_t *leadValue,
                                  int32_t *db2ucTab, uint16_t *brokenTab)
{
    iconv_t cd;
    int ret = open_tab(obj, RSCP_DB2UC, "WCHAR_T", obj ? obj->fromCharset : "", &cd);
    if (ret)
        return ret;
    for (int lead = 0; lead < 256; lead++) {
        unsigned char in[2] = {(unsigned char) lead, 0};
        uint32_t wc[2];
        int n = convert_one(cd, in, 1, wc, sizeof wc);
        leadLength[lead] = n == -2 ? 2 : 1;
        leadValue[lead] = n == 4 && wc[0] < 0x10000 ? (uint16_t) wc[0] : REPL_CHAR;
        brokenTab[lead] = REPL_CHAR;
        for (int trail = 0; trail < 256; trail++) {
            in[1] = (unsigned char) trail;
            db2ucTab[lead << 8 | trail] =
                leadLength[lead] == 2 && convert_one(cd, in, 2, wc, sizeof wc) == 4 ? (int32_t) wc[0] : REPL_CHAR;
        }
    }
    iconv_close(cd);
    return 0;
}
