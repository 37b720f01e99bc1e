/*
 * Checks single validation rules by editing one fragment of the valid 1.2 meta text, zipping the
 * result as demo-1.0-1.app.zip and looking for an expected message in the tool output. Each theory
 * row gives the text to find, its replacement and a message fragment, and Validate does the edit
 * and the run. The last test builds APP-LIST.xml from a copy of the package files and then changes
 * both the files and the list, so that the listing and the contents disagree in known ways.
 */
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// The rules of the checks, each seen on the valid 1.2 package with one part of its meta file
	/// changed.
	/// </summary>
	public class RuleTests : PackageTest
	{
		/// <summary>
		/// These fragments serve as the from side of rows. Replacing only an opening tag keeps the
		/// element's children and closing tag. Replacing &lt;provision&gt; with new text that ends
		/// in &lt;provision&gt; inserts that text just before it.
		/// </summary>
		private const string Setting = "<setting id=\"admin\" type=\"string\" default-value=\"admin\">";
		private const string Mapping = "<mapping url=\"/\" path=\"htdocs\"/>";
		private const string Provision = "<provision>";

		/// <summary>
		/// Asserting that from occurs first matters because string.Replace changes nothing when the
		/// text is absent, and the test would then check the unmodified package. Replace also
		/// changes every occurrence, not just the first. A 32x32 PNG is added as images/small.png
		/// so icon rows can point at a real image of the wrong size, and Dictionary.Add throws if
		/// Files already holds that name.
		/// </summary>
		private Result Validate(string from, string to)
		{
			Assert.Contains(from, Meta12);
			Dictionary<string, byte[]> files = Files(Meta12.Replace(from, to));
			files.Add("images/small.png", Png(32, 32));
			return Run(Zip("demo-1.0-1.app.zip", files));
		}

		/// <summary>
		/// The last row points every reference to images/shot.png at the 64-pixel icon, so the
		/// screenshot width check aps041 fails on it.
		/// </summary>
		[Theory]
		[InlineData("images/icon.png\"/>", "images/small.png\"/>", "Error aps040: Image must be 64x64 pixels.")]
		[InlineData("images/icon.png\"/>", "htdocs/index.php\"/>", "Error aps043: Image format is not supported. Supported formats: JPEG,PNG,GIF.|htdocs/index.php: Error aps044: Image can not be read: ")]
		[InlineData("images/icon.png\"/>", "images/none.png\"/>", "Error aps030: File 'images/none.png' referenced by element /application/presentation/icon is not found")]
		[InlineData("images/icon.png\"/>", "images/Icon.png\"/>", "Error aps031: File 'images/Icon.png' referenced by element /application/presentation/icon differs in case from the package file 'images/icon.png'.")]
		[InlineData("images/shot.png", "images/icon.png", "images/icon.png: Error aps041: Image must be 640 pixels wide.")]
		public void Images(string from, string to, string expected)
		{
			Result result = Validate(from, to);

			// One row may expect several messages joined by '|'; the index.php row expects both
			// the format error aps043 and the read error aps044 for that file.
			foreach (string message in expected.Split('|'))
				Assert.Contains(message, result.Output);
		}

		/// <summary>
		/// Mapping is self-closing, so rows that add child mappings replace it with an open element
		/// and its own closing tag. The nested row has urls 'a' and 'a/b' as siblings, which is
		/// reported as nesting on one level.
		/// </summary>
		[Theory]
		[InlineData(Mapping, "<mapping url=\"/\" path=\"site\"/>", "Error aps070: No package directory matches mapping path 'site'.")]
		[InlineData(Mapping, "<mapping url=\"/\" path=\"/htdocs\"/>", "Error aps072: Mapping path '/htdocs' must be relative to the package root.")]
		[InlineData(Mapping, "<mapping url=\"/demo\" path=\"htdocs\"/>", "Error aps075: Top-level mapping url '/demo' is invalid")]
		[InlineData(Mapping, "<mapping url=\"/\" path=\"htdocs\"><mapping url=\"a\" virtual=\"true\"/><mapping url=\"a/b\" virtual=\"true\"/></mapping>", "Error aps077: Mapping url 'a/b' is nested in url 'a' on the same level.")]
		[InlineData(Mapping, "<mapping url=\"/\"><mapping url=\"cgi\" path=\"htdocs\"/></mapping>", "Error aps076: Top-level mapping has no path attribute")]
		public void Mappings(string from, string to, string expected)
		{
			Assert.Contains(expected, Validate(from, to).Output);
		}

		/// <summary>
		/// Most rows rewrite the admin setting, but the default-range and min rows edit the
		/// attributes of the integer setting 'count' instead. Some rows list attributes in a new
		/// order, for example default-value before id, and the same messages are expected.
		/// </summary>
		[Theory]
		[InlineData(Setting, "<setting id=\"admin\" type=\"boolean\" default-value=\"yes\">", "Error aps092: Setting 'admin' has an invalid default value 'yes'.")]
		[InlineData(Setting, "<setting id=\"admin\" type=\"enum\" default-value=\"c\"><choice id=\"a\"/>", "Error aps092: Setting 'admin' has an invalid default value 'c'.")]
		[InlineData("max=\"10\" default-value=\"5\"", "max=\"10\" default-value=\"50\"", "Error aps094: Default value '50' of setting 'count' is out of range.")]
		[InlineData("min=\"1\"", "min=\"one\"", "Error aps093: Setting 'count' of type integer has an invalid value of attribute 'min'.")]
		[InlineData(Setting, "<setting default-value=\"abc\" id=\"admin\" type=\"integer\">", "Error aps092: Setting 'admin' has an invalid default value 'abc'.")]
		[InlineData(Setting, "<setting min=\"10\" id=\"admin\" type=\"integer\" default-value=\"5\">", "Error aps094: Default value '5' of setting 'admin' is out of range.")]
		[InlineData(Setting, "<setting default-value=\"x\" id=\"admin\" type=\"float\">", "Error aps092: Setting 'admin' has an invalid default value 'x'.")]
		[InlineData(Setting, "<setting id=\"admin\" type=\"string\" value-of-setting=\"count\">", "Error aps091: Only settings of type hidden or static-text")]
		[InlineData(Setting, "<setting id=\"admin\" type=\"hidden\" value-of-setting=\"nothing\">", "Error aps096: Setting refers to undefined setting 'nothing'.")]
		[InlineData(Setting, "<setting id=\"admin\" type=\"hidden\" value-of-setting=\"admin\">", "Error aps095: Setting refers to itself")]
		[InlineData(Setting, "<setting id=\"admin\" type=\"hidden\">", "Warning aps091: Hidden setting has neither a default value")]
		[InlineData(Setting, "<setting id=\"admin\" type=\"string\">", "Error aps097: Mandatory setting 'admin' has no default value.")]
		public void Settings(string from, string to, string expected)
		{
			Assert.Contains(expected, Validate(from, to).Output);
		}

		/// <summary>
		/// Each row declares its namespace on the inserted element itself. A requirements block
		/// with only an extension or module is expected to report the missing version, and an
		/// aspnet handler inside a mapping is expected to demand an aspnet version too.
		/// </summary>
		[Theory]
		[InlineData(Provision, "<requirements xmlns:php=\"http://apstandard.com/ns/1/php\"><php:extension>mysql</php:extension></requirements><provision>", "Error aps020: Element requirements/php:version is missing.")]
		[InlineData(Provision, "<requirements xmlns:php=\"http://apstandard.com/ns/1/php\"><php:version/><php:extension>mysql</php:extension></requirements><provision>", "Error aps023: Attribute 'min' of element /application/service/requirements/php:version is missing.")]
		[InlineData(Mapping, "<mapping url=\"/\" path=\"htdocs\"><aspnet:handler xmlns:aspnet=\"http://apstandard.com/ns/1/aspnet\"/></mapping>", "Error aps020: Element requirements/aspnet:version is missing.")]
		[InlineData(Provision, "<requirements xmlns:perl=\"http://apstandard.com/ns/1/perl\"><perl:module>DBI</perl:module></requirements><provision>", "Error aps020: Element requirements/perl:version is missing.")]
		[InlineData(Provision, "<requirements xmlns:perl=\"http://apstandard.com/ns/1/perl\"><perl:version/><perl:module>DBI</perl:module></requirements><provision>", "Error aps023: Attribute 'match' of element /application/service/requirements/perl:version is missing.")]
		public void Requirements(string from, string to, string expected)
		{
			Assert.Contains(expected, Validate(from, to).Output);
		}

		/// <summary>
		/// Replacing the whole license element with an empty string removes it, which gives a
		/// warning rather than an error; an unknown service class also gives a warning, and that
		/// one has no id.
		/// </summary>
		[Theory]
		[InlineData("<summary>A demo application.</summary>", "<summary xml:lang=\"de\">Eine Demo.</summary>", "Error aps029: Element /sa:application/sa:presentation/sa:summary has no language-neutral entry")]
		[InlineData("http://www.gnu.org/licenses/gpl.html", "gpl.html", "Error aps022: Value 'gpl.html' of element /application/service/license/text/url is incorrect: ")]
		[InlineData("<url>http://www.gnu.org/licenses/gpl.html</url>", "<file>LICENSE.txt</file>", "Error aps030: File 'LICENSE.txt' referenced by element /application/service/license/text/file is not found in the package.")]
		[InlineData("<license must-accept=\"true\"><text><name>GPL</name><url>http://www.gnu.org/licenses/gpl.html</url></text></license>", "", "Warning aps020: License is missing.")]
		[InlineData("<version version=\"1.0\" release=\"1\">", "<version version=\"0.9\" release=\"1\">", "Error aps051: Change log has no entry for the current version and release.")]
		[InlineData("<changelog><version version=\"1.0\" release=\"1\"><entry>First release.</entry></version></changelog>", "<changelog/>", "Error aps050: Element /application/presentation/changelog holds no version entries.")]
		[InlineData("Web/Blogs", "Nope/Nothing", "Error aps060: Category 'Nope/Nothing' is not defined.")]
		[InlineData("class=\"service\"", "class=\"weird\"", "Warning: Unsupported class \"weird\" for service \"main\".")]
		public void Presentation(string from, string to, string expected)
		{
			Assert.Contains(expected, Validate(from, to).Output);
		}

		[Fact]
		public void AppListEntries()
		{
			Dictionary<string, byte[]> files = Files(Meta12);
			// listed is copied before any change, so APP-LIST.xml describes the original bytes of
			// images/shot.png. Replacing that file with a 640x400 PNG afterwards gives the size
			// and hash mismatches aps102 and aps103.
			var listed = new Dictionary<string, byte[]>(files);
			// Dropping scripts/configure yields aps100. icon.png is dropped so that its only entry
			// is the appended one without a size.
			listed.Remove("scripts/configure");
			listed.Remove("images/icon.png");
			files["images/shot.png"] = Png(640, 400);
			// The appended entries list htdocs/index.php a second time, giving aps101, and give
			// images/icon.png no size attribute, giving aps023.
			files["APP-LIST.xml"] = Encoding.UTF8.GetBytes(AppList(listed).Replace("</files>",
				"<file name=\"htdocs/index.php\" size=\"1\" sha256=\"0\"/><file name=\"images/icon.png\" sha256=\"0\"/></files>"));

			Result result = Run(Zip("demo-1.0-1.app.zip", files));

			Assert.Contains("Error aps100: File 'scripts/configure' has no entry in APP-LIST.xml.", result.Output);
			Assert.Contains("Error aps101: File 'htdocs/index.php' has more than one entry in APP-LIST.xml.", result.Output);
			Assert.Contains("Error aps102: Size of file 'images/shot.png' does not match", result.Output);
			Assert.Contains("Error aps103: SHA-256 hash of file 'images/shot.png' does not match", result.Output);
			Assert.Contains("Error aps023: Attribute 'size' of element file is missing.", result.Output);
			Assert.Equal(1, result.Code);
		}
	}
}
