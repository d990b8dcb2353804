/* Stand-in for advapi32 LogonUser and kernel32 CloseHandle: a logon is checked against this
 * machine's own accounts, the password against /etc/shadow with crypt(); a failed logon sets
 * errno to the Windows error, which Mono hands on as the last Win32 error. */
#include <crypt.h>
#include <errno.h>
#include <shadow.h>
#include <stdint.h>
#include <string.h>

#define ERROR_LOGON_FAILURE 1326

static intptr_t last_token = 0;

int LogonUser(const char *lpszUsername, const char *lpszDomain, const char *lpszPassword,
	int dwLogonType, int dwLogonProvider, void **phToken)
{
	struct spwd *account = lpszUsername != NULL ? getspnam(lpszUsername) : NULL;
	const char *hash = NULL;

	*phToken = NULL;
	if (account != NULL && account->sp_pwdp != NULL && lpszPassword != NULL)
		hash = crypt(lpszPassword, account->sp_pwdp);
	if (hash == NULL || strcmp(hash, account->sp_pwdp) != 0)
	{
		errno = ERROR_LOGON_FAILURE;
		return 0;
	}
	*phToken = (void *)++last_token;
	return 1;
}

int CloseHandle(void *hObject)
{
	return 1;
}
