/*
 * Assembles a LintReport piece by piece: the options, the package info, the validation result
 * wrapping a LintAppender and the certification report are each set by their own method. Package
 * info reads the application's name, version, release and packager URI from the parsed metadata
 * held in the context.
 */
using System.Xml;

namespace Elratix.Aps.Tools.Lint.Report
{
	/// <summary>
	/// Build validation report
	/// </summary>
	internal class ReportBuilder
	{
		private const string APS_NS = "http://apstandard.com/ns/1";

		private LintReport _report = new LintReport();
		
		public LintReport Report {
			get { return _report; }
		}

		public void AddOptions(ValidationSettings settings)
		{
			_report.ValidationOptions = settings;
		}
	
		public void AddPackageInfo(ValidationContext context)
		{
			PackageInfo pkg = new PackageInfo();
			// A context without a package file gets an empty file name.
			pkg.Filename = context.PackageFile != null ? context.PackageFile.Name : string.Empty;
			pkg.FormatVersion = context.FormatVersion;
			pkg.Application = ReadAppInfo(context);
			
			_report.PackageInfo = pkg;
		}
		
		private ApplicationInfo ReadAppInfo(ValidationContext context)
		{
			ApplicationInfo app = new ApplicationInfo();
			
			// Requires context.MetaInfo to be loaded. Only direct children of the document element
			// in the APS namespace are read.
			XmlNode parent = context.MetaInfo.DocumentElement;
			app.Name = GetTextFromNode(parent, "name");
			app.Version = GetTextFromNode(parent, "version");
			app.Release = GetTextFromNode(parent, "release");
			app.PackagerUri = GetTextFromNode(parent, "packager-uri");
						
			return app;
		}
		
		private string GetTextFromNode(XmlNode parent, string nodeName)
		{
			XmlNameTable table = new NameTable();
			XmlNamespaceManager manager = new XmlNamespaceManager(table);
			manager.AddNamespace("sa", APS_NS);
			
			// A missing element gives an empty string; InnerText joins all text below the element.
			XmlNode node = parent.SelectSingleNode("sa:" + nodeName, manager);
			if(node == null) {
				return string.Empty;
			}
			
			return node.InnerText;
		}
		
		public void AddResult(LintAppender appender)
		{
			_report.ValidationResult = new PackageValidationResult(appender);
		}
		
		public void AddCertificationReport(CertificationReport report)
		{
			_report.CertificationReport = report;
		}
	}
}
