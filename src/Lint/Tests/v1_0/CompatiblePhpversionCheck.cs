/*
 * Applies the node check only to packages that use the PHP aspect, and then reports each selected
 * node whose min attribute is missing or empty.
 */
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_0
{
	/// <summary>
	/// Checks presence of @min attribute in 
	/// application/aspect/php/compatible-php-versions element
	/// </summary>
    public class CompatiblePhpversionCheck : NodePresentCheck
    {
        private const string ATTRIBUTE_TO_CHECK = "min";

        public CompatiblePhpversionCheck(ValidationContext context) : base(context)
        {
        }

        public override void Run()
        {
            // Skips the whole check, base.Run included, when no PHP aspect element appears
            // anywhere in the document.
            if (!IsPhpAspectInUse(Context.AppMeta))
                return;

            base.Run();
        }

        protected override void CheckNode(XPathNavigator node)
        {
            string attr = node.GetAttribute(ATTRIBUTE_TO_CHECK, string.Empty);

            // An attribute that is present but empty is reported the same way as a missing one.
            if (string.IsNullOrEmpty(attr))
            {
                IXmlLineInfo lineInfo = node as IXmlLineInfo;
                LogMessage(ValidationMessage.MissingAttribute(ATTRIBUTE_TO_CHECK, GetFullPath(node), TheRuleStatement, lineInfo, GetElementXPath(node)));
            }
        }

        /// <summary>
        /// Returns true at the first of the ten element names found anywhere in the php namespace,
        /// searching from scope; a document with none of them returns false.
        /// </summary>
        private bool IsPhpAspectInUse(XPathNavigator scope)
        {
            //look for any of the known php aspect elements
            string[] elements = {"handler", "permissions", "extension", "function", "allow-url-fopen", "file-uploads",
                "magic-quotes-gpc", "register-globals", "safe-mode", "short-open-tag" };
            foreach (string elem in elements)
            {
                string xpath = string.Format("//php:{0}", elem);
                XPathNodeIterator settings = scope.Select(xpath, NsManager);
                if (settings.Count > 0)
                    return true;
            }
            return false;
        }
    }
}
