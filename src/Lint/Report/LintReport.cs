/*
 * Defines the top-level report document and the package description inside it. LintReport holds
 * four parts that are set from outside and writes them in a fixed order under a report element:
 * package info, validation options, validation result and certification report. PackageInfo writes
 * the file name and format version as attributes, and writes the application description as a
 * child only when it is present. LintReport rejects reading with NotSupportedException.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Elratix.Aps.Tools.Lint.Report
{
	/// <summary>
	/// Lint report
	/// </summary>
	[XmlRoot("report")]
	internal class LintReport : IXmlSerializable
	{
		private ValidationSettings _validationOptions;
		private PackageInfo _packageInfo;
		private CertificationReport _certificationReport;
		private PackageValidationResult _validationResult;

		[XmlElement("validation-options")]
		public ValidationSettings ValidationOptions {
			get { return _validationOptions; }
			set { _validationOptions = value; }
		}
		
		[XmlElement("package")]
		public PackageInfo PackageInfo {
			get { return _packageInfo; }
			set { _packageInfo = value; }
		}
		
		[XmlElement("validaion-result")]
		public PackageValidationResult ValidationResult {
			get { return _validationResult; }
			set { _validationResult = value; }
		}
		
		public CertificationReport CertificationReport {
			get { return _certificationReport; }
			set { _certificationReport = value; }
		}
		#region Implementation of IXmlSerializable
		
		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			throw new NotSupportedException();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			// The element and attribute names written here come from the WriteXml methods, not
			// from the XmlElement attributes on the properties.
			writer.WriteStartElement("report");

			XmlSerializer serializer = new XmlSerializer(typeof(PackageInfo));
			serializer.Serialize(writer, PackageInfo);

			serializer = new XmlSerializer(typeof(ValidationSettings));
			serializer.Serialize(writer, ValidationOptions);					
				
			((IXmlSerializable)ValidationResult).WriteXml(writer);
			
			serializer = new XmlSerializer(typeof(CertificationReport));
			serializer.Serialize(writer, CertificationReport);
						
			writer.WriteEndElement();
		}
		#endregion
	}
	
	/// <summary>
	/// APS Package info
	/// </summary>
	[XmlRoot("package")]
	public class PackageInfo : IXmlSerializable
	{
		private  ApplicationInfo _application;
		private  string _filename;
		private  PackageFormatVersion _formatVersion;
		
		[XmlAttribute("filename")]
		public string Filename {
			get { return _filename; }
			set { _filename = value; }
		}
		
		[XmlAttribute("format-version")]
		public PackageFormatVersion FormatVersion {
			get { return _formatVersion; }
			set { _formatVersion = value; }
		}
		
		[XmlElement("application")]
		public ApplicationInfo Application {
			get { return _application; }
			set { _application = value; }
		}
		#region Implementation of IXmlSerializable
		
		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("filename", Filename);
			writer.WriteAttributeString("format-version", FormatVersion.ToString());
			
			// The application element is left out when Application is null, while filename and
			// format-version are written in every case.
			if(Application != null) {
				XmlSerializer serializer = new XmlSerializer(typeof(ApplicationInfo));
				serializer.Serialize(writer, Application);
			}
		}
		#endregion
	}

}
