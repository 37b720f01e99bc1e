/*
 * Requires that a scope using the PHP aspect declare exactly one php:version with a non-empty min
 * attribute. The declaration can sit directly under requirements, once in every choice
 * alternative, or on an enclosing service reached by climbing parent by parent. Aspect use is
 * detected by any match from a fixed list of PHP handler, permission and requirement paths,
 * including the same requirements inside choice blocks. Missing, duplicate, missing-attribute and
 * empty-attribute cases each log their own message.
 */
using System.Xml.XPath;
using System.Xml;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
	public class PhpVersionCheck : NodePresentCheck
	{
		public PhpVersionCheck(ValidationContext context)
			: base(context)
		{ }

		private const string ELEMENT_TO_CHECK = "sa:requirements/php:version";
		private const string ATTRIBUTE_TO_CHECK = "min";

		/// <summary>
		/// Any single match from this list marks the PHP aspect as in use; IsPhpAspectInUse stops
		/// at the first hit.
		/// </summary>
		private static readonly string[] PhpAspectXpath = new string[]
		{
			"sa:provision/sa:url-mapping//sa:mapping/php:handler",
			"sa:provision/sa:url-mapping//sa:mapping/php:permissions",
			"sa:requirements/php:extension",
			"sa:requirements/php:function",
			"sa:requirements/php:allow-url-fopen",
			"sa:requirements/php:file-uploads",
			"sa:requirements/php:magic-quotes-gpc",
			"sa:requirements/php:register-globals",
			"sa:requirements/php:safe-mode",
			"sa:requirements/php:short-open-tag",
			"sa:requirements/php:memory-limit",
			"sa:requirements/php:max-execution-time",
			"sa:requirements/php:post-max-size",
			"sa:requirements/sa:choice/sa:requirements/php:extension",
			"sa:requirements/sa:choice/sa:requirements/php:function",
			"sa:requirements/sa:choice/sa:requirements/php:allow-url-fopen",
			"sa:requirements/sa:choice/sa:requirements/php:file-uploads",
			"sa:requirements/sa:choice/sa:requirements/php:magic-quotes-gpc",
			"sa:requirements/sa:choice/sa:requirements/php:register-globals",
			"sa:requirements/sa:choice/sa:requirements/php:safe-mode",
			"sa:requirements/sa:choice/sa:requirements/php:short-open-tag",
			"sa:requirements/sa:choice/sa:requirements/php:memory-limit",
			"sa:requirements/sa:choice/sa:requirements/php:max-execution-time",
			"sa:requirements/sa:choice/sa:requirements/php:post-max-size"
		};

		protected override void CheckNode(System.Xml.XPath.XPathNavigator node)
		{
			if (!IsPhpAspectInUse(node))
				return;

			CheckServiceNode(node);
		}

		private void CheckServiceNode(XPathNavigator node)
		{
			XPathNodeIterator it = node.Select(ELEMENT_TO_CHECK, NsManager);
			XPathNavigator refNode = node.Clone();
			// A single direct declaration is then checked for its min attribute; the boolean
			// result is not needed because the helper logs its own messages.
			if (it.Count == 1) // there should be one and only PHP version declaration
			{
				it.MoveNext();
				IsVersionAttributesPresent(it.Current);
			}
			else if (it.Count > 1) // should not be more than one PHP version declaration
			{
				int i = 0;
				// Moving twice lands on the second declaration, so the duplicate message points at
				// it.
				for (i = 0; i < 2; i++)
					it.MoveNext();
				XPathNavigator duplicate = it.Current;
				System.Xml.IXmlLineInfo lineInfo = duplicate as IXmlLineInfo;
				LogMessage(ValidationMessage.DuplicatedDeclaration(CutDefaultPrefix(ELEMENT_TO_CHECK), lineInfo, GetElementXPath(duplicate)));
                return;
			}			
			else if (!IsPhpVersionInChoices(node))
			{
				IXmlLineInfo lineInfo = node.Clone() as IXmlLineInfo;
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
		/// <summary>
		/// MoveToAttribute moves the navigator onto the attribute when it exists, so MoveToParent
		/// returns it to the element before the value is read. Example: a version element without
		/// min logs MissingAttribute, and one with min="" logs EmptyAttribute.
		/// </summary>
		private bool IsVersionAttributesPresent(XPathNavigator node)
		{
			IXmlLineInfo lineInfo = node as IXmlLineInfo;
			if (!node.MoveToAttribute(ATTRIBUTE_TO_CHECK, string.Empty))
			{
				LogMessage(
					ValidationMessage.MissingAttribute(
						ATTRIBUTE_TO_CHECK, GetFullPath(node),
						TheRuleStatement, lineInfo, GetElementXPath(node))
				);
				return false;
			}
			else
			{
				node.MoveToParent();
				string value = node.GetAttribute(ATTRIBUTE_TO_CHECK, string.Empty);
				if (string.IsNullOrEmpty(value))
				{
					LogMessage(
					ValidationMessage.EmptyAttribute(
						ATTRIBUTE_TO_CHECK, GetFullPath(node),
						TheRuleStatement, lineInfo, GetElementXPath(node))
					);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Every choice requirements block must hold exactly one php:version with a valid min
		/// attribute; a block with none or with duplicates makes the result false, and an empty
		/// choice list returns false.
		/// </summary>
		private bool IsPhpVersionInChoices(XPathNavigator scope)
		{
			XPathNodeIterator it = scope.Select("sa:requirements/sa:choice/sa:requirements", NsManager);
			if (it.Count == 0)
				return false;

			bool retVal = true;
			while (it.MoveNext())
			{
				XPathNodeIterator refIt = it.Current.SelectChildren("version", NsManager.LookupNamespace("php"));
				if (refIt.MoveNext())
				{
					if (refIt.Count == 1)
					{
						// The attribute check comes first in the expression so it still runs, and
						// logs, for later blocks after retVal has already become false. Each call
						// gets a clone so the iterator's position is not moved.
						retVal = IsVersionAttributesPresent(refIt.Current.Clone()) && retVal;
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

		private bool IsPhpAspectInUse(XPathNavigator scope)
		{
			foreach (string s in PhpAspectXpath)
			{
				XPathNodeIterator it = scope.Select(s, NsManager);
				if (it.Count > 0)
					return true;
			}
			return false;
		}
	}
}
