/*
 * Holds an application's name, version, release and packager URI and writes them as child elements
 * of an application element through IXmlSerializable. Reading XML back throws
 * NotSupportedException.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Elratix.Aps.Tools.Lint.Report
{
	[XmlRoot("application")]
	public class ApplicationInfo : IXmlSerializable
	{
		public ApplicationInfo() {}
		public ApplicationInfo(string name)
		{
			_name = name;
		}

		public ApplicationInfo(string name, string version, string release)
		{
			_name = name;
			_version = version;
			_release = release;
		}

		[XmlElement("name")]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		[XmlElement("version")]
		public string Version
		{
			get { return _version; }
			set { _version = value; }
		}

		[XmlElement("release")]
		public string Release
		{
			get { return _release; }
			set { _release = value; }
		}

		[XmlElement("packager-uri")]
		public string PackagerUri
		{
			get { return _packagerUri; }
			set { _packagerUri = value; }
		}

		#region IXmlSerializable Members

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			// Deserialization is refused, so this type can only be written out.
			throw new NotSupportedException();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			// WriteXml writes the four elements in a fixed order, name, version, release,
			// packager-uri, one for each property.
			writer.WriteElementString("name", Name);
			writer.WriteElementString("version", Version);
			writer.WriteElementString("release", Release);
			writer.WriteElementString("packager-uri", PackagerUri);
		}

		#endregion

		private string _name;
		private string _packagerUri;
		/* release component of the version number */
		private string _release;
		/* version component of the version number */
		private string _version;
	}
}
