/*
 * Reports once that no resource script is defined when the top-level services have at least one
 * provision element and none of them has an sa:resource-script child. With no provision element,
 * nothing is reported.
 */
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
    internal class ResourceScriptCheck : XmlCheckBase
    {
        #region constructors

        public ResourceScriptCheck(ValidationContext context) : 
            base(context)
        {
        }

        #endregion constructors

        #region public methods

        public override void Run()
        {
            XPathNodeIterator iter = Context.AppMeta.Select(
                "/sa:application/sa:service/sa:provision", NsManager);

            if (iter.Count == 0)
                return;

            while (iter.MoveNext())
            {
                XPathNavigator pnav = iter.Current;
                XPathNodeIterator child = 
                    pnav.SelectChildren("resource-script", NsManager.LookupNamespace("sa"));

                // One resource script in any provision section is enough, so the scan stops at the
                // first.
                if (child.Count > 0)
                    return;
            }

            LogMessage(ValidationMessage.NoResourceScriptDefined());
        }

        #endregion public method
    }
}
