/*
 * Extends the base URL-mapping check: after the inherited run, it flags each url-mapping directly
 * under a service's provision that declares both site-root and default-prefix children.
 */
namespace Elratix.Aps.Tools.Lint.Tests.v1_2 {
	using System.Xml;
	using System.Xml.XPath;

	internal class UrlMappingCheck : UrlMappingCheckBase {

		public UrlMappingCheck(ValidationContext context) : base(context) {}

		public override void Run() {
			base.Run();

			XPathNodeIterator mappings = Context.AppMeta.Select(
				"/sa:application//sa:service/sa:provision/sa:url-mapping",
				NsManager
				);

			while ( mappings.MoveNext() ) {
				if( mappings.Current.SelectChildren("site-root", NsManager.LookupNamespace("sa")).Count > 0 &&
					mappings.Current.SelectChildren("default-prefix", NsManager.LookupNamespace("sa")).Count > 0	)
				{
					IXmlLineInfo lineInfo = mappings.Current as IXmlLineInfo;
					LogMessage(ValidationMessage.SiteRootMappingWithDefaultPrefix(lineInfo, GetElementXPath(mappings.Current)));
				}
			}
		}

		/// <summary>
		/// Gives the base check the first mapping child of every url-mapping found below a
		/// provision element.
		/// </summary>
		protected override XPathNodeIterator GetMappingRootNodes() {
			return Context.AppMeta.Select(
				"/sa:application//sa:service/sa:provision/descendant-or-self::sa:url-mapping/sa:mapping[position()=1]",
				NsManager
				);
		}
	}
}
