/*
 * Opens an APS package file as a ZIP archive and fills a ValidationContext for it. BuildContext
 * runs the file check, opens the archive and wraps it in a ZipFileContentStorage, then runs the
 * integrity and file-system checks and requires APP-META.xml before parsing it twice: once into
 * MetaInfo and once through SetMetaInfo. Every check reads the shared _context, so the context,
 * archive and storage must be set before the checks that use them. The format version and the
 * file-list flag are set only after every step has succeeded.
 */
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Elratix.Aps.Tools.Lint.Tests;
using Elratix.Aps.Tools.Lint.Report;

namespace Elratix.Aps.Tools.Lint
{
	/// <summary>
	/// Initialize ValidationContext from package file
	/// </summary>
	public class PackageContextBuilder : ContextBuilder
	{
		private const string APP_META_FILE = "APP-META.xml";
		
		private ValidationContext _context;
		private string _packageFilePath;

		public PackageContextBuilder(string packageFilePath) : base()
		{
			_packageFilePath = packageFilePath;
			// Sets a static SharpZipLib field, so every ZipFile opened afterwards in the process
			// decodes entry names as UTF-8, not only this builder's archive.
			ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
		}
		
		/// <summary>
		/// Builds a validation context.
		/// </summary>
		/// <returns>ValidationContext.</returns>
		public override ValidationContext BuildContext()
		{
			FileInfo pkgFile = new FileInfo(_packageFilePath);
			_context  = new ValidationContext(pkgFile);

			// FileCheck runs before the archive is opened, so it can only use the package file
			// already set on the context.
			ValidateZipFile();
			
			_context.ZipFile = OpenZipArchive(pkgFile);
			_context.Storage = new ZipFileContentStorage(_context.ZipFile);
			
			// The caller disposes the context it gets back; on a failure here the archive is
			// closed before the exception leaves.
			PackageFormatVersion version;
			try {
				ValidateZipEntegrity();
				ValidateZipFileSystem();
				CheckAppMetaExists();

				// The entry is looked up once, but each parse opens its own input stream because
				// reading consumes the stream.
				ZipEntry metaZip = _context.ZipFile.GetEntry(APP_META_FILE);
				using (var input = _context.ZipFile.GetInputStream(metaZip))
				{
					_context.MetaInfo = ReadMetaInfo(input, APP_META_FILE);
				}

				using (var input = _context.ZipFile.GetInputStream(metaZip))
				{
					_context.SetMetaInfo(ReadAppMetaInfo(input, APP_META_FILE));
				}
			
				Logger.Debug("Detecting package format version...");
				version = DetectFormatVersion(_context.MetaInfo);
				Logger.InfoFormat("Package format version - {0}", version);
			} catch {
				_context.Dispose();
				throw;
			}
			
			_context.FormatVersion = version;
			_context.CheckFileList = true;

			return _context;
		}

		private void ValidateZipFile()
		{
			FileCheck check = new FileCheck(_context);
			check.Run();
		}

		private void ValidateZipEntegrity()
		{
			ZipIntegrityCheck check = new ZipIntegrityCheck(_context);
			check.Run();
		}
		
		/// <summary>
		/// ZIP-specific validation
		/// (see: Test #1.0#001.06)
		/// </summary>
		private void ValidateZipFileSystem()
		{
			FileSystemCheck check = new FileSystemCheck(_context);
			check.Run();
		}
		
		/// <summary>
		/// Validation of APP-META.xml file existence
		/// </summary>
		private void CheckAppMetaExists()
		{
			StorageEntry entry = _context.Storage.GetEntry(APP_META_FILE);
			if (entry == null) {
				throw new ValidationException(string.Format("Package does not contain {0} file",
				                                            APP_META_FILE));
			}

			// Reached only when GetEntry found an entry. If IsFileExists still rejects the exact
			// name, the error quotes the stored name, entry.Name in placeholder {1}, next to the
			// required name.
			if (!_context.Storage.IsFileExists(APP_META_FILE)) {
				throw new ValidationException(string.Format("Package metadata file name {1} must be in upper case. "
										                  +	"Correct file name: {0} ",
				                                            APP_META_FILE, entry.Name));
			}
			
		}

		private ZipFile OpenZipArchive(FileInfo file)
		{
			try {
				// A ZipException from opening is rethrown as ValidationException, with its message
				// appended to the fixed text and the original kept as the inner exception.
				return new ZipFile(file.FullName);
			} catch (ZipException e) {
				throw new ValidationException("Corrupted package file." + e.Message, e);
			}
		}
	}
}
