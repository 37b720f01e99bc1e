/*
 * Builds the ValidationContext for a package. The abstract base loads the metadata XML either as
 * an XmlDocument or as an XPathDocument, with external resolution disabled, and turns decoding and
 * XML syntax failures into ValidationException. It also infers the package format version from the
 * root element. FileSystemContextBuilder applies these helpers to an unpacked directory, opening
 * the metadata file once for each reader.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using log4net;
using Elratix.Aps.Tools.Resources;

namespace Elratix.Aps.Tools.Lint
{
	public abstract class ContextBuilder
	{
		private const string APS_NS = "http://apstandard.com/ns/1";
		private readonly ILog _log = LogManager.GetLogger(typeof(ContextBuilder));
		
		public ContextBuilder() {}

		public abstract ValidationContext BuildContext();

		protected ILog Logger
		{
			get { return _log; }
		}

		/// <summary>
		/// Load application meta info into <see cref="XmlDocument"/> with 
		/// validation being turned off.
		/// </summary>
		/// <remarks>
		/// Validation is turned off to allow argumented validation at following stages,
		/// e.g. refinement of Xml Schema with Platform-Specific schemas.
		/// </remarks>
		/// <param name="inputStream"></param>
		/// <param name="metaSourceName"></param>
		protected XmlDocument ReadMetaInfo(Stream inputStream, string metaSourceName)
		{
			XmlDocument metaDoc = new XmlDocument();
			// A null resolver keeps the loader from fetching external DTDs or entities that the
			// metadata refers to.
			metaDoc.XmlResolver = null;
			try
			{
				metaDoc.Load(inputStream);
			}
			catch (System.Text.DecoderFallbackException e)
			{
				throw new ValidationException("Failed to decode content of " + metaSourceName + ". " + e.Message, e);
			}
			catch (XmlException e)
			{
				// XmlException carries a line and position, so the resulting error points at the
				// broken spot in the metadata source.
				throw new ValidationException(metaSourceName + " XML structure is broken. " + e.Message, new FileDescriptor(metaSourceName, e.LineNumber, e.LinePosition), e);
			}
			//  Without setting empty schema set to the newly created 'metaDoc'
			//  the InfoValidator won't work.
			metaDoc.Schemas = new XmlSchemaSet();
			return metaDoc;
		}

		protected XPathDocument ReadAppMetaInfo(Stream inputStream, string metaSourceName)
		{
			try
			{
				XmlTextReader reader = new XmlTextReader(inputStream);
				// As in ReadMetaInfo, external references are not resolved while the XPath
				// document is built.
				reader.XmlResolver = null;
				return new XPathDocument(reader);
			}
			catch (System.Text.DecoderFallbackException e)
			{
				throw new ValidationException("Failed to decode content of " + metaSourceName + ". " + e.Message, e);
			}
			catch (XmlException e)
			{
				throw new ValidationException(metaSourceName + " XML structure is broken. " + e.Message, new FileDescriptor(metaSourceName, e.LineNumber, e.LinePosition), e);
			}
		}

		/// <summary>
		/// A parsable version attribute wins as is. For example, version="1.1" gives 1.1 and "2.5"
		/// gives 2.5 unchecked. A missing, empty or unparsable value such as "abc" falls through to
		/// the namespace test, which is case-insensitive and yields v1_0 on a match and Unknown
		/// otherwise.
		/// </summary>
		protected PackageFormatVersion DetectFormatVersion(XmlDocument info)
		{
			// 1. check package verison attribute
			// 2. check namespace of the document
			XmlAttribute versionAttribute = info.DocumentElement.Attributes["version"];
			Version version;
			if (versionAttribute != null
				&& !string.IsNullOrEmpty(versionAttribute.Value)
				&& TryParseVersion(versionAttribute.Value, out version)
				)
				return new PackageFormatVersion(version);
			string documentNamespace = info.DocumentElement.NamespaceURI;
			if (documentNamespace.Equals(APS_NS, StringComparison.OrdinalIgnoreCase))
				return PackageFormatVersion.v1_0;
			return PackageFormatVersion.Unknown;
		}

		/// <summary>
		/// Turns the format and argument exceptions of new Version into a false result with version
		/// left null, so "1" or "x.y" makes the caller try the namespace instead.
		/// </summary>
		private bool TryParseVersion(string text, out Version version)
		{
			bool success = false;
			version = null;
			try
			{
				version = new Version(text);
				success = true;
			}
			catch (ArgumentException)
			{
			}
			catch (FormatException)
			{
			}
			return success;
		}
	}

	public class FileSystemContextBuilder : ContextBuilder
	{
		public FileSystemContextBuilder(string packageRootDir, string metaFilePath)
		{
			_packageRootDir = packageRootDir;
			_metaFilePath = metaFilePath;
		}

		public override ValidationContext BuildContext()
		{
			_context = new ValidationContext();
			_context.Storage = new FileSystemContentStorage(_packageRootDir, _metaFilePath);
			// Each load consumes its stream, so the file is opened separately for each reader, and
			// both loads must succeed before the version is read from MetaInfo.
			using(FileStream file = System.IO.File.OpenRead(_metaFilePath))
				_context.MetaInfo = ReadMetaInfo(file, _metaFilePath);
			using(FileStream file = System.IO.File.OpenRead(_metaFilePath))
				_context.SetMetaInfo(ReadAppMetaInfo(file, _metaFilePath));
			Logger.Debug("Detecting package format version...");
			PackageFormatVersion version = DetectFormatVersion(_context.MetaInfo);
			Logger.InfoFormat("Package format version - {0}", version);
			_context.FormatVersion = version;
			// Directory input leaves the file list check turned off in the context.
			_context.CheckFileList = false;
			return _context;
		}

		private ValidationContext _context;
		private string _packageRootDir;
		private string _metaFilePath;

	}
}
