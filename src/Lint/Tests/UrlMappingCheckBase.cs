using System;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests
{
	/// <summary>
	/// Checks the mapping tree: one top-level mapping with url "/", real paths that exist in the
	/// package, and no nested URLs among siblings.
	/// </summary>
	class UrlMappingCheckBase : XmlCheckBase
	{
		public UrlMappingCheckBase(ValidationContext context) : base(context)
		{
		}

		public override void Run()
		{
			// With the introduction of PVC extensions to aps specifications the upper most
			// mapping element in APP-META.xml can not be mandatory.
			// Therefore, we only check mapping elements if there are no templates defined
			// in APP-META.xml.
			XPathNodeIterator templates = Context.AppMeta.Select("/sa:application//sa:content/pvc:templates", NsManager);
			// Packages that declare PVC templates may omit the top-level mapping, so the whole
			// check is skipped for them.
			if (templates.Count > 0)
				return;

			// resolve root nodes of app-meta.xml
			XPathNodeIterator iterator = GetMappingRootNodes();
			if (iterator.Count == 0)
			{
				return;
			}
			while (iterator.MoveNext())
			{
				// Checking
				XPathNavigator navigator = iterator.Current;

				// Check for existence of other root node
				XPathNavigator navigatorClone = navigator.Clone();
				// A following sibling mapping means more than one top-level mapping was declared.
				if (navigatorClone.MoveToNext("mapping", NsManager.LookupNamespace("sa")))
				{
					IXmlLineInfo lineInfo = navigatorClone as IXmlLineInfo;
					LogMessage(ValidationMessage.MultipleTopLevelMappings(lineInfo, GetElementXPath(navigator)));
				}

				// get root node url and path values
				string url = navigator.GetAttribute("url", String.Empty);
				string path = navigator.GetAttribute("path", String.Empty);

				// check whether the url attribute exists
				if (url == String.Empty)
				{
					IXmlLineInfo lineInfo = navigator as IXmlLineInfo;
					LogMessage(ValidationMessage.TopLevelMappingNoUrl(lineInfo, GetElementXPath(navigator)));
				}
				else
				{
					// check whether the url attribute as a proper value
					if (!url.Equals("/"))
					{
						IXmlLineInfo lineInfo = navigator as IXmlLineInfo;
						LogMessage(ValidationMessage.TopLevelMappingInvalidUrl(lineInfo, GetElementXPath(navigator), url));
						// An invalid root url stops the whole check, including any remaining root
						// nodes.
						return;
					}
					
					XPathNodeIterator realmappings = navigator.Select("//sa:mapping[not(@virtual)]", NsManager);
					// The selection starts with "//", so it looks at every non-virtual mapping in
					// the document, not only under this root.
					if (realmappings.Count > 0 && path == String.Empty)
					{
						IXmlLineInfo lineInfo = navigator as IXmlLineInfo;
						LogMessage(ValidationMessage.TopLevelMappingNoRealPath(lineInfo, GetElementXPath(navigator)));
						return;
					}

					CheckMappingAttributes(navigator, "", navigator.GetAttribute("virtual", String.Empty) != String.Empty);
				}
			}
		}

		/// <summary>
		/// The default selection matches nothing, so the base class checks no mappings until a
		/// subclass overrides this.
		/// </summary>
		protected virtual XPathNodeIterator GetMappingRootNodes()
		{
			return Context.AppMeta.Select("/..", NsManager);
		}

		/// <summary>
		/// Checks the url and path attributes of a mapping element and its children
		/// </summary>
		/// <param name="mappingNode"></param>
		/// <param name="baseFilePath"></param>
		private void CheckMappingAttributes(XPathNavigator mappingNode, string baseFilePath, bool baseVirtual)
		{
			string url = mappingNode.GetAttribute("url", String.Empty);
			string path = mappingNode.GetAttribute("path", String.Empty);

			string curBaseFilePath = baseFilePath;

			// check that we have correct and existent path referenced
			string isVirtual = mappingNode.GetAttribute("virtual", String.Empty);
			// Only non-virtual mappings are matched against package entries.
			if (isVirtual == String.Empty)
			{
				if (path != String.Empty)
				{
					// Paths must be relative to the package root; an absolute path is reported and
					// its children are not checked.
					if( path.StartsWith("/") )
					{
						IXmlLineInfo info = mappingNode as IXmlLineInfo;
						LogMessage(ValidationMessage.InvalidMappingPath(info, GetElementXPath(mappingNode), path));
						return;
					}

					if (!HasEntry(path))
					{
						IXmlLineInfo lineInfo = mappingNode as IXmlLineInfo;
						LogMessage(ValidationMessage.NoDirectoryMatchingMappingPath(path, lineInfo, GetElementXPath(mappingNode)));
					}
					else
					{
						Log.DebugFormat("Package entry found matching mapping element with path=\"{0}\".", path);
					}
					curBaseFilePath = path;
				}
				else if (!baseVirtual)
				{
					curBaseFilePath += (curBaseFilePath.Length > 0) ? "/" : "";
					curBaseFilePath += url;

					if (!HasEntry(curBaseFilePath))
					{
						IXmlLineInfo lineInfo = mappingNode as IXmlLineInfo;
						LogMessage(ValidationMessage.NoDirectoryMatchingMappingUrl(curBaseFilePath, url, lineInfo, GetElementXPath(mappingNode)));
					}
					else
					{
						Log.DebugFormat("Package entry \"{0}\" found matching mapping element with url=\"{1}\".", curBaseFilePath, url);
					}					
				}
			}

			// Make list of URLs and check that there are no standalone trailing / in URLs
			System.Collections.ArrayList urls = new System.Collections.ArrayList();
			XPathNodeIterator iterator = mappingNode.SelectChildren("mapping", NsManager.LookupNamespace("sa"));
			while (iterator.MoveNext())
			{
				string subUrl = iterator.Current.GetAttribute("url", String.Empty);
				if (subUrl != String.Empty)
				{
					// One trailing slash is removed so that "a/" and "a" compare the same in the
					// nesting check below.
					if (subUrl.EndsWith("/"))
						subUrl = subUrl.Substring(0, subUrl.Length - 1);
					urls.Add(subUrl);
				}
				// A child counts as under a virtual base if this mapping is virtual, or it
				// inherited a virtual base and gives no path of its own.
				CheckMappingAttributes(iterator.Current, curBaseFilePath, isVirtual != String.Empty || (baseVirtual && path == String.Empty));
			}
			
			// Check that URLs are not nested on same level
			for(int i = 0; i < urls.Count; i++ )
			{
				string curUrl = (string) urls[i];
				// Each ordered pair is compared, so "a" with "a/b" is reported once, with "a" as
				// the outer URL.
				for (int j = 0; j < urls.Count; j++)
				{
					if( j != i )
					{
						// Appending "/" keeps "ab" from being taken as nested under "a".
						if( ((string) urls[j]).StartsWith((curUrl + "/")))
						{
							LogMessage(ValidationMessage.NestedUrlOnSameLevel(curUrl, (string) urls[j]));
						}
					}
				}
			}
		}

		/// <summary>
		/// An entry matches either as an exact name or as a directory, meaning some entry name
		/// starts with "entry/".
		/// </summary>
		private bool HasEntry(string entry)
		{
			if (Context.Storage.IsEntryExists(entry))
				return true;

			string directoryEntry = String.Format("{0}/", entry);
			foreach (StorageEntry storageEntry in Context.Storage)
			{
				if (storageEntry.Name.Equals(entry) || storageEntry.Name.StartsWith(directoryEntry, false, CultureInfo.InvariantCulture))
					return true;
			}
			return false;
		}
	}
}
