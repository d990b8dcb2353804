/* Stand-in for the checks 008 makes at start: WxEtsEula.dll ETSWasEulaAccepted (the EULA is
 * accepted when the product is installed, as it is here) and Userenv GetProfileType (the user's
 * profile is a normal local one: no PT_TEMPORARY, PT_ROAMING or PT_MANDATORY flag). */

int ETSWasEulaAccepted(void)
{
	return 1;
}

int GetProfileType(int *pdwFlags)
{
	*pdwFlags = 0;
	return 1;
}
