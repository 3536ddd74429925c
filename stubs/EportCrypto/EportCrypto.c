/*
 * A plain stand-in for EportCrypto.dll, the E-Port card reader's native library
 * (export: char* dataDecrypt2(char* pwd, char* xml)). Built as libEportCrypto.so;
 * TSSBAssistantTool.exe.config maps EportCrypto.dll to it.
 *
 * It stands for a reader holding one card. The card is the PIN file: the file named by the
 * environment variable EPORT_CARD_PIN_FILE, else eportcard.pin beside this library; it
 * holds the card's PIN (one line). No PIN file: the reader's "no card" code "50140".
 * A PIN other than the file's: "51070" (PIN invalid). The right PIN: the data it was given
 * (the stand-in holds no key).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char *reply;

char *dataDecrypt2(char *pwd, char *xml)
{
    char path[4096], pin[256] = "";
    const char *env = getenv("EPORT_CARD_PIN_FILE");
    Dl_info self;
    FILE *f;

    if (env && *env)
        snprintf(path, sizeof path, "%s", env);
    else if (dladdr((void *)dataDecrypt2, &self) && strrchr(self.dli_fname, '/'))
        snprintf(path, sizeof path, "%.*s/eportcard.pin",
                 (int)(strrchr(self.dli_fname, '/') - self.dli_fname), self.dli_fname);
    else
        snprintf(path, sizeof path, "eportcard.pin");

    if (!(f = fopen(path, "r")))
        return "50140";
    if (!fgets(pin, sizeof pin, f))
        pin[0] = '\0';
    fclose(f);
    pin[strcspn(pin, "\r\n")] = '\0';

    if (!pwd || strcmp(pwd, pin) != 0)
        return "51070";

    free(reply);
    reply = strdup(xml ? xml : "");
    return reply;
}
