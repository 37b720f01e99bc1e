/*
 * Checks that each selected node's text is non-empty and parses as a URI of the kind set in
 * UriKindShouldBe, and logs an error on the node when it does not.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests
{
	/// <summary>
	/// Check that node value is uri
	/// </summary>
	public class NodeSetUriCheck : NodeSetTextNotEmptyCheck
	{
		/// <summary>
		/// Left unset, this is UriKind.RelativeOrAbsolute, the enum's zero value.
		/// </summary>
		private UriKind _uriKindShouldBe;
        
        public NodeSetUriCheck(ValidationContext context)
            : base(context)
        {
        }
        
        public UriKind UriKindShouldBe
		{
			get
			{
				return _uriKindShouldBe;
			}
			set
			{
				_uriKindShouldBe = value;
			}
		}

		protected override void CheckNode(XPathNavigator node)
		{
			if (!CheckTextNotEmpty(node))
				return;

			CheckUriFormat(node);
		}

		protected bool CheckUriFormat(XPathNavigator node)
		{
            string uriString = node.Value;

            try
            {
                new Uri(uriString, UriKindShouldBe);
            }
            catch (UriFormatException e)
            {
                IXmlLineInfo lineInfo = node.Clone() as IXmlLineInfo;
				// Colons in the parser message become periods before logging, and the method
				// returns false so callers can tell the value failed.
				LogMessage(ValidationMessage.IncorrectElementValue(uriString, GetFullPath(node), e.Message.Replace(':', '.'),lineInfo, GetElementXPath(node)));
				return false;
			}
			return true;
		}
	}
}
