/*
 * Extends the version 1.0 license check so that a match at either of two XPath expressions counts
 * as a declared license. Only nodes from the primary expression are passed to CheckNode.
 */
using System.Xml.XPath;
using System.Xml.Resolvers;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
	public class LicenseCheck : Elratix.Aps.Tools.Lint.Tests.v1_0.LicenseCheck
	{
		public LicenseCheck(ValidationContext context)
			: base(context)
		{ }

		private string _alternateXpath2Check = string.Empty;
		public string AlternateXpath2Check 
		{
			get { return _alternateXpath2Check; }
			set { _alternateXpath2Check = value; }
		}

		public override void Run()
		{
			XPathNodeIterator it = Context.AppMeta.Select(Xpath2Check, NsManager);
			XPathNodeIterator alt_it = Context.AppMeta.Select(AlternateXpath2Check, NsManager);
			// The license is reported missing only if both expressions find nothing. When only the
			// alternate expression matches, no message is logged and no node is checked.
			if (it.Count == 0 && alt_it.Count == 0)
			{
				LogMessage(ValidationMessage.MissingLicense(TheRuleStatement));
			}
			else
			{
				foreach (XPathNavigator node in it)
				{
					CheckNode(node);
				}
			}
		}

		protected override void AssertHasBeenConfigured()
		{
			base.AssertHasBeenConfigured();

			// Adds to the base configuration rules the requirement that the alternate XPath be
			// set; an empty one throws LintException.
			if (string.IsNullOrEmpty(AlternateXpath2Check))
				throw new LintException("Validation rule has not been configured properly.");
		}
	}
}
