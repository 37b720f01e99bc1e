using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests
{
    /// <summary>
    /// Check that a node exists in APP-META.xml
    /// </summary>
    public class NodePresentCheck : NodeSetTextNotEmptyCheck
    {
        public NodePresentCheck(ValidationContext context) : base(context)
        {
        }
        
        /// <summary>
        /// Only the presence of the selected nodes is checked, with nothing added per node.
        /// </summary>
        protected override void CheckNode(XPathNavigator node)
        {
            // Do nothing
        }
    }
}
