/*
 * Validates the data of service setting elements according to their type attribute.
 * CheckSettingDataType sends boolean, integer, float and enum settings to a matching checker; any
 * other type, or a missing one, is not checked. The checkers read attributes through clones of the
 * setting navigator, so the element position stays available for the id, line info and XPath that
 * go into each logged message.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests
{
    public abstract class ServiceSettingsCheckBase : XmlCheckBase
    {
        public ServiceSettingsCheckBase(ValidationContext context) : base(context)
        {
        }

        /// <summary>
        /// Type names are matched case-sensitively, so a type of "Boolean" is not checked.
        /// </summary>
        public virtual void CheckSettingDataType(XPathNavigator settingNode)
        {
            string dataType = settingNode.GetAttribute("type", string.Empty);
            switch (dataType)
            {
                case "boolean":
                    CheckBooleanSettingData(settingNode);
                    break;
                case "integer":
                    CheckIntegerSettingData(settingNode);
                    break;
                case "float":
                    CheckFloatSettingData(settingNode);
                    break;
                case "enum":
                    CheckEnumSettingData(settingNode);
                    break;
            }
        }

        /// <summary>
        /// Sets value and returns true only when the attribute exists; a present but empty
        /// attribute still returns true with an empty string. A clone is moved so settingNode
        /// itself stays on the element.
        /// </summary>
        protected bool GetSettingAttributeValue(XPathNavigator settingNode, String name, ref string value)
        {
            XPathNavigator nav = settingNode.Clone();
            if (nav.MoveToAttribute(name, string.Empty))
            {
                value = nav.Value;
                return true;
            }
            return false;
        }

        private void CheckBooleanSettingData(XPathNavigator settingNode)
        {
            string defaultValue = string.Empty;
            if (GetSettingAttributeValue(settingNode, "default-value", ref defaultValue))
            {
                // Only the lowercase literals pass; "True" or "1" is reported.
                if (defaultValue != "true" && defaultValue != "false")
                {
                    string id = settingNode.GetAttribute("id", string.Empty);
                    IXmlLineInfo lineInfo = settingNode as IXmlLineInfo;
                    LogMessage(ValidationMessage.InvalidSettingDefaultValue(lineInfo, GetElementXPath(settingNode), id, defaultValue));
                }
            }
        }

        private void CheckEnumSettingData(XPathNavigator settingNode)
        {
            string defaultValue = string.Empty;
            if (GetSettingAttributeValue(settingNode, "default-value", ref defaultValue))
            {
                // Choices are looked up in the namespace bound to the sa prefix.
                XPathNodeIterator choicesIterator = settingNode.SelectChildren("choice", NsManager.LookupNamespace("sa"));
                bool hasMatch = false;
                // Stops at the first choice whose id equals the default exactly; if there are no
                // choices at all, any default is reported.
                while (!hasMatch && choicesIterator.MoveNext())
                {
                    string currentValue = choicesIterator.Current.GetAttribute("id", string.Empty);
                    hasMatch = defaultValue.Equals(currentValue);
                }
                if (!hasMatch)
                {
                    IXmlLineInfo lineInfo = settingNode as IXmlLineInfo;
                    string id = settingNode.GetAttribute("id", string.Empty);
                    LogMessage(ValidationMessage.InvalidSettingDefaultValue(lineInfo, GetElementXPath(settingNode), id, defaultValue));
                }
            }
        }

        private void CheckIntegerSettingData(XPathNavigator settingNode)
        {
            // A clone walks the attributes so settingNode stays on the element for the id, type
            // and XPath lookups.
            XPathNavigator navigator = settingNode.Clone();

            IXmlLineInfo lineInfo = settingNode as IXmlLineInfo;
            string id = settingNode.GetAttribute("id", string.Empty);
            string type = settingNode.GetAttribute("type", string.Empty);
            long? min = null;
            long? max = null;
            // Null means the attribute was absent or could not be parsed, and the range test below
            // only compares against bounds that are set.
            long? defaultValue = null;
            // Every attribute is walked, the first one included.
            for (bool more = navigator.MoveToFirstAttribute(); more; more = navigator.MoveToNextAttribute())
            {
                string name = navigator.Name, value = navigator.Value;
                try
                {
                    switch (name)
                    {
                        case "min":
                            // ValueAsLong throws when the text is not a valid integer, for example
                            // "1.5" or "ten"; the catch below reports it and leaves the bound
                            // null.
                            min = navigator.ValueAsLong;
                            break;
                        case "max":
                            max = navigator.ValueAsLong;
                            break;
                        case "default-value":
                            defaultValue = navigator.ValueAsLong;
                            break;
                    }
                }
                catch (Exception e)
                {
                    // A bad default value is reported with the value itself, while a bad min or
                    // max is reported with the attribute name.
                    if (name.Equals("default-value"))
                        LogMessage(ValidationMessage.InvalidSettingDefaultValue(lineInfo, GetElementXPath(settingNode), id, value));
                    else
                        LogMessage(ValidationMessage.InvalidSettingAttributeValue(lineInfo, GetElementXPath(settingNode), id, type, name));
                }
            }
            // Runs after the loop because attributes can come in any order. A lifted comparison
            // with a null operand is false, so a missing bound never fails: with min 1, max 10 and
            // default 12 the default is reported, but with no max a default of 12 passes.
            if (defaultValue != null)
            {
                if ((defaultValue < min && defaultValue != null && min != null) || (defaultValue > max && defaultValue != null && max != null))
                    LogMessage(ValidationMessage.SettingDefaultValueOutOfRange(lineInfo, GetElementXPath(settingNode), id, defaultValue.ToString()));
            }
        }

        private void CheckFloatSettingData(XPathNavigator settingNode)
        {
            XPathNavigator navigator = settingNode.Clone();

            IXmlLineInfo lineInfo = settingNode as IXmlLineInfo;
            string id = settingNode.GetAttribute("id", string.Empty);
            string type = settingNode.GetAttribute("type", string.Empty);
            double? min = null;
            double? max = null;
            double? defaultValue = null;
            // Same walk as the integer check but parsed as double, so "1.5" is valid here.
            for (bool more = navigator.MoveToFirstAttribute(); more; more = navigator.MoveToNextAttribute())
            {
                string name = navigator.Name, value = navigator.Value;
                try
                {
                    switch (name)
                    {
                        case "min":
                            min = navigator.ValueAsDouble;
                            break;
                        case "max":
                            max = navigator.ValueAsDouble;
                            break;
                        case "default-value":
                            defaultValue = navigator.ValueAsDouble;
                            break;
                    }
                }
                catch (Exception e)
                {
                    if (name.Equals("default-value"))
                        LogMessage(ValidationMessage.InvalidSettingDefaultValue(lineInfo, GetElementXPath(settingNode), id, value));
                    else
                        LogMessage(ValidationMessage.InvalidSettingAttributeValue(lineInfo, GetElementXPath(settingNode), id, type, name));
                }
            }
            if (defaultValue != null)
            {
                // For example, min 0.5 with default 0.25 is reported, while a default equal to a
                // bound passes.
                if ((min != null && defaultValue < min) || (max != null && defaultValue > max))
                    LogMessage(ValidationMessage.SettingDefaultValueOutOfRange(lineInfo, GetElementXPath(settingNode), id, defaultValue.ToString()));
            }
        }
    }
}
