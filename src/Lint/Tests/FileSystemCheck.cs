using System;
using System.Collections.Generic;

namespace Elratix.Aps.Tools.Lint.Tests
{
	/// <summary>
	/// Checks the entry names of the package archive: no absolute names, no ".." segments, and no
	/// two names that differ only in case. Problems are logged, so validation goes on.
	/// </summary>
	public class FileSystemCheck : ValidationCheck
	{
		public FileSystemCheck(ValidationContext context) : base(context)
		{
		}

		public override void Run()
		{
			Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (StorageEntry entry in Context.Storage)
			{
				string reason = null;
				if (entry.Name.StartsWith("/"))
					reason = "the name is an absolute path";
				else if (Array.IndexOf(entry.Name.Split('/'), "..") >= 0)
					reason = "the name holds a '..' segment";

				if (reason != null)
				{
					LogMessage(entry.IsDirectory
						? ValidationMessage.InvalidDirectoryInArchive(entry.Name, reason)
						: ValidationMessage.InvalidFileInArchive(entry.Name, reason));
				}

				string first;
				if (!names.TryGetValue(entry.Name, out first))
					names.Add(entry.Name, entry.Name);
				else if (!first.Equals(entry.Name, StringComparison.Ordinal))
					LogMessage(ValidationMessage.CaseDifferentEtries(first, entry.Name));
			}
		}
	}
}
