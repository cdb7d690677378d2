/* Plain stand-in for newwcttj.dll, the native proofreading engine, which does not exist on these
 * machines. Built as an ELF shared object under the engine's file name, it exports the eight
 * functions that CheckWordsNative binds. Its checks use small built-in tables in place of the
 * engine's libraries. Strings arrive and leave as UTF-8 (Mono's marshalling).
 * The dongle is the product's licence check: CALLS4ReadType answers 0, and only a test's own
 * call to TestSetDongle switches it on in that process. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_HITS 256
#define MAX_RUN 64
#define OUTPUT_SIZE 1024
#define MAX_DEPTH 256

/* TagCheckResult's layout; the texts are UTF-16. */
struct tag_check_result
{
    int pos;
    int level;
    uint16_t err_word[32];
    uint16_t cor_word[160];
};

/* Wrong words and their suggestions, at most five each. */
static const char *const wrong_words[] = { "按装", "既使", "布署", "迫不急待", "再接再励", "一愁莫展", "甘败下风", "在坐" };
static const char *const suggestions[][5] = {
    { "安装" }, { "即使" }, { "部署", "布置" }, { "迫不及待" }, { "再接再厉" }, { "一筹莫展" }, { "甘拜下风" }, { "在座" }
};
#define WORD_COUNT (int)(sizeof(wrong_words) / sizeof(wrong_words[0]))

/* Leaders' titles in rank order, and the mark that joins them into a run. */
static const char *const titles[] = { "主席", "总理", "部长", "局长", "处长", "科长" };
#define TITLE_COUNT (int)(sizeof(titles) / sizeof(titles[0]))
#define JOIN_MARK "、"

static const char *const open_marks[] = { "（", "《", "“", "‘", "【", "(", "[" };
static const char *const close_marks[] = { "）", "》", "”", "’", "】", ")", "]" };
#define PAIR_COUNT (int)(sizeof(open_marks) / sizeof(open_marks[0]))

/* Full-width marks, three bytes each in UTF-8, that must not stand side by side. */
static const char *const stop_marks[] = { "，", "。", "、", "；", "：", "？", "！" };
#define STOP_COUNT (int)(sizeof(stop_marks) / sizeof(stop_marks[0]))

static int dongle;
static int hit_count, need_sug;
static int hit_word[MAX_HITS], hit_pos[MAX_HITS];
static char **checked_texts;
static int checked_count;

/* Decodes the UTF-8 character at s into *cp and returns its length in bytes. */
static int utf8_next(const char *s, uint32_t *cp)
{
    const unsigned char *u = (const unsigned char *)s;
    if (u[0] < 0x80)
    {
        *cp = u[0];
        return 1;
    }
    if (u[0] < 0xE0)
    {
        *cp = ((u[0] & 0x1Fu) << 6) | (u[1] & 0x3Fu);
        return 2;
    }
    if (u[0] < 0xF0)
    {
        *cp = ((u[0] & 0x0Fu) << 12) | ((u[1] & 0x3Fu) << 6) | (u[2] & 0x3Fu);
        return 3;
    }
    *cp = ((u[0] & 0x07u) << 18) | ((u[1] & 0x3Fu) << 12) | ((u[2] & 0x3Fu) << 6) | (u[3] & 0x3Fu);
    return 4;
}

/* Returns the UTF-16 length of the first len bytes of s. When out is given, also writes them
 * there: only the tables' own words are written, and they lie in the BMP. */
static int to_utf16(const char *s, size_t len, uint16_t *out)
{
    int n = 0;
    uint32_t cp;
    for (size_t i = 0; i < len; n += cp >= 0x10000 ? 2 : 1)
    {
        i += utf8_next(s + i, &cp);
        if (out != NULL)
            out[n] = (uint16_t)cp;
    }
    return n;
}

/* Returns the index of the entry of list that s starts with, or -1. */
static int match(const char *s, const char *const *list, int count)
{
    for (int i = 0; i < count; i++)
        if (strncmp(s, list[i], strlen(list[i])) == 0)
            return i;
    return -1;
}

static int compare_ints(const void *a, const void *b)
{
    return *(const int *)a - *(const int *)b;
}

/* Switches the dongle on or off in this process. Called only by the tests' own code. */
void TestSetDongle(int on)
{
    dongle = on;
}

int CALLS4ReadType(void)
{
    return dongle;
}

int GetLockLastNumber(void)
{
    return WORD_COUNT;
}

