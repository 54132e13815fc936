/*
 * Stand-in for Windows' winmm.dll (MCI sound), which Linux has no counterpart for.
 * Built as libwinmm.so, where Mono finds it for [DllImport("winmm.dll")]. It plays nothing:
 * it accepts every MCI command, writes it to standard error and answers 0 (success).
 */
#include <stdio.h>

int mciSendString(const char *command, char *returnString, int returnLength, void *callback)
{
    (void)callback;
    fprintf(stderr, "mciSendString: %s\n", command);
    if (returnString != NULL && returnLength > 0)
        returnString[0] = '\0';
    return 0;
}
