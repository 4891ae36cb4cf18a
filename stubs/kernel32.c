/*
 * Stand-in for the two kernel32 profile functions that IniSettings imports (Windows only):
 * GetPrivateProfileString and WritePrivateProfileString, doing the real INI read and write.
 * Sections and keys match without regard to case; writing creates the file, section or key.
 * Built with gcc into libkernel32.so beside the exe, where Mono looks for "kernel32".
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

/* Reads the whole file; NULL when it can't be opened. */
static char *read_all(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n;
    char *text;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc(n + 1);
    n = (long)fread(text, 1, n, f);
    text[n] = '\0';
    fclose(f);
    return text;
}

/* Section header "[name]": returns name (trimmed, in place) or NULL. */
static char *section_of(char *line)
{
    char *s = trim(line), *close;
    if (*s != '[' || !(close = strchr(s, ']'))) return NULL;
    *close = '\0';
    return trim(s + 1);
}

/* "key=value": returns 1 with key and value trimmed, in place. */
static int key_value(char *line, char **key, char **value)
{
    char *eq = strchr(line, '=');
    if (!eq) return 0;
    *eq = '\0';
    *key = trim(line);
    *value = trim(eq + 1);
    return 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *path)
{
    char *text = read_all(path), *line, *next, *found = NULL, *name, *k, *v;
    int in_section = 0, n;
    for (line = text; line && *line && !found; line = next)
    {
        next = strchr(line, '\n');
        if (next) *next++ = '\0'; else next = line + strlen(line);
        if ((name = section_of(line)) != NULL) in_section = strcasecmp(name, section) == 0;
        else if (in_section && key_value(line, &k, &v) && strcasecmp(k, key) == 0) found = v;
    }
    if (!found) found = (char *)(def ? def : "");
    n = (int)strlen(found);
    if (size <= 0) n = 0;
    else if (n > size - 1) n = size - 1;
    if (size > 0) { memcpy(buffer, found, n); buffer[n] = '\0'; }
    free(text);
    return n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *text = read_all(path), *copy, *line, *next, *name, *k, *v;
    long section_end = -1, key_start = -1, key_end = -1, offset;
    int in_section = 0;
    FILE *f;

    if (!text) text = calloc(1, 1);
    copy = strdup(text);
    /* Finds where the key's line is, or where the section's last line ends. */
    for (line = copy; *line; line = next)
    {
        offset = line - copy;
        next = strchr(line, '\n');
        if (next) *next++ = '\0'; else next = line + strlen(line);
        if ((name = section_of(line)) != NULL)
        {
            in_section = strcasecmp(name, section) == 0;
            if (in_section) section_end = next - copy;
        }
        else if (in_section)
        {
            if (*trim(line)) section_end = next - copy;
            if (key_value(line, &k, &v) && strcasecmp(k, key) == 0 && key_start < 0)
            {
                key_start = offset;
                key_end = next - copy;
            }
        }
    }
    free(copy);

    if (!(f = fopen(path, "wb"))) { free(text); return 0; }
    if (key_start >= 0)
    {
        fwrite(text, 1, key_start, f);
        fprintf(f, "%s=%s\n", key, value);
        fputs(text + key_end, f);
    }
    else if (section_end >= 0)
    {
        fwrite(text, 1, section_end, f);
        if (section_end > 0 && text[section_end - 1] != '\n') fputc('\n', f);
        fprintf(f, "%s=%s\n", key, value);
        fputs(text + section_end, f);
    }
    else
    {
        fputs(text, f);
        if (*text && text[strlen(text) - 1] != '\n') fputc('\n', f);
        fprintf(f, "[%s]\n%s=%s\n", section, key, value);
    }
    fclose(f);
    free(text);
    return 1;
}
