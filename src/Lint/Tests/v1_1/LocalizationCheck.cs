using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
	public class LocalizationCheck : XmlCheckBase
	{
		public LocalizationCheck(ValidationContext context)
			: base(context)
		{ }

		public override void Run()
		{
			// This check is aimed to catch cases when we have an element with xml:lang attribute which is not the only element in the metadata.
			// The other element must be a "language-neutral" i.e. one without xml:lang attribute.

			// Searching metadata for localized elements, treating them with node qualified name as a key.
			Dictionary<string, XPathNavigator> localizedNodes = GetLocalizedElements();

			// Each element must exist in at least one language-neutral instance.
			foreach (KeyValuePair<string, XPathNavigator> node in localizedNodes)
			{
				// The key is a full qualified path from the root, so this finds a sibling instance
				// of the same element without xml:lang.
				string qName = string.Format("{0}[not(@xml:lang)]", node.Key);
				XPathNavigator neutralNode = Context.AppMeta.SelectSingleNode(qName, NsManager);
				if (neutralNode == null)
				{
					IXmlLineInfo lineInfo = node.Value as IXmlLineInfo;
					LogMessage(ValidationMessage.MissedLanguageNeutralElement(node.Key, TheRuleStatement, lineInfo, GetElementXPath(node.Value)));
				}
			}
		}

		/// <summary>
		/// Get a dictionary of the all elements which have xml:lang attribute defined.
		/// In dictionary element qualified name is a key, XpathNavigator located at that element is a value.
		/// </summary>
		private Dictionary<string, XPathNavigator> GetLocalizedElements()
		{
			// I'm using dictionary here for higher search speed. It wont be a valid approach if the metadata has multiple elements (say more 1-2 hundreds)
			// Also this approach forces check to fail if element has a xml:lang attribute declared along xml:base. in such a case such an element will have two
			// different qualified names in the dictionary.
			Dictionary<string, XPathNavigator> retVal = new Dictionary<string, XPathNavigator>();
			// Only the first localized instance of each path is kept, so one message is logged per
			// element path, not per language.
			XPathNodeIterator it = Context.AppMeta.Select("//*[@xml:lang]", NsManager);
			foreach (XPathNavigator node in it)
			{
				string qName = GetQualifiedPath(node.Clone());
				if (!retVal.ContainsKey(qName))
				{
					retVal.Add(qName, node);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Builds a slash-separated path such as "sa:application/sa:summary" by climbing to the
		/// root; the navigator passed in is moved, which is why callers clone it.
		/// </summary>
		private string GetQualifiedPath(XPathNavigator node)
		{
			string retVal = GetQualifiedName(node);

			while (node.MoveToParent())
			{
				retVal = GetQualifiedName(node) + "/" + retVal;
			}
			return retVal;
		}

		private string GetQualifiedName(XPathNavigator node)
		{
			// Elements whose namespace has no prefix in the manager are keyed by local name only.
			string prefix = NsManager.LookupPrefix(node.NamespaceURI);
			if (string.IsNullOrEmpty(prefix))
				return node.LocalName;
			else
				return string.Format("{0}:{1}", prefix, node.LocalName);
		}
	}
}
