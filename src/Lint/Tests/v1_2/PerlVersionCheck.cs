/*
 * Requires a Perl version requirement in scopes that use Perl. CheckNode acts only when the scope
 * has a Perl URL handler or a Perl module, mod_perl or ActivePerl requirement, either directly or
 * inside a requirements choice. The scope then needs exactly one perl:version with a non-empty
 * match attribute, or every choice branch must declare one. Otherwise the search climbs through
 * enclosing service elements before a missing element is reported. Duplicate declarations are
 * reported at the second occurrence.
 */
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
    internal class PerlVersionCheck : NodePresentCheck
    {
        #region constants

        /// <summary>
        /// Relative to the scope node, so only its direct requirements are counted; choice branches
        /// are handled separately.
        /// </summary>
        private const string ELEMENT_TO_CHECK = "sa:requirements/perl:version";
        private const string ATTRIBUTE_TO_CHECK = "match";

        #endregion constants

        #region constructors

        public PerlVersionCheck(ValidationContext context) : 
            base(context)
        {
        }

        #endregion constructors
       
        #region protected methods

        protected override void CheckNode(XPathNavigator node)
        {
            if (!IsAspectInUse(node))
                return;

            CheckServiceNode(node);
        }

        #endregion

        #region private methods

        private bool IsAspectInUse(XPathNavigator scope)
        {
            // Any single match among these paths counts as Perl usage; they are tried in order and
            // the search stops at the first hit.
            string[] checkExpressions = {
                "sa:provision/sa:url-mapping//sa:mapping/perl:handler" ,
                "sa:requirements/perl:module" ,
                "sa:requirements/perl:mod_perl" ,
                "sa:requirements/perl:active_perl" ,
                "sa:requirements/sa:choice/perl:module" ,
                "sa:requirements/sa:choice/perl:mod_perl" ,
                "sa:requirements/sa:choice/perl:active_perl"
            };

            foreach (string xpath in checkExpressions)
            {
                XPathNodeIterator checkNodes = scope.Select(xpath, NsManager);

                if (checkNodes.Count > 0)
                    return true;
            }
            return false;
        }

        private void CheckServiceNode(XPathNavigator node)
        {
            XPathNodeIterator versionNodes = node.Select(ELEMENT_TO_CHECK, NsManager);
            // Cloned before the node may be moved to its parent below, so the report can still
            // name the scope that was checked.
            XPathNavigator svcNode = node.Clone();

            switch (versionNodes.Count)
            {
                case 0:
                    if (!IsPerlVersionInChoices(node))
                    {
                        IXmlLineInfo lineInfo = node.Clone() as IXmlLineInfo;
                        
                        // MoveToParent moves the caller's navigator. When the parent is a service,
                        // the check restarts there and that level reports instead. For example, a
                        // nested service without a version passes when its enclosing service
                        // declares one, while a chain of services with no version reports at the
                        // outermost service. The aspect test is not repeated for the parent.
                        if (node.MoveToParent() && node.LocalName == "service")
                        {
                            CheckServiceNode(node);
                            return;
                        }

                        LogMessage(ValidationMessage.MissingElement(
                            CutDefaultPrefix(ELEMENT_TO_CHECK),
                            TheRuleStatement, lineInfo, GetElementXPath(svcNode)));
                    }
                    break;

                case 1:
                    versionNodes.MoveNext();
                    IsVersionAttributesPresent(versionNodes.Current);
                    break;

                default:
                    // Two moves place Current on the second perl:version, the first redundant
                    // declaration.
                    for (int i = 0; i < 2; i++)
                        versionNodes.MoveNext();

                    XPathNavigator duplicate = versionNodes.Current;
                    IXmlLineInfo info = duplicate as IXmlLineInfo;

                    LogMessage(ValidationMessage.DuplicatedDeclaration(
                        CutDefaultPrefix(ELEMENT_TO_CHECK), info, GetElementXPath(duplicate)));
                    break;
            }
        }

        /// <summary>
        /// Returns false when there are no choice branches. Otherwise it is true only if every
        /// branch declares exactly one perl:version whose match attribute is present and non-empty.
        /// A branch with no version fails without a message of its own, which leaves the report to
        /// the caller.
        /// </summary>
        private bool IsPerlVersionInChoices(XPathNavigator scope)
        {
            XPathNodeIterator choiceNodes = scope.Select(
                "sa:requirements/sa:choice/sa:requirements", NsManager);

            if (choiceNodes.Count == 0)
                return false;

            bool isGood = true;

            while (choiceNodes.MoveNext())
            {
                XPathNodeIterator versionNodes = 
                    choiceNodes.Current.SelectChildren("version", NsManager.LookupNamespace("perl"));

                if (versionNodes.MoveNext())
                {
                    // With exactly one version, its attribute is checked. The call sits before &&
                    // isGood, so every branch is checked and logged even after an earlier branch
                    // has failed.
                    if (versionNodes.Count == 1)
                        isGood = IsVersionAttributesPresent(versionNodes.Current.Clone()) && isGood;
                    else
                    {
                        // Count was above one, so this advances to the second version element for
                        // the duplicate report.
                        versionNodes.MoveNext();
                        IXmlLineInfo lineInfo = versionNodes.Current as IXmlLineInfo;

                        LogMessage(ValidationMessage.DuplicatedDeclaration(
                            CutDefaultPrefix("sa:requirements/sa:choice/sa:requirements"),
                            lineInfo, GetElementXPath(versionNodes.Current)));
                        isGood = false;
                    }
                }
                else
                    isGood = false;
            }
            return isGood;
        }

        private bool IsVersionAttributesPresent(XPathNavigator node)
        {
            IXmlLineInfo lineInfo = node as IXmlLineInfo;

            // atribute is absent: failure
            if (!node.MoveToAttribute(ATTRIBUTE_TO_CHECK, string.Empty))
            {
                // A failed MoveToAttribute leaves the navigator on the element, so GetFullPath and
                // the location still describe the element.
                LogMessage(ValidationMessage.MissingAttribute(ATTRIBUTE_TO_CHECK, 
                    GetFullPath(node), TheRuleStatement, 
                    lineInfo , GetElementXPath(node)));
                return false;
            }
            // Returns to the owning element so the value read and the paths in the empty-value
            // report refer to it; callers that pass an iterator's Current get it back on the same
            // element.
            node.MoveToParent();

            string val = node.GetAttribute(ATTRIBUTE_TO_CHECK, string.Empty);

            // attribute is present, but its value is empty: failure
            if (string.IsNullOrEmpty(val))
            {
                LogMessage(ValidationMessage.EmptyAttribute(ATTRIBUTE_TO_CHECK,
                    GetFullPath(node), TheRuleStatement, 
                    lineInfo, GetElementXPath(node)));
                return false;
            }
            
            return true;
        }

        #endregion

    }
}
