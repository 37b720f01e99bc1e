/*
 * Supplies the base URL-mapping check with the mapping elements found directly under the
 * application root of a version 1.0 package.
 */
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_0
{
	class UrlMappingCheck : UrlMappingCheckBase
	{
		public UrlMappingCheck(ValidationContext context)
			: base(context)
		{ }

		protected override XPathNodeIterator GetMappingRootNodes()
		{
			return Context.AppMeta.Select("/sa:application/sa:mapping", NsManager);
		}
	}
}
