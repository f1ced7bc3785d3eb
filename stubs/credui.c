/*
 * Stand-in for CredUIPromptForCredentialsW of Windows' credui.dll. No user sits at this machine:
 * the answer comes from the environment variable CREDUI_ANSWER ("user:password"); when it is not
 * set, the prompt is cancelled.
 */
#include "utf16.h"

#define NO_ERROR 0
#define ERROR_CANCELLED 1223

uint32_t CredUIPromptForCredentialsW(void *pUiInfo, const uint16_t *pszTargetName, void *pContext,
    uint32_t dwAuthError, uint16_t *pszUserName, uint32_t ulUserNameBufferSize, uint16_t *pszPassword,
    uint32_t ulPasswordBufferSize, int *save, uint32_t dwFlags)
{
    const char *answer = getenv("CREDUI_ANSWER");
    if (!answer)
        return ERROR_CANCELLED;
    const char *colon = strchr(answer, ':');
    char *user = strndup(answer, colon ? (size_t)(colon - answer) : strlen(answer));
    utf8_to_u16(user, pszUserName, ulUserNameBufferSize);
    utf8_to_u16(colon ? colon + 1 : "", pszPassword, ulPasswordBufferSize);
    free(user);
    return NO_ERROR;
}
