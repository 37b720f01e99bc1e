/*
 * Checks setting declarations in the application metadata. Run first reports more than one group
 * name with class="type" across all service settings, then passes each sa:setting to the
 * CheckSettingDataType override. When the package declares a master package, settings that
 * reference another setting through value-of-setting are skipped, and the rest go to the base type
 * check. Otherwise a reference must resolve to a non-referencing setting in an enclosing service
 * or, failing that, in the global settings. Unresolved references are reported and skip the base
 * check.
 */
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
    public class ServiceSettingsCheck : ServiceSettingsCheckBase
    {
        #region constructors

        public ServiceSettingsCheck(ValidationContext context)
            : base(context)
        {

        }

        #endregion

        #region public methods
        public override void Run()
        {
            // Queried on the MetaInfo document rather than the AppMeta navigator; the leading //
            // spans every service, so two type-class group names in different services are also
            // reported.
            XmlNodeList groupNameNodes =
                Context.MetaInfo.DocumentElement.SelectNodes(
                    "//sa:service/sa:settings//sa:group/sa:name[@class='type']", NsManager);

            if (groupNameNodes.Count > 1)
                LogMessage(ValidationMessage.Error(
                    "Multiple declarations of setting group name with @class=\"type\" are not allowed."));

            XPathNodeIterator iter =
                Context.AppMeta.Select("//sa:setting", NsManager);

            while (iter.MoveNext())
            {
                XPathNavigator settingNode = iter.Current;
                CheckSettingDataType(settingNode);
            }
        }

        public override void CheckSettingDataType(XPathNavigator settingNode)
        {
            XPathNavigator masterNode =
                Context.AppMeta.SelectSingleNode("/sa:application/sa:master-package", NsManager);

            string refValue = string.Empty;

            if (masterNode != null)
            {
                // When a master package exists, referencing settings are not resolved here and get
                // no type check at all.
                if (!GetSettingAttributeValue(settingNode, "value-of-setting", ref refValue))
                {
                    base.CheckSettingDataType(settingNode);
                }

                return;
            }

            string settingId = settingNode.GetAttribute("id", string.Empty);
            
            if (GetSettingAttributeValue(settingNode, "value-of-setting", ref refValue))
            {
                // ancestor::sa:service includes every enclosing service, so a setting in a nested
                // service can refer to one declared in an outer service. Targets that themselves
                // carry value-of-setting are excluded, so references do not chain.
                XPathNodeIterator referenceSettingNodes =
                    settingNode.Select("ancestor::sa:service/sa:settings//sa:setting[@id="
                        + XPathLiteral(refValue) + " and not(@value-of-setting)]", NsManager);

                // Global settings are searched only when no service-level target matched, so a
                // service-level setting with the same id takes precedence.
                referenceSettingNodes = referenceSettingNodes.Count == 0 ? Context.AppMeta.Select("/sa:application/sa:global-settings//sa:setting[@id="
                        + XPathLiteral(refValue) + " and not(@value-of-setting)]", NsManager) : referenceSettingNodes;

                if (referenceSettingNodes.Count == 0)
                {
                    IXmlLineInfo lineInfo = settingNode as IXmlLineInfo;

                    // A reference naming its own id fails both lookups through the
                    // not(@value-of-setting) filter and is reported as a self-reference.
                    if (refValue == settingId)
                        LogMessage(ValidationMessage.SelfReferenceSetting(
                            lineInfo, GetElementXPath(settingNode)));
                    else
                        LogMessage(ValidationMessage.SettingReferenceUndefinedSetting(
                            lineInfo, GetElementXPath(settingNode), refValue));
                    return;
                }
            }

            // Reached by settings with no reference and by those whose reference resolved.
            base.CheckSettingDataType(settingNode);
        }

        #endregion
    }
}
