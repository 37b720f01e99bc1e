/*
 * Reports each selected requirement node that lacks a db:default-name child or whose child has
 * empty text.
 */
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_0
{
	/// <summary>
	/// application/db/coreinstall/db_default_name_given/specified-db-default-name
	/// is not empty check
	/// </summary>
	public class DbAspectCheck : NodePresentCheck
	{
		private const string ELEMENT_TO_CHECK = "db:default-name";
		public DbAspectCheck(ValidationContext context) : base(context)
		{
		}

		protected override void CheckNode(XPathNavigator requirement)
		{
			XPathNavigator nameNode;
			// The relative path looks only at direct children, with the db prefix resolved through
			// NsManager.
			nameNode = requirement.SelectSingleNode(ELEMENT_TO_CHECK, NsManager);
			if (nameNode == null)
			{
				IXmlLineInfo lineInfo = requirement as IXmlLineInfo;
				LogMessage(ValidationMessage.MissingElement(ELEMENT_TO_CHECK, TheRuleStatement, lineInfo, GetElementXPath(requirement)));
				return;
			}
			
			// The element's value is all of its descendant text joined together, so whitespace
			// alone counts as non-empty.
			string val = nameNode.Value;
			if (string.IsNullOrEmpty(val))
			{
				IXmlLineInfo lineInfo = nameNode as IXmlLineInfo;
				LogMessage(ValidationMessage.EmptyElement(GetFullPath(nameNode), TheRuleStatement, lineInfo, GetElementXPath(nameNode)));
			}
		}
	}
}
