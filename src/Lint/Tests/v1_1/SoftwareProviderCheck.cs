/*
 * Validates a provider element by running three child checks on its name, homepage and icon. For
 * each matched node, CheckNode first copies this check's XPath and rule text into the children and
 * then runs them. The children build their paths from Xpath2Check, not from the node passed in.
 */
using System;
using System.Drawing;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
    public class SoftwareProviderCheck : NodeSetTextNotEmptyCheck
    {
        private readonly NodeSetTextNotEmptyCheck nameCheck;
        private readonly NodeSetUriCheck homePageCheck;
        private readonly ImageCheck iconCheck;
        
        public SoftwareProviderCheck(ValidationContext context) : base(context)
        {
            nameCheck = new NodeSetTextNotEmptyCheck(context);
            homePageCheck = new NodeSetUriCheck(context);
            // Accepted extensions and image format names are passed as separate lists.
            iconCheck = new ImageCheck(context, new []{"JPG", "PNG", "GIF"}, new []{"JPEG", "PNG", "GIF"});
        }

        protected override void CheckNode(XPathNavigator node)
        {
            // Settings are reapplied on every call because callers set Xpath2Check and
            // TheRuleStatement in object initializers, which run after this constructor.
            InitializeChildChecks();
            nameCheck.Run();
            homePageCheck.Run();
            iconCheck.Run();
        }

        private void InitializeChildChecks()
        {
            nameCheck.Xpath2Check = string.Format("{0}/{1}", Xpath2Check, "sa:name");
			nameCheck.TheRuleStatement = TheRuleStatement;

            homePageCheck.Xpath2Check = string.Format("{0}/{1}", Xpath2Check, "sa:homepage");
            homePageCheck.TheRuleStatement = TheRuleStatement;
            // The homepage must be an absolute URI.
            homePageCheck.UriKindShouldBe = UriKind.Absolute;

			// The icon check keeps its own rule text instead of the caller's, is marked not
			// required, and expects a 64x64 image.
			iconCheck.Xpath2Check = string.Format("{0}/{1}", Xpath2Check, "sa:icon");
            iconCheck.IsNodeRequired = false;
            iconCheck.ExpectedSize = new Size(64, 64);
			iconCheck.TheRuleStatement = @"icon/@path MUST contain full path in package file to the 64x64 pixels image file.";
        }
    }
}
