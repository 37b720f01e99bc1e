namespace Elratix.Aps.Tools.Lint.Tests.v1_1 {
	using System.Collections.Generic;
	using System.Xml;
	using System.Xml.XPath;

	/// <summary>
	/// The check class for obsolete metadata element validation
	/// </summary>
	public class ObsoleteElementsCheck : XmlCheckBase {
		/// <summary>
		/// Keys are element names that used to sit directly under the application root. Values are
		/// their paths in the new format, used in the message.
		/// </summary>
		private readonly Dictionary<string, string> _nodesMap = new Dictionary<string, string>();
		
		/// <summary>
		/// Create the check instance
		/// </summary>
		/// <param name="context">Tracking object instance for current validation process</param>
		public ObsoleteElementsCheck(ValidationContext context) : base(context) {

			//Add obsolete node
			//Add node path in new format
			_nodesMap.Add("default-prefix", "service/provision/url-mapping/default-prefix");

			_nodesMap.Add("packager-uri", "packager/uri");
			_nodesMap.Add("package-homepage", "packager/homepage");

			_nodesMap.Add("configuration-script-language", "service/provision/configuration-script/configuration-script-language");
			
			_nodesMap.Add("changelog", "presentation/changelog");
			_nodesMap.Add("categories", "presentation/categories");
			_nodesMap.Add("languages", "presentation/languages");

			_nodesMap.Add("summary", "presentation/summary");
			_nodesMap.Add("description", "presentation/description");
			
			_nodesMap.Add("icon", "presentation/icon");
			_nodesMap.Add("screenshot", "presentation/screenshot");
			
			_nodesMap.Add("installed-size", "service/provision/url-mapping/installed-size");
			_nodesMap.Add("license", "service/license");
		}

		/// <summary>
		/// Perform current check
		/// </summary>
		public override void Run() {
			XPathNavigator metaInfoDocNavigator = Context.AppMeta;
			XPathNavigator nodeOld;
			IXmlLineInfo lineInfo;

			// Only direct children of /sa:application are checked, so the same names at their new
			// nested locations are not reported.
			foreach ( string key in _nodesMap.Keys ) {
				nodeOld = metaInfoDocNavigator.SelectSingleNode("/sa:application/sa:" + key, NsManager);

				if( nodeOld != null ) {
					lineInfo = nodeOld as IXmlLineInfo;
					LogMessage(ValidationMessage.ObsoleteElement(key, _nodesMap[key], 
						lineInfo, GetElementXPath(nodeOld)));
				}
			}
		}
	}
}
