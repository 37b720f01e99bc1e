/*
 * Loads the package list file from package storage on first use and caches the parsed document for
 * every check sharing this container. Both document properties trigger the load, so callers need
 * no separate initialization step. A missing file, undecodable text or broken XML is rethrown as a
 * ValidationException. Because the cache is filled only after a successful load, each later access
 * retries the load and throws again.
 */
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
    internal class PackageListDataContainer
    {
        #region fields

        private const string APP_LIST_FILE = "APP-LIST.xml";
        
        private XmlDocument _packageListDocument;
        private readonly ValidationContext _context;

        #endregion fields

        #region constructors

        public PackageListDataContainer(ValidationContext context)
        {
            _context = context;
        }

        #endregion constructors

        #region properties

        public string AppListFileName
        {
            get { return APP_LIST_FILE; }
        }

        public XmlDocument PackageListDocument
        {
            get
            {
                if (_packageListDocument == null)
                    ReadPackageListDocument();

                return _packageListDocument;
            }
        }

        public XPathNavigator PackageListNavigator
        {
            get
            {
                if (_packageListDocument == null)
                    ReadPackageListDocument();

                // A new navigator is created on each call, so callers never share a cursor
                // position.
                return _packageListDocument.CreateNavigator();
            }
        }

        #endregion properties

        #region private methods

        private void ReadPackageListDocument()
        {
            StorageEntry listEntry = _context.Storage.GetEntry(APP_LIST_FILE);

            // A package without the list file cannot be checked any further, so this throws rather
            // than logging a message.
            if (listEntry == null)
                throw new ValidationException(
                    string.Format("Package does not contain {0} file", APP_LIST_FILE));

            try
            {
                using (Stream fileStream = _context.Storage.GetFileInputStream(listEntry.Name))
                {
                    // The field is set only once the load succeeds.
                    var document = new XmlDocument();
                    // Whitespace nodes are kept so the in-memory document matches the stored text,
                    // which XML signature verification over this document depends on.
                    document.PreserveWhitespace = true;
                    document.Load(fileStream);
                    _packageListDocument = document;
                }
            }
            catch (System.Text.DecoderFallbackException e)
            {
                throw new ValidationException(
                    "Failed to decode content of APP-LIST.xml. " + e.Message, e);
            }
            catch (XmlException e)
            {
                // The parser's line and position go into a FileDescriptor so the error can point
                // into the list file.
                throw new ValidationException(
                    "APP-LIST.xml XML structure is broken. " + e.Message,
                    new FileDescriptor(APP_LIST_FILE, e.LineNumber, e.LinePosition), e);
            }
        }

        #endregion private methods

    }
}
