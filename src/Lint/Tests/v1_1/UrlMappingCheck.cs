/*
 * Supplies the base URL-mapping check with the first mapping child of each url-mapping element
 * found at any depth under a service's provision, for services at any nesting level.
 */
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
	internal class UrlMappingCheck : UrlMappingCheckBase
	{
		public UrlMappingCheck(ValidationContext context)
			: base(context)
		{ }

		protected override XPathNodeIterator GetMappingRootNodes()
		{
			return Context.AppMeta.Select("/sa:application//sa:service/sa:provision/descendant-or-self::sa:url-mapping/sa:mapping[position()=1]", NsManager);
		}
	}
}
