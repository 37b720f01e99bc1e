/*
 * Throws a ValidationException when the context's zip archive fails SharpZipLib's archive test,
 * which here also checks entry data.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using log4net;
using ICSharpCode.SharpZipLib.Zip;

namespace Elratix.Aps.Tools.Lint.Tests
{
	public class ZipIntegrityCheck : ValidationCheck
	{
		public ZipIntegrityCheck(ValidationContext context) : base(context)
        {}

        public override void Run()
		{
			if (!this.Context.ZipFile.TestArchive (true))
				throw new ValidationException (ValidationMessage.ZipIntegrityBroken().Text);
		}
	}
}
