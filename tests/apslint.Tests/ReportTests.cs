/*
 * Runs the tool with -o pointing into the test directory, then reads the XML file back and checks
 * its structure with XPath. One test empties the category so that a Gold-level error appears next
 * to a passing Basic level. The other feeds a file that is not a zip to see that the report is
 * still written when validation stops early. Both expect exit code 1, which marks a package that
 * fails rather than a tool error.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// The XML report written with -o.
	/// </summary>
	public class ReportTests : PackageTest
	{
		/// <summary>
		/// Loads the file at the same path the tests pass to -o, so it only works after Run has
		/// written it.
		/// </summary>
		private XmlDocument Report()
		{
			var report = new XmlDocument();
			report.Load(Path.Combine(Dir, "report.xml"));
			return report;
		}

		[Fact]
		public void ReportHoldsPackageOptionsMessagesAndCriteria()
		{
			string package = Zip("demo-1.0-1.app.zip", Meta12.Replace("<category>Web/Blogs</category>", "<category></category>"));

			Result result = Run("-o", Path.Combine(Dir, "report.xml"), "-l", "Gold", package);
			XmlDocument report = Report();

			Assert.Equal(1, result.Code);
			Assert.Equal("demo-1.0-1.app.zip", report.SelectSingleNode("/report/package/@filename").Value);
			Assert.Equal("1.2", report.SelectSingleNode("/report/package/@format-version").Value);
			Assert.Equal("Demo", report.SelectSingleNode("/report/package/application/name").InnerText);
			Assert.Equal("Gold", report.SelectSingleNode("/report/validation-options/level").InnerText);
			Assert.Equal("Passed", report.SelectSingleNode("//validation[@level='Basic']/@status").Value);
			XmlNode message = report.SelectSingleNode("//validation[@level='Gold'][@status='Failed']/message");
			Assert.Equal("021", message.SelectSingleNode("id").InnerText);
			Assert.Equal("APP-META.xml", message.SelectSingleNode("file/@name").Value);
			// The line number is where the category element lies in the Meta12 text, so
			// reformatting that text changes it.
			Assert.Equal("16", message.SelectSingleNode("file/@line").Value);
			// The xpath carries [1] positions on each step, while the message text uses the plain
			// path.
			Assert.Equal("/application[1]/presentation[1]/categories[1]/category[1]", message.SelectSingleNode("xpath").InnerText);
			Assert.StartsWith("Element /application/presentation/categories/category is empty.", message.SelectSingleNode("text").InnerText);
			Assert.Equal("Error", message.SelectSingleNode("severity").InnerText);
			Assert.Equal("Failed", report.SelectSingleNode("//certification-report/criteria[@name='4.1.3']/@status").Value);
			Assert.Equal("Categories", report.SelectSingleNode("//certification-report/criteria[@name='4.1.3']/@title").Value);
			Assert.Equal("Passed", report.SelectSingleNode("//certification-report/criteria[@name='3.2.1']/@status").Value);
		}

		[Fact]
		public void ReportIsWrittenWhenValidationIsAborted()
		{
			// The content starts with 'PK' like a zip but is not one, which gives 'Corrupted
			// package file.' and no criteria at all.
			string package = Path.Combine(Dir, "corrupt.app.zip");
			File.WriteAllText(package, "PK not a zip archive");

			Result result = Run("-o", Path.Combine(Dir, "report.xml"), package);
			XmlDocument report = Report();

			Assert.Equal(1, result.Code);
			Assert.Equal("Failed", report.SelectSingleNode("//validation[@level='Basic']/@status").Value);
			Assert.StartsWith("Corrupted package file.", report.SelectSingleNode("//validation[@level='Basic']/message/text").InnerText);
			Assert.Null(report.SelectSingleNode("//certification-report/criteria"));
		}
	}
}
