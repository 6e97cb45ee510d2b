/* Stand-in for the Windows kernel32 function GetPrivateProfileString, which MatchcodeAPI calls through
   DllImport("kernel32") to read mcconfig.ini. Built into libkernel32.so beside addressing.exe. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

static int copy(char *ret, int size, const char *value)
{
    int n = (int)strlen(value);
    if (size <= 0)
        return 0;
    if (n > size - 1)
        n = size - 1;
    memcpy(ret, value, n);
    ret[n] = '\0';
    return n;
}

/* The value of key in [section] of the INI file, or def; section and key in any case. */
int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char line[4096];
    int inSection = 0;
    FILE *file = fopen(path, "r");
    if (file == NULL)
        return copy(ret, size, def ? def : "");

    while (fgets(line, sizeof line, file) != NULL)
    {
        char *text = trim(line);
        char *equals;
        if (*text == '[')
        {
            char *close = strchr(text, ']');
            if (close != NULL)
                *close = '\0';
            inSection = strcasecmp(trim(text + 1), section) == 0;
            continue;
        }
        equals = strchr(text, '=');
        if (!inSection || equals == NULL || *text == ';')
            continue;
        *equals = '\0';
        if (strcasecmp(trim(text), key) == 0)
        {
            int n = copy(ret, size, trim(equals + 1));
            fclose(file);
            return n;
        }
    }
    fclose(file);
    return copy(ret, size, def ? def : "");
}
