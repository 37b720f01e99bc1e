/*
 * Carries the state that the checks of one validation run share: the package file, its opened zip
 * archive, content storage, parsed metadata, the format version, a file-list flag, and a table of
 * criteria results keyed by name. The reference setters and SetMetaInfo reject null. Dispose
 * closes the zip archive if one was set.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using ICSharpCode.SharpZipLib.Zip;

namespace Elratix.Aps.Tools.Lint
{
	public class ValidationContext : IDisposable
	{
		/// <summary>
		/// Set only through SetMetaInfo. It is kept apart from the XmlDocument in MetaInfo.
		/// </summary>
		private XPathDocument _appMetaDocument;
		private PackageFormatVersion _formatVersion;
		private XmlDocument _metaInfo;
		private FileInfo _packageFile;
		private bool _checkFileList;
		private ZipFile _zipFile;
        private IPackageContentStorage _storage;
		/// <summary>
		/// Keyed by criteria Name, so a later criteria with the same name replaces the earlier
		/// entry.
		/// </summary>
		private readonly Hashtable _criteriaResults;

		public ValidationContext()
		{
			_criteriaResults = new Hashtable();
		}

		/// <summary>
		/// This constructor stores the file without the null check that the PackageFile setter
		/// applies.
		/// </summary>
		public ValidationContext(FileInfo packageFile) : this()
		{
			_packageFile = packageFile;
		}

		public XmlDocument MetaInfo
		{
			get
			{
				return _metaInfo;
			}

            set
            {
                if(value == null) 
                {
                    throw new ArgumentNullException();
                }
                _metaInfo = value;
            }
		}

        public XPathNavigator AppMeta
		{
			get
			{
			    // Returns a new navigator on each read, so moving one navigator does not disturb
			    // others. Returns null until SetMetaInfo has been called.
			    return _appMetaDocument == null ? null : _appMetaDocument.CreateNavigator();
			}
		}

		public virtual FileInfo PackageFile
        {
			get
			{
				return _packageFile;
			}

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _packageFile = value;
            }
		}

        public virtual ZipFile ZipFile
		{
			get
			{
				return _zipFile;
			}

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _zipFile = value;
            }
		}

        public virtual IPackageContentStorage Storage
        {
            get
            {
                return _storage;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _storage = value;
            }
        }

		/// <summary>
		/// This is the one setter without a null check, since the value is a bool.
		/// </summary>
		public virtual bool CheckFileList
		{
			get
			{
				return _checkFileList;
			}

            set
            {
                _checkFileList = value;
            }
		}

		public PackageFormatVersion FormatVersion
        {
			get
			{
				return _formatVersion;
			}

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _formatVersion = value;
            }
		}

		public Hashtable CriteriaResults
		{
			get { return _criteriaResults; }
		}

	    /// <summary>
	    /// The last criteria stored under a name wins. Dropping removes whatever is stored under
	    /// the name, even a different instance.
	    /// </summary>
	    public void StoreValidationCriteria(ValidationCriteria criteria)
		{
			_criteriaResults[criteria.Name] = criteria;
		}

		public void DropValidationCriteria(ValidationCriteria criteria)
		{
			_criteriaResults.Remove(criteria.Name);
		}

		/// <summary>
		/// Only the zip archive is closed here, and the field is not cleared afterwards.
		/// </summary>
		public void Dispose()
		{
			if (_zipFile != null)
			{
				_zipFile.Close();
			}
		}

		public void SetMetaInfo(XPathDocument appMetaDocument)
		{
		    if (appMetaDocument == null)
		    {
		        throw new ArgumentNullException("appMetaDocument");
		    }
			_appMetaDocument = appMetaDocument;
		}
	}
}
