/* Stand-in for the user32 and kernel32 calls of 011's NonLocalizedTextBox and its helper: the
 * active keyboard layout is kept in memory, so the next GetKeyboardLayoutName names a layout that
 * LoadKeyboardLayout activated; Beep makes no sound. */
#include <stdlib.h>
#include <string.h>

#define KLF_ACTIVATE 0x00000001
#define KL_NAMELENGTH 9

static char active_layout[KL_NAMELENGTH] = "00000409";

long LoadKeyboardLayout(const char *pwszKLID, unsigned int Flags)
{
	char *end;
	long layout;

	if (pwszKLID == NULL || strlen(pwszKLID) != KL_NAMELENGTH - 1)
		return 0;
	layout = strtol(pwszKLID, &end, 16);
	if (*end != '\0' || layout == 0)
		return 0;
	if (Flags & KLF_ACTIVATE)
		memcpy(active_layout, pwszKLID, KL_NAMELENGTH);
	return layout;
}

long GetKeyboardLayoutName(char *pwszKLID)
{
	memcpy(pwszKLID, active_layout, KL_NAMELENGTH);
	return 1;
}

int Beep(int freq, int duration)
{
	return 1;
}
