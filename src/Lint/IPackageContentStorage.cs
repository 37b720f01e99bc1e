/*
 * Declares the read operations over a package's contents: entries by name, checks for entries,
 * files and directories, and input streams for files.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Elratix.Aps.Tools.Lint
{
  public interface IPackageContentStorage : IEnumerable
  {
    StorageEntry GetEntry(string Name);
    bool IsEntryExists(string name);
    bool IsFileExists(string name);
    bool IsDirectoryExists(string name);
    Stream GetFileInputStream(string name);
  }
}
