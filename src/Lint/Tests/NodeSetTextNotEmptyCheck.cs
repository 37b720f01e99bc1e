/*
 * Selects metadata nodes by an XPath and checks each one; by default the check is that the node's
 * text is not empty. Run reports a missing element when nothing matches and the node is required.
 * Otherwise it passes each match to the virtual CheckNode, which subclasses replace to apply other
 * tests to the same selection.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests
{
	/// <summary>
	/// Ensure that all specified XPath Loc are present, and aren't empty.
	/// </summary>
	public class NodeSetTextNotEmptyCheck : XmlCheckBase
	{
		private bool _isNodeRequired = true;
		private string _xpath2Check = string.Empty;
		/// <summary>
		/// Read only by subclasses; messages logged by this class keep their default severity.
		/// </summary>
		private bool treatAsWarning;

	    public NodeSetTextNotEmptyCheck(ValidationContext context) : base(context)
	    {
	    }

	    public bool IsNodeRequired {
			get { return _isNodeRequired; }
			set { _isNodeRequired = value; }
		}

		public virtual string Xpath2Check {
			get { return _xpath2Check; }
			set { 
				if (value == null) { throw new ArgumentNullException(); }
				_xpath2Check = value; 
			}
		}

		public bool TreatAsWarning {
			get { return treatAsWarning;  }
			set { treatAsWarning = value; }
		}

	    public override void Run()
		{			
	        // An empty Xpath2Check is a configuration error and throws LintException instead of
	        // being logged.
	        AssertHasBeenConfigured();
			
	        XPathNodeIterator nodeIter = Context.AppMeta.Select(Xpath2Check, NsManager);
	        if (nodeIter.Count == 0) {
				
	            if (IsNodeRequired) {
					// The missing-element message shows the XPath with its sa: prefixes removed.
					LogMessage(ValidationMessage.MissingElement(CutDefaultPrefix(Xpath2Check),
					                                            TheRuleStatement));
				}
				return;
			}			
            
            while(nodeIter.MoveNext())
            {
                CheckNode(nodeIter.Current);
            }            
		}
        
		#region Command Assertions
		protected virtual void AssertHasBeenConfigured()
		{
			if (string.IsNullOrEmpty(Xpath2Check)) {
				throw new LintException("Validation rule has not been properly configured.");
			}
		}
		#endregion
		#region Implementation
		protected virtual void CheckNode(XPathNavigator node)
		{
			CheckTextNotEmpty(node);
		}
				
		protected bool CheckTextNotEmpty(XPathNavigator node)
		{
			string val = node.Value;
			
			// Whitespace-only text does not count as empty here, so it passes.
			if (string.IsNullOrEmpty(val)) {
				IXmlLineInfo info = node.Clone() as IXmlLineInfo;
				LogMessage(ValidationMessage.EmptyElement(GetFullPath(node),
				                                          TheRuleStatement,
				                                          info, GetElementXPath(node)));
				return false;
			}
			return true;
		}

		#endregion
	}
}
