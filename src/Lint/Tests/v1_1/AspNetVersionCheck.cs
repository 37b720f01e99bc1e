/*
 * Reports a missing or repeated aspnet:version requirement, but only for a scope that uses the
 * ASP.NET aspect through an aspnet handler or permissions inside a URL mapping. A declaration can
 * sit directly under requirements, once in every choice alternative, or on an enclosing service,
 * which is reached by climbing parent by parent. A scope with exactly one direct declaration
 * passes without further checks.
 */
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
	public class AspNetVersionCheck : NodePresentCheck
	{
		public AspNetVersionCheck(ValidationContext context)
			: base(context)
		{ }

		private const string ELEMENT_TO_CHECK = "sa:requirements/aspnet:version";

		protected override void CheckNode(System.Xml.XPath.XPathNavigator node)
		{
			// Scopes with no ASP.NET handler or permissions mapping are skipped entirely.
			if (!IsAspectInUse(node))
				return;

			CheckServiceNode(node);
		}

		private void CheckServiceNode(XPathNavigator node)
		{
			XPathNodeIterator it = node.Select(ELEMENT_TO_CHECK, NsManager);
			XPathNavigator refNode = node.Clone();
			// With two or more declarations, the iterator moves twice to land on the second one,
			// so the message points at the first duplicate rather than the original.
			if (it.Count > 1) // should not be more than one ASP.NET version declaration
			{
				int i = 0;
				for (i = 0; i < 2; i++)
					it.MoveNext();
				XPathNavigator duplicate = it.Current;
				System.Xml.IXmlLineInfo lineInfo = duplicate as IXmlLineInfo;
				LogMessage(ValidationMessage.DuplicatedDeclaration(CutDefaultPrefix(ELEMENT_TO_CHECK), lineInfo, GetElementXPath(duplicate)));
				return;
			}
			else if (it.Count == 0)
			{
				if (!IsAspNetVersionInChoices(node))
				{
					// Line info and refNode are both taken before MoveToParent moves node, so a
					// missing-element message still points at the scope that was checked.
					IXmlLineInfo lineInfo = node.Clone() as IXmlLineInfo;
					// If the parent is a service element, the same check is repeated one level up;
					// a nested service therefore passes when an enclosing service declares the
					// version.
					if (node.MoveToParent() && node.LocalName == "service")
					{
						CheckServiceNode(node);
					}
					else
					{
						LogMessage(
							ValidationMessage.MissingElement(
								CutDefaultPrefix(ELEMENT_TO_CHECK),
								TheRuleStatement, lineInfo, GetElementXPath(refNode))
						);
					}
				}
			}
		}
		/// <summary>
		/// Returns true only if at least one choice requirements block exists and every block holds
		/// exactly one aspnet:version. A block with none, or with duplicates (the second one is
		/// logged), makes the result false.
		/// </summary>
		private bool IsAspNetVersionInChoices(XPathNavigator scope)
		{
			XPathNodeIterator it = scope.Select("sa:requirements/sa:choice/sa:requirements", NsManager);
			if (it.Count == 0)
				return false;

			bool retVal = true;
			while (it.MoveNext())
			{
				XPathNodeIterator refIt = it.Current.SelectChildren("version", NsManager.LookupNamespace("aspnet"));
				if (refIt.MoveNext())
				{
					if (refIt.Count == 1)
					{
						retVal = retVal && true;
					}
					else // duplicate found
					{
						refIt.MoveNext();
						IXmlLineInfo lineInfo = refIt.Current as IXmlLineInfo;
						LogMessage(ValidationMessage.DuplicatedDeclaration(
							CutDefaultPrefix("sa:requirements/sa:choice/sa:requirements"), lineInfo, GetElementXPath(refIt.Current)));
						retVal = false;
					}
				}
				else
					retVal = false;
			}

			return retVal;
		}

		private bool IsAspectInUse(XPathNavigator scope)
		{
			// Either of these elements under any mapping depth counts as using the aspect, and the
			// first match ends the search.
			string[] refArray = {
                "sa:provision/sa:url-mapping//sa:mapping/aspnet:handler",
                "sa:provision/sa:url-mapping//sa:mapping/aspnet:permissions"
            };
			foreach (string s in refArray)
			{
				XPathNodeIterator it = scope.Select(s, NsManager);
				if (it.Count > 0)
					return true;
			}
			return false;
		}
	}
}
