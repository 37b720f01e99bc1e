/*
 * Covers the 1.2 script and signature rules, checked both through the printed lines and through
 * the XML report that -o writes. It also covers checks that run child checks under several parent
 * nodes. ChildChecksRunAgain skips Program, builds a context straight from a folder and runs one
 * NodeChildrenCheck twice, to show that each run reports again.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Elratix.Aps.Tools.Lint;
using Elratix.Aps.Tools.Lint.Tests;
using Xunit;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// The 1.2 scripts and signature checks, and the child checks run under more than one parent
	/// or more than once.
	/// </summary>
	public class GoldCheckTests : PackageTest
	{
		private const string Service = "<service id=\"main\" class=\"service\">";

		[Fact]
		public void ScriptChecksAreRegistered()
		{
			// Removing the backup and resource scripts should give errors aps083 and aps084 and a
			// Silver verdict, while the signature criterion still passes.
			string meta = Meta12
				.Replace("<backup-script name=\"backup\"><script-language>php</script-language></backup-script>", "")
				.Replace("<resource-script name=\"resource\"><script-language>php</script-language></resource-script>", "");
			string report = Path.Combine(Dir, "report.xml");

			Result result = Run("-o", report, Zip("demo-1.0-1.app.zip", meta));
			var doc = new XmlDocument();
			doc.Load(report);

			Assert.Contains("Error aps083: No top-level service declares a backup script.", result.Output);
			Assert.Contains("Error aps084: No top-level service declares a resource script.", result.Output);
			Assert.Contains("Package is suitable for the Silver certification.", result.Output);
			// Each XPath picks a criteria element by its name and title attributes. If it is
			// missing, SelectSingleNode gives null and reading Value throws, which fails the test.
			Assert.Equal("Passed", doc.SelectSingleNode("//criteria[@name='4.1.6'][@title='Signature']/@status").Value);
			Assert.Equal("Failed", doc.SelectSingleNode("//criteria[@name='4.5.5'][@title='Backups']/@status").Value);
			Assert.Equal("Failed", doc.SelectSingleNode("//criteria[@name='4.5.6'][@title='Monitoring']/@status").Value);
		}

		[Fact]
		public void AppListSignature()
		{
			Dictionary<string, byte[]> unsigned = Files(Meta12);
			// The list is built before APP-LIST.xml is added, so it does not list itself. Because
			// the dictionary now holds the list, Zip adds no signed one.
			unsigned.Add("APP-LIST.xml", Encoding.UTF8.GetBytes(AppList(unsigned)));
			Dictionary<string, byte[]> tampered = Files(Meta12);
			// The signature covers the original sizes. The script body is 17 bytes, so the Replace
			// turns size="17" into size="117" and the digest no longer matches.
			string list = Sign(AppList(tampered));
			// One attribute changed after signing.
			tampered.Add("APP-LIST.xml", Encoding.UTF8.GetBytes(list.Replace("name=\"scripts/configure\" size=\"", "name=\"scripts/configure\" size=\"1")));

			Result signed = Run(Zip("signed.app.zip", Meta12));
			Result noSignature = Run(Zip("unsigned.app.zip", unsigned));
			Result broken = Run(Zip("tampered.app.zip", tampered));

			Assert.DoesNotContain("aps10", signed.Output);
			// An unsigned list is expected to print error aps104 and fail criterion 4.1.6, yet
			// still exit with 0.
			Assert.Equal(0, noSignature.Code);
			Assert.Contains("Error aps104: APP-LIST.xml is not signed.", noSignature.Output);
			Assert.Contains("Certification criteria 4.1.6 - Failed", noSignature.Output);
			Assert.Contains("Error aps106: APP-LIST.xml signature validation failed.", broken.Output);
		}

		[Fact]
		public void ChildChecksUnderSeveralParents()
		{
			// The root mapping gets two redirect child mappings, so the redirect checks run once
			// for each.
			string redirects = Meta12.Replace("<mapping url=\"/\" path=\"htdocs\"/>",
				"<mapping url=\"/\" path=\"htdocs\"><mapping url=\"old\" virtual=\"redirect\"><href>http://example.com/a</href></mapping>" +
				"<mapping url=\"older\" virtual=\"redirect\"><href>http://example.com/b</href></mapping></mapping>");
			// The cut runs from the start of the service tag to the end of "</service>", which is
			// 10 characters, so the whole element is copied. It is then pasted again under the id
			// "second".
			string service = Meta12.Substring(Meta12.IndexOf(Service), Meta12.IndexOf("</service>") + 10 - Meta12.IndexOf(Service));
			string services = Meta12.Replace(service, service + service.Replace("id=\"main\"", "id=\"second\""));

			Result twoRedirects = Run(Zip("redirects.app.zip", redirects));
			Result twoServices = Run(Zip("services.app.zip", services));

			Assert.Equal(0, twoRedirects.Code);
			Assert.Contains("Package is suitable for the Gold certification.", twoRedirects.Output);
			Assert.Contains("Package is suitable for the Gold certification.", twoServices.Output);
		}

		[Fact]
		public void ChildChecksRunAgain()
		{
			// The summary element is present but empty, so the empty-text check should fire and
			// the missing-element check aps020 should not.
			string folder = Folder("empty-summary", Files(Meta12.Replace("<summary>Main service.</summary>", "<summary/>")));
			string output = Capture(() =>
			{
				using (ValidationContext context = new FileSystemContextBuilder(folder, Path.Combine(folder, "APP-META.xml")).BuildContext())
				{
					// Each service node becomes a parent for the child check, whose XPath is
					// relative to that node.
					var check = new NodeChildrenCheck(context)
					{
						Xpath2Check = "/sa:application/sa:service",
						ChildrenChecks = {new NodeSetTextNotEmptyCheck(context) {Xpath2Check = "sa:presentation/sa:summary"}}
					};
					check.Run();
					check.Run();
				}
			});

			// Exactly two messages are expected, one per Run; a second run that reported nothing,
			// or reported twice, would fail this count.
			Assert.Equal(2, Regex.Matches(output, "Error aps021: Element /application/service/presentation/summary").Count);
			Assert.DoesNotContain("aps020", output);
		}
	}
}
