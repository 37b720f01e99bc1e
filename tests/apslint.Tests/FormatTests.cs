/*
 * Zips a package whose only given file is APP-META.xml, for which Zip still adds a signed
 * APP-LIST.xml, and checks which rule set runs. A bare namespace should report version 1.0 and run
 * the aps070 mapping check. A version="1.1" attribute, or --format-version 1.1, should instead run
 * the 1.1 rules, including the obsolete-summary warning aps010.
 */
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// The format version, detected or forced, picks the rules that run.
	/// </summary>
	public class FormatTests : PackageTest
	{
		private const string Meta10 = @"<application xmlns=""http://apstandard.com/ns/1"">
  <name>Demo</name><version>1.0</version><release>1</release>
  <summary>A demo application.</summary>
  <categories><category>Web/Blogs</category></categories>
  <mapping url=""/"" path=""site""/>
</application>";

		private string Package(string meta)
		{
			return Zip("demo-1.0-1.app.zip", new Dictionary<string, byte[]> {{"APP-META.xml", Encoding.UTF8.GetBytes(meta)}});
		}

		[Fact]
		public void NamespaceOnlyMeansVersion10()
		{
			Result result = Run(Package(Meta10));

			Assert.Contains("Package format version - 1.0", result.Output);
			Assert.Contains("APP-META.xml(5,4): Error aps070: No package directory matches mapping path 'site'.", result.Output);
			Assert.DoesNotContain("Warning aps010", result.Output);
		}

		[Fact]
		public void VersionAttributeSelects11()
		{
			// The version attribute is inserted into the root start tag; line numbers stay the
			// same, so summary is still reported at (3,4).
			Result result = Run(Package(Meta10.Replace("ns/1\">", "ns/1\" version=\"1.1\">")));

			Assert.Contains("Package format version - 1.1", result.Output);
			Assert.Contains("APP-META.xml(3,4): Warning aps010: Element 'summary' is obsolete; use presentation/summary instead.", result.Output);
			Assert.DoesNotContain("aps070", result.Output);
		}

		[Fact]
		public void FormatVersionOptionForcesRules()
		{
			Result result = Run("--format-version", "1.1", Package(Meta10));

			// A forced version does not change the version reported as detected, which is still
			// 1.0, but the 1.1 rules run in place of the 1.0 ones.
			Assert.Contains("Package format version - 1.0", result.Output);
			Assert.Contains("Warning aps010: Element 'summary' is obsolete", result.Output);
			Assert.DoesNotContain("aps070", result.Output);
		}
	}
}
