/*
 * Visits every sa:setting in the application metadata and reports the mandatory ones that lack a
 * default. Settings marked optional ("true" or "1"), and settings carrying a class,
 * value-of-setting or generate attribute, are exempt. For the rest, the setting type decides where
 * the default must be: list settings need an sa:default-value child element, and any other type
 * needs a default-value attribute. Each report includes the setting's id.
 */
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
    /// <summary>
    /// Checks that each mandatory setting has a default value, being either
    /// default-value attribute or default-value element
    /// </summary>
    internal class ServiceSettingDefaultValueCheck : XmlCheckBase
    {
        #region constructors

        public ServiceSettingDefaultValueCheck(ValidationContext context) : 
            base(context)
        {
        }

        #endregion constructors

        #region public methods

        public override void Run()
        {
            XPathNodeIterator it = Context.AppMeta.Select("//sa:setting", NsManager);

            while (it.MoveNext())
            {
                XPathNavigator settingNode = it.Current;
                CheckSettingDefaultValue(settingNode);
            }
        }

        #endregion public methods

        #region private methods

        private void CheckSettingDefaultValue(XPathNavigator settingNode)
        {
            // A failed MoveToAttribute leaves the navigator in place; a successful one returns
            // immediately. A setting is optional only when its optional attribute is true.
            string optional = settingNode.GetAttribute("optional", string.Empty);
            // optional="false" or any other value counts as mandatory.
            if (optional == "true" || optional == "1" ||
                settingNode.MoveToAttribute("class", string.Empty) ||
                settingNode.MoveToAttribute("value-of-setting", string.Empty) ||
                settingNode.MoveToAttribute("generate", string.Empty))
                return;

            string type = settingNode.GetAttribute("type", string.Empty);
            bool success = false;

            // A missing type attribute yields an empty string, so untyped settings take the
            // attribute path; a list setting carrying only a default-value attribute is still
            // reported.
            if (type.Equals("list"))
            {
                success = settingNode.MoveToChild("default-value", NsManager.LookupNamespace("sa"));
            }
            else
            {
                success = settingNode.MoveToAttribute("default-value", string.Empty);
            }

            if (!success)
            {
                // On failure neither move took effect, so the navigator is still on the setting
                // and the location and id read below describe it.
                IXmlLineInfo lineInfo = settingNode as IXmlLineInfo;
                LogMessage(ValidationMessage.NoDefaultValueForMandatorySetting(
                    lineInfo, GetElementXPath(settingNode), settingNode.GetAttribute("id", string.Empty)));
            }
        }

        #endregion private methods

    }
}
