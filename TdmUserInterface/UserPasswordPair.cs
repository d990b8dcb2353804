/*
 * Pairs an account with its password held as a SecureString, which is made read-only when the pair
 * is built; equality and hash code use only the account's domain and name, so two pairs for the
 * same account are equal whatever their passwords.
 */
using System.Security;
using TdmUtil;
using TdmProxy;

namespace TdmUserInterface
{
	public class UserPasswordPair
	{
		UserAccount user;
		SecureString password;

		public UserPasswordPair(UserAccount user, SecureString password)
		{
			this.user = user;
			this.password = password;
			password.MakeReadOnly();
		}

		public UserAccount User
		{
			get { return user; }
		}

		public string getPassword()
		{
			return SecureStringUtil.SecureStringToString(password);
		}

		public override bool Equals(object obj)
		{
			UserPasswordPair other = obj as UserPasswordPair;
			if (other == null)
			{
				return false;
			}

			return user.Domain == other.User.Domain && user.Name == other.User.Name;
		}

		public override int GetHashCode()
		{
			return (user.Domain + user.Name).GetHashCode();
		}
	}
}
