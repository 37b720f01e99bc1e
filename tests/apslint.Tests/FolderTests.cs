/*
 * Writes the valid 1.2 files and an empty, unsigned APP-LIST.xml into a folder, then runs the
 * linter on the folder path. The package is expected to suit Gold with the default meta file, and
 * also when -m or --meta names it relative to the folder or as an absolute path.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// Validation of an unpacked package folder.
	/// </summary>
	public class FolderTests : PackageTest
	{
		private string Package()
		{
			Dictionary<string, byte[]> files = Files(Meta12);
			// Listed but unsigned: a folder runs neither the content nor the signature check.
			files.Add("APP-LIST.xml", Encoding.UTF8.GetBytes("<files xmlns=\"http://apstandard.com/ns/1\"/>"));
			return Folder("demo", files);
		}

		[Fact]
		public void FolderWithDefaultMetaFile()
		{
			Result result = Run(Package());

			Assert.Equal(0, result.Code);
			Assert.Contains("Package format version - 1.2", result.Output);
			Assert.Contains("Package is suitable for the Gold certification.", result.Output);
		}

		[Fact]
		public void MetaFileRelativeToFolderOrAbsolute()
		{
			string root = Package();

			// The short and long forms each take their value from the next argument, and both are
			// expected to lead to the same meta file inside the folder.
			Result relative = Run("-m", "APP-META.xml", root);
			Result absolute = Run("--meta", Path.Combine(root, "APP-META.xml"), root);

			Assert.Equal(0, relative.Code);
			Assert.Contains("Package is suitable for the Gold certification.", relative.Output);
			Assert.Equal(0, absolute.Code);
		}
	}
}
