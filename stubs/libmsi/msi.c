/* Stand-in for msi.dll (Windows Installer's API), built as libmsi.so beside the program: Mono
 * resolves DllImport("msi.dll") to it. It reads the product records that the msiexec stand-in
 * (stubs/StandIn/Msiexec.cs) writes to $HOME/.local/share/msi-standin/{ProductCode}, a line
 * "Name=value" each. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

#define INSTALLSTATE_UNKNOWN -1
#define INSTALLSTATE_DEFAULT 5
#define ERROR_SUCCESS 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608

static FILE *open_record(const char *product)
{
    char path[4096];
    const char *home = getenv("HOME");
    if (!home || !product || strchr(product, '/'))
        return NULL;
    snprintf(path, sizeof path, "%s/.local/share/msi-standin/%s", home, product);
    return fopen(path, "r");
}

int MsiQueryProductState(const char *product)
{
    FILE *record = open_record(product);
    if (!record)
        return INSTALLSTATE_UNKNOWN;
    fclose(record);
    return INSTALLSTATE_DEFAULT;
}

/* UTF-16 (as marshalled by CharSet.Unicode) to ASCII; record names and codes are ASCII. */
static void narrow(const uint16_t *wide, char *out, size_t size)
{
    size_t i = 0;
    for (; wide && wide[i] && i + 1 < size; i++)
        out[i] = (char)wide[i];
    out[i] = 0;
}

int MsiGetProductInfoW(const uint16_t *product, const uint16_t *property, uint16_t *value, int *length)
{
    char name[256], code[256], line[8192];
    int result = ERROR_UNKNOWN_PROPERTY;
    if (!product || !property || !length)
        return ERROR_INVALID_PARAMETER;
    narrow(product, code, sizeof code);
    narrow(property, name, sizeof name);

    FILE *record = open_record(code);
    if (!record)
        return ERROR_UNKNOWN_PRODUCT;
    size_t nameLength = strlen(name);
    while (fgets(line, sizeof line, record))
    {
        if (strncmp(line, name, nameLength) != 0 || line[nameLength] != '=')
            continue;
        /* the value is UTF-8; bytes past ASCII are widened one by one (folder names stay ASCII here) */
        char *text = line + nameLength + 1;
        text[strcspn(text, "\r\n")] = 0;
        int needed = (int)strlen(text);
        if (!value || *length <= needed)
            result = ERROR_MORE_DATA;
        else
        {
            for (int i = 0; i <= needed; i++)
                value[i] = (unsigned char)text[i];
            result = ERROR_SUCCESS;
        }
        *length = needed;
        break;
    }
    fclose(record);
    return result;
}
