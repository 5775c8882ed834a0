/*
 * Stand-in for the native core library (niceipcore.dll) that src/UDCSetting.cs imports: the
 * maker's library can't be had here. It holds only the five functions UDCSetting calls and keeps
 * each setting by (client id, name) as a line "client<TAB>name<TAB>value" in a plain text file:
 * the one UDC_SETTINGS_FILE names, else ~/.udcsettings. src/Program.csproj builds it with gcc
 * into libniceipcore.so beside Program.exe, where Mono's DllImport finds it.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define LINE_LEN 4096

static const char *EnabledKey = "DoNotSend"; /* the name UDCSetting.CheckIfAlreadySet reads */
static const char *VLAKey = "VLA";           /* of the empty client id; 1 is a volume licence */

static void SettingsPath(char *path, size_t len)
{
    const char *file = getenv("UDC_SETTINGS_FILE");
    if (file != NULL && file[0] != '\0')
        snprintf(path, len, "%s", file);
    else
        snprintf(path, len, "%s/.udcsettings", getenv("HOME") != NULL ? getenv("HOME") : ".");
}

/* Splits "client\tname\tvalue\n" in place; returns 0 for a line of another form. */
static int SplitLine(char *line, char **name, char **value)
{
    char *tab1 = strchr(line, '\t');
    char *tab2 = tab1 != NULL ? strchr(tab1 + 1, '\t') : NULL;
    if (tab2 == NULL)
        return 0;
    *tab1 = *tab2 = '\0';
    tab2[1 + strcspn(tab2 + 1, "\n")] = '\0';
    *name = tab1 + 1;
    *value = tab2 + 1;
    return 1;
}

/* Copies the stored value of (clientId, name) into value; returns 0 when nothing is stored. */
static int FindSetting(const char *clientId, const char *name, char *value, size_t len)
{
    char path[LINE_LEN], line[LINE_LEN], *n, *v;
    int found = 0;
    FILE *in;

    SettingsPath(path, sizeof path);
    in = fopen(path, "r");
    while (in != NULL && fgets(line, sizeof line, in) != NULL)
    {
        if (SplitLine(line, &n, &v) && strcmp(line, clientId) == 0 && strcmp(n, name) == 0)
        {
            snprintf(value, len, "%s", v);
            found = 1;
        }
    }
    if (in != NULL)
        fclose(in);
    return found;
}

void UDCCoreWriteSetting(const char *clientId, const char *name, const char *value)
{
    char path[LINE_LEN], temp[LINE_LEN + 4], line[LINE_LEN], copy[LINE_LEN], *n, *v;
    FILE *in, *out;

    SettingsPath(path, sizeof path);
    snprintf(temp, sizeof temp, "%s.new", path);
    out = fopen(temp, "w");
    if (out == NULL)
        return;
    in = fopen(path, "r");
    while (in != NULL && fgets(line, sizeof line, in) != NULL)
    {
        strcpy(copy, line);
        if (!(SplitLine(copy, &n, &v) && strcmp(copy, clientId) == 0 && strcmp(n, name) == 0))
            fputs(line, out);
    }
    if (in != NULL)
        fclose(in);
    fprintf(out, "%s\t%s\t%s\n", clientId, name, value);
    fclose(out);
    rename(temp, path);
}

int UDCCoreReadSetting(const char *clientId, const char *name, char *value, int valueLen)
{
    char stored[LINE_LEN];
    if (valueLen <= 0 || !FindSetting(clientId, name, stored, sizeof stored))
        return 0;
    snprintf(value, (size_t)valueLen, "%s", stored);
    return (int)strlen(value);
}

void UDCCoreEnableForClient(const char *clientId, int enabled)
{
    UDCCoreWriteSetting(clientId, EnabledKey, enabled ? "0" : "1");
}

int UDCCoreIsEnabledForClient(const char *clientId)
{
    char stored[LINE_LEN];
    return FindSetting(clientId, EnabledKey, stored, sizeof stored) && strcmp(stored, "0") == 0;
}

int UDCCoreGetVLAValue(void)
{
    char stored[LINE_LEN];
    return FindSetting("", VLAKey, stored, sizeof stored) ? atoi(stored) : 0;
}
