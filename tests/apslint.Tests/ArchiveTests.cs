/*
 * Runs the linter in-process on zip packages built from the shared valid 1.2 meta file, with one
 * thing changed per test, and asserts on the exit code and the printed lines. The areas covered
 * are the final verdict, container errors, entry-name errors, schema errors and broken XML. One
 * test starts the built program under mono as a child process, so its console output is checked
 * outside the in-process capture. Each test gets its own temporary folder from PackageTest, and
 * that folder is deleted when the test ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// Validation of .app.zip archives: the verdict, the container checks and the schemas.
	/// </summary>
	public class ArchiveTests : PackageTest
	{
		[Fact]
		public void ValidPackageSuitsGold()
		{
			Result result = Run(Zip("demo-1.0-1.app.zip", Meta12));

			Assert.Equal(0, result.Code);
			Assert.Contains("Package format version - 1.2", result.Output);
			Assert.Contains("Certification criteria 4.1.4 - Passed", result.Output);
			Assert.Contains("Validation complete: 0 Error(s), 0 Warning(s)", result.Output);
			Assert.Contains("Package is suitable for the Gold certification.", result.Output);
		}

		[Fact]
		public void BasicErrorMakesPackageInvalid()
		{
			Result result = Run(Zip("demo-1.0-1.app.zip", Meta12.Replace("<name>Demo</name>\n", "")));

			Assert.Equal(1, result.Code);
			Assert.Contains("APP-META.xml(4,6): Error aps010: ", result.Output);
			Assert.Contains("APP-META.xml: Error: Schema validation failed.", result.Output);
			Assert.Contains("Package file is not a valid APS package.", result.Output);
		}

		[Fact]
		public void ProgramPrintsOnTheConsoleAsUserRunsIt()
		{
			// Swapping the category for an undefined one should give exactly one error, so exit
			// code 1 is expected, while criterion 3.2.1 is still reported as Passed.
			string package = Zip("demo-1.0-1.app.zip", Meta12.Replace("Web/Blogs", "Nope/Nothing"));
			// CodeBase is a file URI, so Uri.LocalPath turns it into a plain path, and both paths
			// are quoted so that spaces survive. Redirecting standard output requires
			// UseShellExecute to be false.
			var start = new ProcessStartInfo("mono", "\"" + new Uri(typeof (Program).Assembly.CodeBase).LocalPath + "\" \"" + package + "\"")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true
			};

			using (Process process = Process.Start(start))
			{
				// The whole output is read before WaitForExit, so the child never blocks on a full
				// pipe while the test waits for it to exit.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();

				Assert.Equal(1, process.ExitCode);
				Assert.Contains("APP-META.xml(16,18): Error aps060: Category 'Nope/Nothing' is not defined.", output);
				Assert.Contains("Certification criteria 3.2.1 - Passed", output);
				Assert.Contains("Validation complete: 1 Error(s), 0 Warning(s)", output);
				Assert.Contains("Package file is not a valid APS package.", output);
			}
		}

		[Fact]
		public void ContainerChecks()
		{
			string corrupt = Path.Combine(Dir, "corrupt.app.zip");
			// The text starts with "PK" like a zip header but is no archive, so it should be
			// reported as corrupted rather than as an unknown file.
			File.WriteAllText(corrupt, "PK not a zip archive");
			// Only the meta file is given, under a lower-case name, so Zip adds a signed
			// APP-LIST.xml and the upper-case rule is what fails.
			var lowerCase = new Dictionary<string, byte[]> {{"app-meta.xml", Encoding.UTF8.GetBytes(Meta12)}};
			var noMeta = new Dictionary<string, byte[]> {{"index.html", new byte[1]}};

			// A plain ".zip" name is expected to give only warning aps001, so the exit code stays
			// 0.
			Result extension = Run(Zip("demo.zip", Meta12));
			Assert.Equal(0, extension.Code);
			Assert.Contains("Warning aps001: Package file name should have the '.app.zip' extension.", extension.Output);

			Assert.Contains("Error: Corrupted package file.", Run(corrupt).Output);
			Assert.Contains("Error: Package metadata file name app-meta.xml must be in upper case.",
				Run(Zip("lower.app.zip", lowerCase)).Output);
			Result missing = Run(Zip("nometa.app.zip", noMeta));
			Assert.Equal(1, missing.Code);
			Assert.Contains("Error: Package does not contain APP-META.xml file", missing.Output);
		}

		[Fact]
		public void EntryNames()
		{
			// Both names are stored as separate entries, because the archive compares names
			// ordinally; FileSystemCheck's case-insensitive dictionary then finds the second one
			// and reports it against the first.
			Dictionary<string, byte[]> caseFiles = Files(Meta12);
			caseFiles.Add("images/Logo.png", new byte[1]);
			caseFiles.Add("images/logo.png", new byte[1]);
			Dictionary<string, byte[]> parentFiles = Files(Meta12);
			// "../evil.txt" split on '/' gives "..", "evil.txt", a '..' segment. "/etc/" starts
			// with '/', so it is absolute, and the test expects it to be reported as a directory.
			parentFiles.Add("../evil.txt", new byte[1]);
			parentFiles.Add("/etc/", new byte[0]);

			Result sameButCase = Run(Zip("case.app.zip", caseFiles));
			Result parent = Run(Zip("parent.app.zip", parentFiles));
			Result clean = Run(Zip("clean.app.zip", Meta12));

			Assert.Contains("Error aps003: Archive entries 'images/Logo.png' and 'images/logo.png' differ only in case.", sameButCase.Output);
			Assert.Contains("Error aps002: Invalid file '../evil.txt' in the archive: the name holds a '..' segment.", parent.Output);
			Assert.Contains("Error aps004: Invalid directory '/etc/' in the archive: the name is an absolute path.", parent.Output);
			// Entry-name problems are only logged, so validation still goes on to detect the
			// format version.
			Assert.Contains("Package format version - 1.2", parent.Output);
			// "aps00" matches every aps00x code, including the aps001 extension warning;
			// "clean.app.zip" has the right extension, so none may appear.
			Assert.DoesNotContain("aps00", clean.Output);
			Assert.Contains("Certification criteria", clean.Output);
		}

		[Fact]
		public void SchemaFailures()
		{
			Dictionary<string, byte[]> unnamedFile = Files(Meta12);
			unnamedFile.Add("APP-LIST.xml", Encoding.UTF8.GetBytes("<files xmlns=\"http://apstandard.com/ns/1\"><file size=\"1\"/></files>"));

			Result noId = Run(Zip("noid.app.zip", Meta12.Replace("<id>http://example.com/demo</id>", "")));
			Result listFile = Run(Zip("list.app.zip", unnamedFile));

			Assert.Equal(1, noId.Code);
			Assert.Contains("APP-META.xml(4,4): Error aps010: ", noId.Output);
			Assert.Contains("'id'", noId.Output);
			Assert.Equal(1, listFile.Code);
			Assert.Contains("APP-LIST.xml(1,44): Error aps010: ", listFile.Output);
			Assert.Contains("APP-LIST.xml: Error: Schema validation failed.", listFile.Output);
		}

		[Fact]
		public void BrokenXmlReportsItsLine()
		{
			Result result = Run(Zip("broken.app.zip", Meta12.Replace("<release>1</release>", "<release>1</releas>")));

			Assert.Equal(1, result.Code);
			Assert.Contains("APP-META.xml(6,15): Error: APP-META.xml XML structure is broken.", result.Output);
		}
	}
}
