using System.Linq;
using PwdGenerator;
using Xunit;

namespace PwdGenerator.Tests
{
	// The drive passwords the wizard generates, under the default filter.
	public class PasswordGeneratorTests
	{
		[Fact]
		public void GetPasswordMeetsTheDefaultFilter()
		{
			string password = new PasswordGenerator().GetPassword();
			Assert.Equal(20, password.Length);
			Assert.InRange(password.Count(char.IsDigit), 1, 3);
			Assert.InRange(password.Count(char.IsUpper), 2, 8);
			Assert.All(password, c => Assert.True(char.IsLetterOrDigit(c) && "10Oo1iI".IndexOf(c) < 0 && password.Count(d => d == c) <= 4));
		}
	}
}
