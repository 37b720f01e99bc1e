/*
 * Removes presentation/languages, which these tests treat as a Gold-only error, and checks the
 * level option and the certification guessed without it. Stopping at Silver should pass without
 * aps020. Asking for Gold should fail with no suitability line. With no level given, the program
 * should name Silver. A Silver-level error should leave the package valid but suited to no
 * certification.
 */
using Xunit;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// The level option, and the certification guessed without it.
	/// </summary>
	public class LevelTests : PackageTest
	{
		private string GoldErrorOnly()
		{
			return Zip("demo-1.0-1.app.zip", Meta12.Replace("<languages><language>en</language></languages>", ""));
		}

		[Fact]
		public void LevelStopsAtThatLevel()
		{
			string package = GoldErrorOnly();

			Result silver = Run("-l", "Silver", package);
			// "gold" in lower case after '=' is expected to be accepted, just as "Silver" given as
			// a separate argument is.
			Result gold = Run("--level=gold", package);

			Assert.Equal(0, silver.Code);
			Assert.DoesNotContain("aps020", silver.Output);
			Assert.Equal(1, gold.Code);
			Assert.Contains("APP-META.xml: Error aps020: Element /application/presentation/languages is missing.", gold.Output);
			Assert.DoesNotContain("suitable", gold.Output);
		}

		[Fact]
		public void GuessNamesTheCertification()
		{
			Result result = Run(GoldErrorOnly());

			Assert.Equal(0, result.Code);
			Assert.Contains("Certification criteria 4.3.2 - Failed", result.Output);
			Assert.Contains("Package is suitable for the Silver certification.", result.Output);
		}

		[Fact]
		public void SilverErrorSuitsNoCertification()
		{
			// Only the top-level homepage matches this text, because the vendor and packager
			// homepages differ.
			Result result = Run(Zip("demo-1.0-1.app.zip", Meta12.Replace("<homepage>http://example.com/</homepage>", "")));

			Assert.Equal(0, result.Code);
			Assert.Contains("Package is a valid APS package but not suitable for any certification yet.", result.Output);
		}
	}
}