int CheckSentence(int callCode, const char *checkString, int chkEng, int userErr, int weight, int taiwan,
    int fanTi, int leader, int profType, const char *userlibname, int needsug, int bak1, int bak2)
{
    uint32_t cp;
    if (!dongle)
        return -1;
    if (bak1 != 0)
    {
        for (int i = 0; i < checked_count; i++)
            if (strcmp(checked_texts[i], checkString) == 0)
                return 1000;
        checked_texts = realloc(checked_texts, (checked_count + 1) * sizeof(char *));
        checked_texts[checked_count++] = strdup(checkString);
    }
    need_sug = needsug;
    hit_count = 0;
    for (const char *p = checkString; *p != '\0' && hit_count < MAX_HITS; )
    {
        int w = match(p, wrong_words, WORD_COUNT);
        if (w < 0)
        {
            p += utf8_next(p, &cp);
            continue;
        }
        hit_word[hit_count] = w;
        hit_pos[hit_count++] = to_utf16(checkString, p - checkString, NULL);
        p += strlen(wrong_words[w]);
    }
    return hit_count;
}

int FetchCheckResult(int nFetch, struct tag_check_result *result)
{
    if (nFetch < 1 || nFetch > hit_count)
        return 0;
    int w = hit_word[nFetch - 1];
    memset(result, 0, sizeof(*result));
    result->pos = hit_pos[nFetch - 1];
    result->level = 1;
    to_utf16(wrong_words[w], strlen(wrong_words[w]), result->err_word);
    for (int k = 0; need_sug != 0 && k < 5 && suggestions[w][k] != NULL; k++)
        to_utf16(suggestions[w][k], strlen(suggestions[w][k]), result->cor_word + 32 * k);
    return 1;
}

int FreeRepeatSentence(void)
{
    for (int i = 0; i < checked_count; i++)
        free(checked_texts[i]);
    free(checked_texts);
    checked_texts = NULL;
    checked_count = 0;
    return 1;
}

/* Writes a record "n^offset^wrong^right." for each run of titles joined by '、' that is out of
 * rank order; offset is the run's GBK byte offset (ASCII 1 byte, any other character 2). */
int CheckLeaderSort(const char *inputStr, char *outputStr)
{
    int records = 0, offset = 0;
    size_t used = 0;
    uint32_t cp;
    outputStr[0] = '\0';
    for (const char *p = inputStr; *p != '\0'; )
    {
        int ranks[MAX_RUN], n = 0, sorted = 1, t;
        const char *q = p;
        while (n < MAX_RUN && (t = match(q, titles, TITLE_COUNT)) >= 0)
        {
            if (n > 0 && t < ranks[n - 1])
                sorted = 0;
            ranks[n++] = t;
            q += strlen(titles[t]);
            if (strncmp(q, JOIN_MARK, strlen(JOIN_MARK)) != 0 || match(q + strlen(JOIN_MARK), titles, TITLE_COUNT) < 0)
                break;
            q += strlen(JOIN_MARK);
        }
        if (!sorted)
        {
            char right[MAX_RUN * 16] = "", record[MAX_RUN * 32];
            qsort(ranks, n, sizeof(int), compare_ints);
            for (int i = 0; i < n; i++)
            {
                if (i > 0)
                    strcat(right, JOIN_MARK);
                strcat(right, titles[ranks[i]]);
            }
            int len = snprintf(record, sizeof(record), "%d^%d^%.*s^%s.", records + 1, offset, (int)(q - p), p, right);
            if (used + len >= OUTPUT_SIZE)
                break;
            memcpy(outputStr + used, record, len + 1);
            used += len;
            records++;
        }
        do
        {
            p += utf8_next(p, &cp);
            offset += cp < 0x80 ? 1 : 2;
        } while (p < q);
    }
    return records;
}

int IsMatchDot(const char *dotStr)
{
    int stack[MAX_DEPTH], depth = 0, k;
    uint32_t cp;
    for (const char *p = dotStr; *p != '\0'; p += utf8_next(p, &cp))
    {
        if ((k = match(p, open_marks, PAIR_COUNT)) >= 0)
        {
            if (depth == MAX_DEPTH)
                return 0;
            stack[depth++] = k;
        }
        else if ((k = match(p, close_marks, PAIR_COUNT)) >= 0 && (depth == 0 || stack[--depth] != k))
            return 0;
    }
    return depth == 0;
}

int IsLegalMatchDot(const char *dotStr)
{
    uint32_t cp;
    for (const char *p = dotStr; *p != '\0'; p += utf8_next(p, &cp))
        if (match(p, stop_marks, STOP_COUNT) >= 0 && match(p + strlen("，"), stop_marks, STOP_COUNT) >= 0)
            return 0;
    return 1;
}
