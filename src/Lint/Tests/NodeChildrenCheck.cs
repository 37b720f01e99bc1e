using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

namespace Elratix.Aps.Tools.Lint.Tests
{
    public class NodeChildrenCheck : NodeSetTextNotEmptyCheck
    {
        private readonly List<NodeSetTextNotEmptyCheck> _childrenChecks
            = new List<NodeSetTextNotEmptyCheck>();
        private bool _childrenInitialized;
        private bool _childrenChecked;
        
        public NodeChildrenCheck(ValidationContext context) : base(context)
        { }
        
        public List<NodeSetTextNotEmptyCheck> ChildrenChecks {
            get { return _childrenChecks; }
        }

        public override void Run()
        {
            _childrenChecked = false;
            base.Run();
        }

        /// <summary>
        /// The node argument is ignored. Children run against the whole document, under the parent
        /// XPath, so they run once per Run, for the first matched node.
        /// </summary>
        protected override void CheckNode(System.Xml.XPath.XPathNavigator node)
        {
            if (_childrenChecked) { return; }
            _childrenChecked = true;
            InitializeChildChecks();
            foreach (NodeSetTextNotEmptyCheck check in _childrenChecks) {
                check.Run();
            }
        }
        private void InitializeChildChecks()
        {
            // The children keep their prefixed XPaths, so the prefix is added once.
            if (_childrenInitialized) { return; }
            _childrenInitialized = true;
            foreach (NodeSetTextNotEmptyCheck check in _childrenChecks) {
                // Prefixes each child XPath with the parent path.
                check.Xpath2Check = string.Format("{0}/{1}", Xpath2Check, check.Xpath2Check);
            }
        }
    }
}
