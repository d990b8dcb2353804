/*
 * Lists the account kinds used to select users, numbered from zero.
 */
using System.DirectoryServices;

namespace TdmProxy
{
	public enum AcccountType
	{
		Admin = 0,
		RcvrUser = 1,
		Sso = 2,
		RcvrOem = 3,
		User = 4,
	};
}
