using System.Linq;
using System.Threading.Tasks;
using PwdGenerator;
using Xunit;

namespace PwdGenerator.Tests
{
	// The drive passwords the wizard generates, under the default filter, and those of a filter given.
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

		[Fact]
		public async Task GetPasswordMeetsAGivenFilter()
		{
			FilterParameter filter = new FilterParameter();
			filter.minLength = 8;
			filter.maxLength = 12;
			filter.minDigitChar = filter.minUpperCaseChar = filter.minNonAlaphaNumericChar = 3;
			filter.maxDigitChar = filter.maxUpperCaseChar = filter.maxNonAlaphaNumericChar = 4;
			filter.maxInstance = 2;
			filter.allowedNonAlphaNumericChars = "#$%&";
			filter.excludsiveChars = "";
			PasswordGenerator generator = new PasswordGenerator(filter);
			for (int i = 0; i < 20; i++)
			{
				string password = generator.GetPassword();
				Assert.InRange(password.Length, 9, 12);
				Assert.InRange(password.Count(char.IsDigit), 3, 4);
				Assert.InRange(password.Count(char.IsUpper), 3, 4);
				Assert.InRange(password.Count(c => "#$%&".IndexOf(c) >= 0), 3, 4);
				Assert.All(password, c => Assert.True((char.IsLetterOrDigit(c) || "#$%&".IndexOf(c) >= 0) && password.Count(d => d == c) <= 2));
			}

			filter.minDigitChar = filter.minUpperCaseChar = filter.minNonAlaphaNumericChar = 0;
			Task<string> free = Task.Run(() => new PasswordGenerator(filter).GetPassword());
			Assert.Same(free, await Task.WhenAny(free, Task.Delay(10000)));
			Assert.InRange((await free).Length, 8, 12);
		}
	}
}
