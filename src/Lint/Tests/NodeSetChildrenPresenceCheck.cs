/*
 * Reports each node matched by a parent XPath in the package metadata that has no child element of
 * a given name in a given namespace. The namespace is found by looking up the child prefix in the
 * shared namespace manager. Each missing child produces a MissingElement message that points at
 * the parent's location, and a parent XPath that matches nothing reports nothing.
 */
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests
{
    /// <summary>
    /// Verifies if a node has an expected child
    /// </summary>
    internal class NodeSetChildrenPresenceCheck : XmlCheckBase
    {
        
        #region Data Loc
        private string _xpath2Check = string.Empty;
        
        private string _childName = string.Empty;
        private string _childNsPrefix = string.Empty;
        #endregion
        
        public NodeSetChildrenPresenceCheck(ValidationContext context,
                                            string parentXPath,
                                            string childName,
                                            string childNsPrefix) : base(context)
        {
            _xpath2Check = parentXPath;
            _childName = childName;
            _childNsPrefix = childNsPrefix;
        }
        
        public override void Run()
        {
            XPathNodeIterator nodeIter = Context.AppMeta.Select(_xpath2Check, NsManager);
            while(nodeIter.MoveNext())
            {
                if(nodeIter.Current.SelectChildren(_childName, NsManager.LookupNamespace(_childNsPrefix)).Count == 0)
                {
                    IXmlLineInfo info = nodeIter.Current as IXmlLineInfo;
                    // The reported path is the parent's full name path followed by the child name
                    // exactly as it was passed in.
                    LogMessage( ValidationMessage.MissingElement(GetFullPath(nodeIter.Current) + "/" + _childName,
                                                                 TheRuleStatement, info, GetElementXPath(nodeIter.Current)));
                }
            }
        }
    }
}
