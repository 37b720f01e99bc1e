namespace Elratix.Aps.Tools.Lint.Tests.v1_1 {
	using System;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.XPath;

	/// <summary>
	/// Validation check for settings
	/// </summary>
	public class ServiceSettingsCheck : ServiceSettingsCheckBase {
		#region

		/// <summary>
		/// Create validation test suite object
		/// </summary>
		/// <param name="context">The context data for current validation process</param>
		public ServiceSettingsCheck(ValidationContext context) : base(context) {}

		#endregion

		#region Methods

		/// <summary>
		/// Perform current check suite
		/// </summary>
		public override void Run() {
			// Counted across the whole document and not per service, so two services each
			// declaring a type group name still give this error.
			XmlNodeList groupNameNodes = Context.MetaInfo.DocumentElement.SelectNodes(
				"//sa:service/sa:settings//sa:group/sa:name[@class='type']", NsManager
			);

			// A single error is logged with no line info, whatever the number of duplicate
			// declarations.
			if(groupNameNodes.Count > 1) {
				LogMessage(
					ValidationMessage.Error("Multiple declarations of setting group name with @class=\"type\" are not allowed."));
			}

			XPathNodeIterator settingNodes = Context.AppMeta.Select("//sa:setting", NsManager);

			while(settingNodes.MoveNext()) {
				XPathNavigator node = settingNodes.Current;
				CheckSettingDataType(node);
			}
		}

		/// <summary>
		/// Perform the set of service settings with data type validation
		/// </summary>
		/// <param name="settingNode">The Xpath navigator node object which represent application's metadata XML node
		/// containing setting declaration</param>
		public override void CheckSettingDataType(XPathNavigator settingNode) {
			// Attributes are read with no namespace. When an attribute is missing the result is an
			// empty string, not null.
			System.String sType = settingNode.GetAttribute("type", string.Empty);
			System.String sId = settingNode.GetAttribute("id", string.Empty);
			System.String sValueOfSetting = string.Empty;
			System.String sDefaultValue = string.Empty;

			// Check for new-in-feature-1.1 type of setting and validate data type with value reference
			if ( sType.Equals("hidden") || sType.Equals("static-text") ) {
				// Validate value-of-setting attribute
				if ( GetSettingAttributeValue(settingNode, "value-of-setting", ref sValueOfSetting) ) {
					// First the same service is searched for a setting that is not itself a
					// reference. If none is found, the global settings are searched the same way.
					XPathNodeIterator referenceSettingNodes = settingNode.Select(
						@"ancestor::sa:service/sa:settings//sa:setting[@id=" + XPathLiteral(sValueOfSetting) + @" and not(@value-of-setting)]", NsManager
					);
					referenceSettingNodes = referenceSettingNodes.Count == 0
										? Context.AppMeta.Select("/sa:application/sa:global-settings//sa:setting[@id="
										                         + XPathLiteral(sValueOfSetting) + @" and not(@value-of-setting)]", NsManager)
										: referenceSettingNodes;

					if ( referenceSettingNodes.Count == 0 ) {
						// No setting with the specified id exists
						IXmlLineInfo lineInfo = settingNode as IXmlLineInfo;

						// An id that matches the setting's own id is reported as a self reference
						// rather than as an undefined setting.
						if ( sValueOfSetting == sId ) {
							LogMessage(ValidationMessage.SelfReferenceSetting(lineInfo, GetElementXPath(settingNode)));
						} else {
							LogMessage(ValidationMessage.SettingReferenceUndefinedSetting(lineInfo, GetElementXPath(settingNode), sValueOfSetting));
						}

						// After an error the base data type check is skipped, so each setting gets
						// at most one of these messages.
						return;
					}
				}
					// If 'value-of-setting' not found, check 'default-value' attribute
				else if ( !GetSettingAttributeValue(settingNode, "default-value", ref sDefaultValue) ) {
					IXmlLineInfo lineInfo = settingNode as IXmlLineInfo;
					LogMessage(ValidationMessage.HiddenSettingWithoutDefaultValue(lineInfo, GetElementXPath(settingNode)));

					return;
				}
			}
			else {
				// Check if settings isn't hidden or static-text and use 'value-of-setting' attribute -> that is error.
				if ( GetSettingAttributeValue(settingNode, "value-of-setting", ref sValueOfSetting) ) {
					IXmlLineInfo lineInfo = settingNode as IXmlLineInfo;
					LogMessage(ValidationMessage.InvalidTypeOfSettingWithValueReference(lineInfo, GetElementXPath(settingNode)));

					return;
				}
			}

			// Reached only when no reference or default error was found. The common data type
			// rules then apply to all setting types.
			base.CheckSettingDataType(settingNode);
		}
	#endregion
	}
}
