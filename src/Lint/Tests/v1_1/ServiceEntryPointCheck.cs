/*
 * Checks each service entry point in two ways. It warns when the HTTP method is not exactly POST
 * or GET. It reports an error when a variable's value-of-setting names a setting that is declared
 * neither in the owning service, nor in any enclosing service, nor in the global settings and
 * their groups. Setting lookup walks up the service chain first and falls back to the global list
 * only if nothing is found there.
 */
using System;
using System.Xml;
using System.Xml.Resolvers;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
	internal class ServiceEntryPointCheck : XmlCheckBase
	{
		public ServiceEntryPointCheck(ValidationContext context)
			: base(context)
		{ }

		public override void Run()
		{
			string[] supportedMethods = { "POST", "GET" };

			XmlNodeList entryPoints = Context.MetaInfo.DocumentElement.SelectNodes("/*//sa:service/sa:presentation/sa:entry-points/sa:entry", NsManager);
			if (entryPoints.Count == 0)
				return;

			// The global settings element and every group nested inside it are collected once and
			// reused for every entry point.
			XmlNodeList globalSettings = Context.MetaInfo.DocumentElement.SelectNodes("sa:global-settings|sa:global-settings//sa:group", NsManager);

			string supportedMethodsString = string.Format(" Supported methods are {0}.", string.Join(", ", supportedMethods));

			foreach (XmlNode n in entryPoints)
			{
				// The entry element sits under entry-points, presentation and then service, so
				// three parent steps reach the owning service.
				XmlNode service = n.ParentNode.ParentNode.ParentNode;

				//Check entry method
				XmlNode method = n.Attributes.GetNamedItem("method");
				XmlNode entryDst = n.Attributes.GetNamedItem("dst");
				if (method != null)
				{
					string methodName = method.InnerXml;
					bool supported = false;
					int i = 0;
					// The assignment inside the condition stops the loop at the first match; the
					// comparison is case-sensitive, so "post" gets a warning.
					while(i < supportedMethods.Length && !(supported = methodName.Equals(supportedMethods[i])))
					{
						i++;
					}
					if (!supported)
					{
						string errorMessage = string.Format("Unsupported method \"{0}\" for entry point {1}.", methodName, (entryDst == null ? "with empty destination" : "with dst=\"" + entryDst.InnerXml + "\""));
						errorMessage += supportedMethodsString;
						LogMessage(ValidationMessage.Warn(errorMessage));
					}
				}

				//Check setting references
				foreach (XmlNode cn in n.ChildNodes)
				{
					// Only element children named variable, with no prefix in their name and in
					// the sa namespace and carrying attributes, are inspected.
					if (cn.NodeType == XmlNodeType.Element && cn.Name.Equals("variable") && cn.NamespaceURI.Equals(NsManager.LookupNamespace("sa")) && cn.Attributes.Count != 0)
					{
						XmlNode valueOfSetting = cn.Attributes.GetNamedItem("value-of-setting");
						if (valueOfSetting != null)
						{
							if (!IsServiceSettingDeclared(service, valueOfSetting.InnerXml) && !IsSettingDeclared(globalSettings, valueOfSetting.InnerXml))
							{
								LogMessage(ValidationMessage.Error(
									string.Format("Service with id=\"{0}\" has variable with name=\"{1}\" pointing to undeclared setting \"{2}\"", 
									service.Attributes.GetNamedItem("id").InnerXml, cn.Attributes.GetNamedItem("name").InnerXml, valueOfSetting.InnerXml)));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Searches the holder's first settings child, then recurses into the parent while the
		/// parent is an unprefixed sa service. A nested service therefore sees the settings of all
		/// its enclosing services.
		/// </summary>
		private bool IsServiceSettingDeclared(XmlNode settingsHolder, string settingName)
		{
			bool retVal = false;
			XmlNode settingsNode = GetFirstChildElement(settingsHolder, "settings", NsManager.LookupNamespace("sa"));
			if (settingsNode != null)
				retVal = IsSettingDeclared(settingsNode, settingName);
			if (!retVal && settingsHolder.ParentNode != null && settingsHolder.ParentNode.NodeType == XmlNodeType.Element &&
				settingsHolder.ParentNode.Name.Equals("service") && settingsHolder.ParentNode.NamespaceURI.Equals(NsManager.LookupNamespace("sa")))
				retVal = retVal || IsServiceSettingDeclared(settingsHolder.ParentNode, settingName);
			return retVal;
		}

		/// <summary>
		/// True if any holder in the list declares the setting; once one matches, the short-circuit
		/// skips searching the rest.
		/// </summary>
		private bool IsSettingDeclared(XmlNodeList settingsHolderList, string settingName)
		{
			bool retVal = false;
			foreach (XmlNode n in settingsHolderList)
			{
				retVal = retVal || IsSettingDeclared(n, settingName);
			}
			return retVal;
		}

		private bool IsSettingDeclared(XmlNode settingsHolder, string settingName)
		{
			// Only settings inside this holder match.
			foreach (XmlNode n in settingsHolder.SelectNodes(".//sa:setting", NsManager))
			{
				XmlNode idAttr = n.Attributes.GetNamedItem("id");
				if (idAttr != null && idAttr.InnerXml.Equals(settingName))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Name includes any prefix, so a match needs an element written without a prefix and in
		/// the given namespace.
		/// </summary>
		private XmlNode GetFirstChildElement(XmlNode sourceNode, string Name, string NsURI)
		{
			foreach (XmlNode n in sourceNode.ChildNodes)
			{
				if (n.NodeType == XmlNodeType.Element &&
					n.Name.Equals(Name) &&
					n.NamespaceURI.Equals(NsURI))
					return n;
			}
			return null;
		}
	}
}
