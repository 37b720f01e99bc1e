/*
 * Checks that the configure script file and its language declaration in the metadata appear
 * together. A declaration with text plus the file, or neither of them, passes. Otherwise one error
 * is logged for the first mismatch found.
 */
using System;
using System.Xml;

namespace Elratix.Aps.Tools.Lint.Tests.v1_0
{
    public class ConfigScript : ValidationCheck
    {
        public const string SCRIPT_DECLARATION_ELEMENT = "configuration-script-language";
        public const string SCRIPT_FILE_NAME = "scripts/configure";
        private const string TheRuleStatement = "The script file and script language declaration in package metadata MUST be either"
            + " both included in the package or both omitted from the package.";

        public ConfigScript(ValidationContext context) : base(context)
        {
        }

        /// <inheritdoc/>
        public override void Run()
        {
            // The script is looked up at a fixed path in package storage.
            XmlNode configScriptDeclNode = SelectSingleNode(Context.MetaInfo.DocumentElement, SCRIPT_DECLARATION_ELEMENT);
            bool isScriptFilePresent = Context.Storage.IsFileExists(SCRIPT_FILE_NAME);

            // This is the complete pair: a declaration with text and the script file present.
            if (configScriptDeclNode != null && !string.IsNullOrEmpty(configScriptDeclNode.InnerText))
            {
                if (isScriptFilePresent)
                    return;
            }
            if (configScriptDeclNode == null && !isScriptFilePresent)
            {
                return;
            }
            // The file exists but the declaration has no text.
            if (isScriptFilePresent && configScriptDeclNode != null && string.IsNullOrEmpty(configScriptDeclNode.InnerText))
            {
                LogMessage(ValidationMessage.Error("Found empty configuration script declaration. Configuration script declaration"
                    + " should specify the language of script."));
                return;
            }
            if (isScriptFilePresent && configScriptDeclNode == null)
            {
                LogMessage(ValidationMessage.Error("Found configuration script file without configuration script"
                    + " declaration."+TheRuleStatement));
                return;
            }
            // An empty declaration with no file also ends up here, since that pair fails every
            // earlier test.
            if (!isScriptFilePresent && configScriptDeclNode != null)
            {
                LogMessage(ValidationMessage.Error("Found configuration script declaration without configuration script file."
                    +TheRuleStatement));
            }
        }

        /// <summary>
        /// Builds a new namespace manager on each call that maps sa to the package namespace, and
        /// looks only at direct children of parent; a missing element gives null.
        /// </summary>
        private XmlNode SelectSingleNode(XmlNode parent, String name)
        {
            NameTable nt = new NameTable();
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(nt);
            nsMgr.AddNamespace("sa", "http://apstandard.com/ns/1");
            return parent.SelectSingleNode("sa:" + name, nsMgr);
        }
    }
}
