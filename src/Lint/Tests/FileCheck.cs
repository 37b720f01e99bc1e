/*
 * Confirms that the package file exists and throws a ValidationException if it does not. Warns
 * when the name lacks the .app.zip ending.
 */
using System;

namespace Elratix.Aps.Tools.Lint.Tests
{
	public class FileCheck : ValidationCheck
	{
		public FileCheck(ValidationContext context) : base(context)
		{
		}

		public override void Run()
		{
			if (!Context.PackageFile.Exists)
			{
				throw new ValidationException(string.Format("Package file {0} not found.", Context.PackageFile.Name));
			}

			// string.EndsWith here is case-sensitive, so "X.APP.ZIP" draws the warning.
			if (!Context.PackageFile.Name.EndsWith(".app.zip"))
			{
				Log.Warn(ValidationMessage.WrongFileExtension());
			}
		}
	}
}
