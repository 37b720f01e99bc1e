/*
 * Gives package content one interface over two sources, a zip archive and an unpacked directory,
 * with StorageEntry describing a file or directory in either. Each storage resolves
 * slash-separated relative names for existence checks, entry lookups and file streams, and
 * enumerates its content as StorageEntry objects. The directory storage trims one trailing
 * separator from its root when built. Its checks and enumerator then cut root plus one separator
 * from full paths to get relative names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using log4net;

namespace Elratix.Aps.Tools.Lint
{
	/// <summary>
	/// Represents entity in one of the zip archive supported by Lint tool.
	/// </summary>
	public class StorageEntry
	{
		private string _name;
		private long _size;
		private bool _isDirectory;
		private bool _isFile;

		public StorageEntry(string name, FileInfo file)
		{
			_name = name;
			_isDirectory = false;
			_isFile = true;
			// Files take their size from FileInfo.Length; the directory constructor sets size 0.
			_size = file.Length;
		}

		public StorageEntry(string name, DirectoryInfo dir)
		{
			_name = name;
			_isDirectory =  true;
			_isFile = false;
			_size = 0;
		}
		public StorageEntry(string name, ZipEntry entry)
		{
			_name = name;
			_isDirectory = entry.IsDirectory;
			_isFile = entry.IsFile;
			_size = entry.Size;
		}

		public string Name
		{
			get { return _name; }
		}

		public bool IsDirectory
		{
			get { return _isDirectory; }
		}

		public bool IsFile
		{
			get { return _isFile; }
		}

		public long Size
		{
			get { return _size; }
		}
	}

	/// <summary>
	/// Package content storage over a zip archive.
	/// </summary>
	/// <remarks>
	/// <para>This class is a wrapper over ICSharpCode.SharpZipLib.Zip.ZipFile class.</para>
	/// </remarks>
	public class ZipFileContentStorage : IPackageContentStorage
	{
		private ZipFile _file;

		public ZipFileContentStorage(ZipFile archive)
		{
			_file = archive;
		}
		public IEnumerator GetEnumerator()
		{
			return new ZipFileContentEnumerator(_file);
		}

		public StorageEntry GetEntry(string name)
		{
			ZipEntry entry = _file.GetEntry(name);
			if (entry != null)
				return new StorageEntry(entry.Name, entry);
			return null;
		}
		public bool IsEntryExists(string name)
		{
			return IsFileExists(name) || IsDirectoryExists(name);
		}

		public bool IsFileExists(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", "Argument is null or empty.");
			// FindEntry returns -1 when no entry has that name; false asks for a case-sensitive
			// match.
			return _file.FindEntry(name, false) != -1;
		}

		public bool IsDirectoryExists(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", "Argument is null or empty.");
			// Zip directory entries carry a trailing slash, so "lib" is looked up as "lib/".
			string dirName = name.EndsWith("/") ? name : name + "/";
			return _file.FindEntry(dirName, false) != -1;
		}

		public Stream GetFileInputStream(string name)
		{
			ZipEntry entry = _file.GetEntry(name);
			if (entry != null)
			{
				return _file.GetInputStream(entry);
			}
			// A missing entry throws here, while the directory storage returns null.
			throw new Exception("Failed to find file '" + name + "' in archive.");
		}
	}

	/// <summary>
	/// Enumerates zip archive entities.
	/// </summary>
	public class ZipFileContentEnumerator : IEnumerator
	{
		private ZipFile _file;
		private IEnumerator _zipEntryEnumerator;

		public ZipFileContentEnumerator(ZipFile file)
		{
			_file = file;
			_zipEntryEnumerator = _file.GetEnumerator();
		}

		public void Reset()
		{
			_zipEntryEnumerator.Reset();
		}

		public bool MoveNext()
		{
			return _zipEntryEnumerator.MoveNext();
		}

		public object Current
		{
			get
			{
				// Each read of Current wraps the zip entry in a new StorageEntry.
				ZipEntry entry = (ZipEntry)_zipEntryEnumerator.Current;
				return new StorageEntry(entry.Name, entry);
			}
		}
	}

	/// <summary>
	/// File system over the unpacked package directory.
	/// </summary>
	public class FileSystemContentStorage : IPackageContentStorage
	{
		public FileSystemContentStorage(string packageRootDir, string metaFilePath)
		{
			_packageRootDir = packageRootDir;
			_metaFilePath = metaFilePath;
			init();
		}

		public StorageEntry GetEntry(string name)
		{
			string fileName = GetEntryFullPath(name);
			// Files are tried before directories, and a name that is neither gives null. These
			// checks follow the host file system's case rules, unlike IsFileExists.
			if (File.Exists(fileName))
				return new StorageEntry(name, new FileInfo(fileName));
			if (Directory.Exists(fileName))
				return new StorageEntry(name, new DirectoryInfo(fileName));
			return null;
		}

		public bool IsEntryExists(string name)
		{
			return IsFileExists(name) || IsDirectoryExists(name);
		}

		public bool IsFileExists(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", "Argument is null or empty.");
			//  Do a case-sensitive comparison.
			int index = name.LastIndexOf('/');
			string path = "";
			string fileName = "";
			// Splits at the last slash. "a/b/c.txt" gives path "a/b" and file "c.txt". A name
			// without a slash is a top-level file. A slash at position 0, as in "/x.txt", leaves
			// the path empty and the file "x.txt".
			if (index > 0)
			{
				path = name.Substring(0, index);
				fileName = name.Substring(index + 1);
			}
			else if (index < 0)
			{
				fileName = name;
			}
			else
			{
				fileName = name.Substring(1);
			}
			// The parent goes through the case-sensitive directory check first, so a wrongly cased
			// folder fails even where the file system would accept it.
			if (path.Length > 0 && !IsDirectoryExists(path))
				return false;
			string fullDirName = _packageRootDir;
			if (path.Length > 0)
			{
				fullDirName += Path.DirectorySeparatorChar;
				fullDirName += path.Replace('/', Path.DirectorySeparatorChar);
			}
			int stripLen = fullDirName.Length;
			foreach (string fullFileName in Directory.GetFiles(fullDirName, "*", SearchOption.TopDirectoryOnly))
			{
				// stripLen + 1 skips the root and the separator after it; each listed name is then
				// compared case-sensitively.
				string relFileName = fullFileName.Substring(stripLen + 1);
				if (relFileName.Equals(fileName, StringComparison.InvariantCulture))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsDirectoryExists(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", "Argument is null or empty.");
			// A trailing slash, as the enumerator reports directories, is dropped before comparing.
			string dirName = name.TrimEnd('/');
			dirName = dirName.Replace('/', Path.DirectorySeparatorChar);
			int stripLen = _packageRootDir.Length;
			// Every subdirectory under the root is listed recursively and compared by relative
			// path, so the cost grows with the size of the tree.
			foreach (string dir in Directory.GetDirectories(_packageRootDir, "*", SearchOption.AllDirectories))
			{
				string reldir = dir.Substring(stripLen + 1);
				if (reldir.Equals(dirName, StringComparison.InvariantCulture))
				{
					return true;
				}
			}
			return false;
		}

		public Stream GetFileInputStream(string name)
		{
			string fileName = GetEntryFullPath(name);
			if (File.Exists(fileName))
				return File.OpenRead(fileName);
			// A missing file gives null here instead of an exception.
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			return new FileSystemContentEnumerator(_packageRootDir);
		}

		private void init()
		{
			if (string.IsNullOrEmpty(_packageRootDir))
			{
				throw new LintException("Path to directory with package files not defined.");
			}
			// Only one trailing separator is removed, so the stripLen + 1 offsets used elsewhere
			// land just past the root.
			if (_packageRootDir.EndsWith(string.Format("{0}", Path.DirectorySeparatorChar)))
			{
				_packageRootDir = _packageRootDir.Remove(_packageRootDir.Length - 1, 1);
			}
			if (!Directory.Exists(_packageRootDir))
			{
				throw new LintException(string.Format("Directory '{0}' does not exist.", _packageRootDir));
			}
		}

		private string GetEntryFullPath(string name)
		{
			char separator = Path.DirectorySeparatorChar;
			// With root /pkg and name "a/b.txt", this gives /pkg/a/b.txt using the platform
			// separator.
			return _packageRootDir + separator + name.Replace('/', separator);
		}
		
		private string _packageRootDir;
		private string _metaFilePath;
	}

	/// <summary>
	/// Enumerates content of file-system based package storage.
	/// </summary>
	public class FileSystemContentEnumerator : IEnumerator
	{
		public FileSystemContentEnumerator(string rootDir)
		{
			_rootDir = rootDir;
			_rootDirLength = _rootDir.Length;
			_allDirs = new ArrayList();
			_dirFiles = new ArrayList();
			Reset();
		}

		/// <summary>
		/// Takes a snapshot of the root and all its subdirectories; directories created later are
		/// not seen until the next Reset.
		/// </summary>
		public void Reset()
		{
			_allDirs.Clear();
			_dirFiles.Clear();
			_allDirs.Add(_rootDir);
			foreach (string dir in Directory.GetDirectories(_rootDir, "*", SearchOption.AllDirectories))
			{
				_allDirs.Add(dir);
			}
			_dirIndex = -1;
			_fileIndex = -1;
		}

		/// <summary>
		/// Yields each directory and then its files. The first call selects the root with no file
		/// current; later calls step through that directory's files and then move to the next
		/// directory. A root holding a.txt and folder sub with b.txt comes out as ".", "a.txt",
		/// "sub/", "sub/b.txt".
		/// </summary>
		public bool MoveNext()
		{
			if (_dirIndex < 0)
			{
				_dirIndex = 0;
				FetchDirectoryFiles((string)_allDirs[_dirIndex]);
				return true;
			}
			if (_fileIndex + 1 < _dirFiles.Count)
			{
				_fileIndex++;
				return true;
			}
			if (_dirIndex + 1 < _allDirs.Count)
			{
				_dirIndex++;
				FetchDirectoryFiles((string)_allDirs[_dirIndex]);
				return true;
			}
			return false;
		}

		public object Current
		{
			get
			{
				if (_dirIndex < 0)
				{
					// There is no current entry before the first MoveNext.
					throw new InvalidOperationException();
				}
				string entryName;
				// A file index of -1 means the directory itself is current; otherwise the file at
				// that index is.
				if (_fileIndex >= 0)
				{
					entryName = (string)_dirFiles[_fileIndex];
					entryName = entryName.Substring(_rootDirLength + 1);
					entryName = entryName.Replace(Path.DirectorySeparatorChar, '/');
					return new StorageEntry(entryName, new FileInfo((string)_dirFiles[_fileIndex]));
				}
				else
				{
					entryName = (string)_allDirs[_dirIndex];
					// The root is reported as "."; other directories get a trailing slash, the
					// form that IsDirectoryExists trims.
					if (entryName.Equals(_rootDir))
					{
						entryName = ".";
					}
					else
					{
						entryName = entryName.Substring(_rootDirLength + 1);
						entryName = entryName.Replace(Path.DirectorySeparatorChar, '/');
						entryName += '/';
					}
					return new StorageEntry(entryName, new DirectoryInfo((string)_allDirs[_dirIndex]));
				}
			}
		}

		private void FetchDirectoryFiles(string path)
		{
			_dirFiles.Clear();
			foreach (string file in Directory.GetFiles(path))
			{
				_dirFiles.Add(file);
			}
			// Setting -1 here makes Current report the directory before any of its files.
			_fileIndex = -1;
		}

		private string _rootDir;
		private int _rootDirLength;
		private int _dirIndex;
		private int _fileIndex;
		private ArrayList _allDirs;
		private ArrayList _dirFiles;
	}
}
