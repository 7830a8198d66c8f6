/* Stand-in for Shell32.dll on Linux: SHGetFolderPath as Program.cs declares it. Folder 26
 * (CSIDL_APPDATA) is the user's application-data folder as Mono names it ($XDG_CONFIG_HOME, else
 * $HOME/.config); 0 on success, E_FAIL otherwise.
 * Build: gcc -shared -fPIC -o libShell32.dll.so Shell32.c */
#include <stdio.h>
#include <stdlib.h>

#define CSIDL_APPDATA 26
#define E_FAIL 0x80004005u

unsigned int SHGetFolderPath(int hwndOwner, int nFolder, int hToken, int dwFlags, char *pszPath)
{
    const char *config = getenv("XDG_CONFIG_HOME");
    const char *home = getenv("HOME");

    if (nFolder != CSIDL_APPDATA)
        return E_FAIL;
    if (config && *config)
        snprintf(pszPath, 260, "%s", config);
    else if (home && *home)
        snprintf(pszPath, 260, "%s/.config", home);
    else
        return E_FAIL;
    return 0;
}
