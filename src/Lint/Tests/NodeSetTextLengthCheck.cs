/*
 * Checks the trimmed text of each selected metadata node against optional minimum and maximum
 * lengths. Node selection is reused from NodeSetTextNotEmptyCheck.
 */
using System;
using System.Xml;

namespace Elratix.Aps.Tools.Lint.Tests
{
	/// <summary>
	/// Check text length restrictions
	/// </summary>
	
	public class NodeSetTextLengthCheck : NodeSetTextNotEmptyCheck
	{
	    /// <summary>
	    /// A limit of zero or less, including the default -1, turns that bound off.
	    /// </summary>
	    private int maxLength = -1;
		private int minLength = -1;
		
		public NodeSetTextLengthCheck(ValidationContext context) : base(context)
	    { }

		public int MaxLength {
			get { return maxLength; }
			set { maxLength = value; }
		}
		
		public int MinLength {
			get { return minLength; }
			set { minLength = value; }
		}
		
        protected override void CheckNode(System.Xml.XPath.XPathNavigator node)
		{
            if (string.IsNullOrEmpty(node.Value)) { return; }
            CheckTextSize(node);
		}
		
		protected bool CheckTextSize(System.Xml.XPath.XPathNavigator node)
		{
			IXmlLineInfo info = node as IXmlLineInfo;
			string s = node.Value ?? string.Empty;
		    // Length is measured after trimming. With MaxLength 5, the value ' abcdef ' trims to 6
		    // characters and is too long, and a whitespace-only value trims to 0 and fails any
		    // MinLength above 0.
		    s = s.Trim();

			if (maxLength > 0 && s.Length > maxLength) {
                ValidationMessage msg = ValidationMessage.TextTooLong(GetFullPath(node), TheRuleStatement,
                                                                      info, GetElementXPath(node));
                // TreatAsWarning lowers the message to a warning, so ValidationCheck.LogMessage
                // does not mark the criteria as failed.
                if(TreatAsWarning) { msg.Severity = MessageSeverity.Warning; }
				LogMessage(msg);
			}
			
			if (minLength > 0 && s.Length < minLength) {
				ValidationMessage msg = ValidationMessage.TextTooShort(GetFullPath(node), TheRuleStatement,
				                                                       info, GetElementXPath(node));
                if(TreatAsWarning) { msg.Severity = MessageSeverity.Warning; }
				LogMessage(msg);
			}
			
			return false;
		}
	}
}
