/*
 * Reports metadata nodes whose text contains a carriage return or a line feed. Node selection and
 * missing-node handling are inherited from NodeSetTextNotEmptyCheck.
 */
using System;
using System.Xml;

namespace Elratix.Aps.Tools.Lint.Tests
{
	/// <summary>
	/// Check for line feed characters
	/// </summary>
	public class NodesetLineFeedCheck : NodeSetTextNotEmptyCheck
	{
        public NodesetLineFeedCheck(ValidationContext context) : base(context)
        { }

        protected override void CheckNode(System.Xml.XPath.XPathNavigator node)
		{
            // Empty text is skipped here rather than reported as empty, because this override
            // replaces the base empty-text check.
            if (string.IsNullOrEmpty(node.Value)) { return; }
            CheckLineFeedChars(node);
		}
		
		private void CheckLineFeedChars(System.Xml.XPath.XPathNavigator node) 
		{
            string s = node.Value ?? string.Empty;
		    char[] lineFeedChars = {'\r', '\n'};

			if (s.IndexOfAny(lineFeedChars) >= 0)
			{
			    IXmlLineInfo info = node as IXmlLineInfo;
                LogMessage(ValidationMessage.LineFeedCharsDetected(GetFullPath(node), TheRuleStatement, info, GetElementXPath(node)));
            }
		}
	}
}
