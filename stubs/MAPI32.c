/* Stand-in for MAPI32.DLL, the default mail client's Simple MAPI, for Linux.
 * MAPILogon and MAPILogoff succeed; MAPISendMail delivers each message as a mail client's outbox
 * would: one file per message in the folder named by MAPI_OUTBOX (else TMPDIR, else /tmp), with
 * the recipients by class, the subject, the attachments' paths and the body.
 * Build: gcc -shared -fPIC -o libMAPI32.DLL.so MAPI32.c */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_E_ATTACHMENT_NOT_FOUND 11
#define MAPI_DIALOG 0x8

typedef struct {
    uint32_t ulReserved, ulRecipClass;
    char *lpszName, *lpszAddress;
    uint32_t ulEIDSize;
    void *lpEntryID;
} MapiRecipDesc;

typedef struct {
    uint32_t ulReserved, flFlags, nPosition;
    char *lpszPathName, *lpszFileName;
    void *lpFileType;
} MapiFileDesc;

typedef struct {
    uint32_t ulReserved;
    char *lpszSubject, *lpszNoteText, *lpszMessageType, *lpszDateReceived, *lpszConversationID;
    uint32_t flFlags;
    MapiRecipDesc *lpOriginator;
    uint32_t nRecipCount;
    MapiRecipDesc *lpRecips;
    uint32_t nFileCount;
    MapiFileDesc *lpFiles;
} MapiMessage;

uint32_t MAPILogon(uintptr_t ulUIParam, char *lpszProfileName, char *lpszPassword,
                   uint32_t flFlags, uint32_t ulReserved, uintptr_t *lplhSession)
{
    *lplhSession = 1;
    return SUCCESS_SUCCESS;
}

uint32_t MAPILogoff(uintptr_t lhSession, uintptr_t ulUIParam, uint32_t flFlags, uint32_t ulReserved)
{
    return SUCCESS_SUCCESS;
}

/* Windows paths reach us joined with '\\'. */
static char *local_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

uint32_t MAPISendMail(uintptr_t lhSession, uintptr_t ulUIParam, MapiMessage *msg,
                      uint32_t flFlags, uint32_t ulReserved)
{
    static const char *classes[] = { "From", "To", "Cc", "Bcc" };
    static int count = 0;
    const char *dir = getenv("MAPI_OUTBOX");
    char name[4096];
    uint32_t i;
    FILE *f;

    for (i = 0; i < msg->nFileCount; i++) {
        char *path = local_path(msg->lpFiles[i].lpszPathName);
        int found = access(path, R_OK) == 0;
        free(path);
        if (!found)
            return MAPI_E_ATTACHMENT_NOT_FOUND;
    }

    if (!dir || !*dir)
        dir = getenv("TMPDIR");
    if (!dir || !*dir)
        dir = "/tmp";
    snprintf(name, sizeof name, "%s/mapi-%ld-%d-%d.txt", dir, (long)time(NULL), (int)getpid(), ++count);
    f = fopen(name, "w");
    if (!f)
        return MAPI_E_FAILURE;

    fprintf(f, "Dialog: %s\n", (flFlags & MAPI_DIALOG) ? "yes" : "no");
    for (i = 0; i < msg->nRecipCount; i++) {
        MapiRecipDesc *r = &msg->lpRecips[i];
        fprintf(f, "%s: %s <%s>\n", classes[r->ulRecipClass & 3], r->lpszName ? r->lpszName : "",
                r->lpszAddress ? r->lpszAddress : "");
    }
    fprintf(f, "Subject: %s\n", msg->lpszSubject ? msg->lpszSubject : "");
    for (i = 0; i < msg->nFileCount; i++) {
        char *path = local_path(msg->lpFiles[i].lpszPathName);
        fprintf(f, "Attachment: %s\n", path);
        free(path);
    }
    fprintf(f, "\n%s\n", msg->lpszNoteText ? msg->lpszNoteText : "");
    fclose(f);
    return SUCCESS_SUCCESS;
}
