/*
 * Base class for the linter tests. It gives each test instance its own temporary folder, which is
 * created in the constructor and deleted in Dispose. It builds package files and an APP-LIST.xml
 * with sizes and SHA-256 hashes, signs the list with a key shared by the whole process and a fresh
 * self-signed certificate, and writes the files as a zip or as a folder. Run and Capture call
 * Program.Run in-process while Console.Out is swapped for a StringWriter. Console.SetOut changes a
 * process-wide writer, so test parallelization is turned off to keep output from different tests
 * apart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// Builds packages in a temporary folder and runs the program on them as Main does, with its
	/// log lines and console output captured.
	/// </summary>
	public abstract class PackageTest : IDisposable
	{
		/// <summary>
		/// Meta12 embeds this text as the application's presentation description.
		/// </summary>
		public const string Description =
			"Demo is a small blogging application that shows how a package declares its services, settings, " +
			"mappings and scripts. It keeps posts and comments in a database, renders them through templates, " +
			"and lets an administrator manage users and categories from a web interface in any browser.";

		/// <summary>
		/// A 1.2 package meta file that passes every level.
		/// </summary>
		public const string Meta12 = @"<?xml version=""1.0"" encoding=""utf-8""?>
<application xmlns=""http://apstandard.com/ns/1"" version=""1.2"">
  <id>http://example.com/demo</id>
  <name>Demo</name>
  <version>1.0</version>
  <release>1</release>
  <homepage>http://example.com/</homepage>
  <vendor><name>Vendor</name><homepage>http://vendor.example.com/</homepage></vendor>
  <packager><name>Packager</name><homepage>http://packager.example.com/</homepage></packager>
  <presentation>
    <summary>A demo application.</summary>
    <description>" + Description + @"</description>
    <icon path=""images/icon.png""/>
    <screenshot path=""images/shot.png""><description>Main page</description></screenshot>
    <changelog><version version=""1.0"" release=""1""><entry>First release.</entry></version></changelog>
    <categories><category>Web/Blogs</category></categories>
    <languages><language>en</language></languages>
  </presentation>
  <service id=""main"" class=""service"">
    <license must-accept=""true""><text><name>GPL</name><url>http://www.gnu.org/licenses/gpl.html</url></text></license>
    <presentation>
      <name>Demo</name>
      <summary>Main service.</summary>
      <infolinks><link class=""support"" href=""http://support.example.com/"">Support</link></infolinks>
    </presentation>
    <settings>
      <setting id=""admin"" type=""string"" default-value=""admin""><name>Admin</name></setting>
      <setting id=""count"" type=""integer"" min=""1"" max=""10"" default-value=""5""><name>Count</name></setting>
    </settings>
    <provision>
      <url-mapping>
        <default-prefix>demo</default-prefix>
        <installed-size>1000</installed-size>
        <mapping url=""/"" path=""htdocs""/>
      </url-mapping>
      <configuration-script name=""configure""><script-language>php</script-language><structured-output/></configuration-script>
      <backup-script name=""backup""><script-language>php</script-language></backup-script>
      <resource-script name=""resource""><script-language>php</script-language></resource-script>
    </provision>
  </service>
</application>";

		/// <summary>
		/// Being static, the key is generated once, and every Sign call in the run signs with this
		/// one key pair.
		/// </summary>
		private static readonly RSACryptoServiceProvider SigningKey = new RSACryptoServiceProvider(1024);

		/// <summary>
		/// The "N" format gives 32 hex digits without hyphens, so each test instance gets a fresh
		/// folder name.
		/// </summary>
		protected readonly string Dir = Path.Combine(Path.GetTempPath(), "apslint-tests-" + Guid.NewGuid().ToString("N"));

		static PackageTest()
		{
			// As apslint.exe.config does: every message on the console, one a line.
			LogManager.GetLogger(typeof (Program));
			// The pattern prints only the message and a newline, so each log line is the bare
			// "Error ..." or "Warning ..." text that the tests search for.
			var appender = new ConsoleAppender {Layout = new PatternLayout("%message%newline")};
			// log4net needs ActivateOptions before an appender's settings take effect; Configure
			// then attaches the appender to the root logger.
			appender.ActivateOptions();
			BasicConfigurator.Configure(appender);
		}

		protected PackageTest()
		{
			Directory.CreateDirectory(Dir);
		}

		public void Dispose()
		{
			// The folder is deleted recursively, which removes every archive, folder and report
			// that the test wrote.
			Directory.Delete(Dir, true);
		}

		/// <summary>
		/// The files of the valid 1.2 package, <paramref name="meta"/> as its APP-META.xml.
		/// </summary>
		protected static Dictionary<string, byte[]> Files(string meta)
		{
			// The meta file, two images, a page under htdocs and the configure script: the files
			// that Meta12 refers to.
			return new Dictionary<string, byte[]>
			{
				{"APP-META.xml", Encoding.UTF8.GetBytes(meta)},
				{"images/icon.png", Png(64, 64)},
				{"images/shot.png", Png(640, 480)},
				{"htdocs/index.php", Encoding.ASCII.GetBytes("<?php echo 'demo'; ?>")},
				{"scripts/configure", Encoding.ASCII.GetBytes("<?php exit(0); ?>")}
			};
		}

		protected static byte[] Png(int width, int height)
		{
			// A blank bitmap of the given size is saved as PNG, so the icon is 64 by 64 and the
			// screenshot 640 by 480.
			using (var image = new Bitmap(width, height))
			using (var stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// APP-LIST.xml listing each file with its size and hash.
		/// </summary>
		protected static string AppList(IDictionary<string, byte[]> files)
		{
			// Each file element gets the entry name, its length in bytes and its hash as
			// lower-case hex. BitConverter writes "AB-CD-...", which becomes "abcd...". For
			// example, the 17-byte configure script gives size="17".
			var list = new StringBuilder("<files xmlns=\"http://apstandard.com/ns/1\">");
			using (var sha = SHA256.Create())
			{
				foreach (KeyValuePair<string, byte[]> file in files)
				{
					list.AppendFormat("<file name=\"{0}\" size=\"{1}\" sha256=\"{2}\"/>", file.Key, file.Value.Length,
						BitConverter.ToString(sha.ComputeHash(file.Value)).Replace("-", "").ToLowerInvariant());
				}
			}
			return list.Append("</files>").ToString();
		}

		/// <summary>
		/// Signs APP-LIST.xml with an enveloped XML-DSig signature that carries its certificate.
		/// </summary>
		protected static string Sign(string appList)
		{
			// The certificate is self-signed, with the same issuer and subject, and valid from one
			// day before now to one day after, so it is current while the test runs.
			var builder = new Mono.Security.X509.X509CertificateBuilder(3)
			{
				SerialNumber = new byte[] {1},
				IssuerName = "CN=apslint test",
				SubjectName = "CN=apslint test",
				NotBefore = DateTime.Now.AddDays(-1),
				NotAfter = DateTime.Now.AddDays(1),
				SubjectPublicKey = SigningKey,
				Hash = "SHA256"
			};
			var certificate = new X509Certificate2(builder.Sign(SigningKey));

			// PreserveWhitespace keeps the document exactly as loaded, so the output matches what
			// was signed.
			var doc = new XmlDocument {PreserveWhitespace = true};
			doc.LoadXml(appList);
			var signed = new SignedXml(doc) {SigningKey = SigningKey};
			// An empty URI refers to the whole document. The enveloped transform leaves the
			// Signature element out of the digest, so appending it afterwards does not break the
			// signature.
			var reference = new Reference("");
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			signed.AddReference(reference);
			signed.KeyInfo = new KeyInfo();
			// The certificate goes into KeyInfo, so the public key can be read from the list
			// itself.
			signed.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
			signed.ComputeSignature();
			// The signature element belongs to a different XmlDocument, so it must be imported
			// before it can be appended.
			doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
			return doc.OuterXml;
		}

		/// <summary>
		/// Writes an archive of <paramref name="files"/>, with a signed APP-LIST.xml of them unless
		/// they hold one.
		/// </summary>
		protected string Zip(string name, IDictionary<string, byte[]> files)
		{
			string path = Path.Combine(Dir, name);
			// Opening in Create mode fails if the file already exists, so each archive name can be
			// used only once per test.
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				// A signed list is added only when the caller gave none; it covers the given files
				// but not itself.
				if (!files.ContainsKey("APP-LIST.xml"))
					AddEntry(zip, "APP-LIST.xml", Encoding.UTF8.GetBytes(Sign(AppList(files))));
				foreach (KeyValuePair<string, byte[]> file in files)
					AddEntry(zip, file.Key, file.Value);
			}
			return path;
		}

		protected string Zip(string name, string meta)
		{
			return Zip(name, Files(meta));
		}

		private static void AddEntry(ZipArchive zip, string name, byte[] data)
		{
			// Names are stored exactly as given, including "../" and a leading "/". Each entry
			// stream is closed before the next entry is created.
			using (Stream entry = zip.CreateEntry(name).Open())
				entry.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Writes <paramref name="files"/> into a folder, as an unpacked package.
		/// </summary>
		protected string Folder(string name, IDictionary<string, byte[]> files)
		{
			string root = Path.Combine(Dir, name);
			foreach (KeyValuePair<string, byte[]> file in files)
			{
				// Keys use '/' separators. For a top-level file, GetDirectoryName gives the root,
				// so the root folder is created as well.
				string path = Path.Combine(root, file.Key);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, file.Value);
			}
			return root;
		}

		/// <summary>
		/// Runs the program as Main does and returns its exit code and everything it printed.
		/// </summary>
		protected static Result Run(params string[] args)
		{
			int code = 0;
			// The lambda assigns the exit code from Program.Run to the local variable, so the code
			// is available once Capture returns.
			string output = Capture(() => code = (int) new Program().Run(args));
			return new Result(code, output);
		}

		/// <summary>
		/// Runs <paramref name="action"/> and returns everything it printed.
		/// </summary>
		protected static string Capture(Action action)
		{
			// The old writer is saved first and restored in finally, even when the action throws.
			// In that case the exception propagates and the captured text is lost.
			TextWriter console = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				action();
				return output.ToString();
			}
			finally
			{
				Console.SetOut(console);
			}
		}

		protected class Result
		{
			public readonly int Code;
			public readonly string Output;

			public Result(int code, string output)
			{
				Code = code;
				Output = output;
			}

			/// <summary>
			/// Shows the exit code followed by the full output, so a failed assertion that prints a
			/// Result shows both.
			/// </summary>
			public override string ToString()
			{
				return "exit " + Code + ":\n" + Output;
			}
		}
	}
}
