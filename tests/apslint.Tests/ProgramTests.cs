/*
 * Drives the command-line tool through the shared Run helper and checks its exit code and printed
 * text. Usage, version and packages that only warn exit with 0, while errors in the command line
 * or input paths exit with 2. Each argument list is written as one string and split on '|', so a
 * single InlineData row holds a whole command line, with {dir} replaced by the test's own
 * directory. Verbosity is checked by running one package three times with different flags.
 */
using System.IO;
using Xunit;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// Options, usage, banner and the tool errors that end with exit code 2.
	/// </summary>
	public class ProgramTests : PackageTest
	{
		[Theory]
		[InlineData("")]
		[InlineData("-h")]
		[InlineData("--help")]
		public void UsageListsEveryOption(string args)
		{
			// An empty row means no arguments at all; passing [""] instead would hand the tool one
			// blank argument.
			Result result = Run(args.Length == 0 ? new string[0] : new[] {args});

			Assert.Equal(0, result.Code);
			// Each snippet is looked for on its own, so the order of the usage text is not
			// checked.
			foreach (string text in new[] {"Usage", "Examples", "Options", "apslint [options] package-1.0-1.app.zip",
				"-?, -h, --help", "Show usage information.", "--version", "--format-version=VALUE", "-t, --strict",
				"-q, --silent, --quiet", "-v, --verbose", "-l VALUE, --level=VALUE", "Default: 'Gold'.",
				"-o VALUE, --out=VALUE", "-m VALUE, --meta=VALUE", "Send XML validation report to given file."})
				Assert.Contains(text, result.Output);
		}

		[Fact]
		public void VersionPrintsBanner()
		{
			Result result = Run("--version");

			Assert.Equal(0, result.Code);
			Assert.Contains("apslint, version " + typeof (Program).Assembly.GetName().Version.ToString(3), result.Output);
			Assert.Contains("Credits", result.Output);
			Assert.DoesNotContain("Usage", result.Output);
		}

		[Theory]
		[InlineData("-l|Gold", "Error lint001: ")]
		[InlineData("/no/such/path", "Error lint002: ")]
		[InlineData("{dir}", "Error lint005: Meta file 'APP-META.xml'")]
		[InlineData("-m|meta.xml|{dir}", "Error lint005: Meta file 'meta.xml'")]
		[InlineData("-l|Platinum|x.app.zip", "Error: Invalid validation level 'Platinum'. Valid values are: Basic, Silver, Gold")]
		[InlineData("-qv|x.app.zip", "Options [--verbose] and [--quiet] are mutualy exclusive.")]
		[InlineData("-o|a.xml|--out|b.xml|x.app.zip", "Error: Option --out is given more than once.")]
		[InlineData("--format-version=|x.app.zip", "Error: [--format-version] option could not be blank.")]
		[InlineData("--format-version|1.2|x.app.zip", "Error: Unsupported package format version.")]
		[InlineData("x.app.zip|-o", "Error: Option -o requires a value.")]
		public void ToolErrorsExitWithTwo(string args, string message)
		{
			Result result = Run(args.Replace("{dir}", Dir).Split('|'));

			Assert.Equal(2, result.Code);
			Assert.Contains(message, result.Output);
		}

		[Fact]
		public void VerbosityOptions()
		{
			// The name lacks '.app.zip', which yields the single warning aps001. A warning alone
			// still exits with 0, and --quiet leaves only that line.
			string package = Zip("demo.zip", Meta12);

			Result normal = Run(package);
			Result verbose = Run("-v", package);
			Result quiet = Run("--quiet", package);

			Assert.Contains("Validation complete: 0 Error(s), 1 Warning(s)", normal.Output);
			Assert.DoesNotContain("Detecting package format version...", normal.Output);
			Assert.Contains("Detecting package format version...", verbose.Output);
			Assert.Equal(0, quiet.Code);
			Assert.Equal("Warning aps001: Package file name should have the '.app.zip' extension.", quiet.Output.Trim());
		}

		[Fact]
		public void UnknownOptionIsIgnored()
		{
			Result result = Run("--colour", Zip("demo-1.0-1.app.zip", Meta12));

			Assert.Equal(0, result.Code);
		}
	}
}
