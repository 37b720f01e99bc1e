/*
 * Warns when a service element's class attribute is not in a list of supported classes read from
 * an embedded XML resource. The list is loaded only when the metadata contains at least one
 * service.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Resolvers;
using System.Reflection;
using System.IO;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
	internal class ServiceClassCheck : XmlCheckBase
	{
		public ServiceClassCheck(ValidationContext context)
			:base(context)
		{
			supportedClasses = new List<string>();
		}

		public override void Run()
		{
			// With no services, the method returns before the embedded resource is read.
			XmlNodeList services = Context.MetaInfo.DocumentElement.SelectNodes("//sa:service", NsManager);
			if (services.Count == 0)
				return;

			LoadSupportedClasses();
			foreach (XmlNode node in services)
			{
				XmlAttributeCollection attrs = node.Attributes;
				XmlNode id = attrs.GetNamedItem("id");

				for (int i = 0; i < attrs.Count; i++)
				{
					// The comparison uses the attribute's full name, so only an unprefixed class
					// attribute is checked; a service without an id shows an empty id in the
					// warning.
					if (attrs[i].Name.Equals("class") && !IsSupportedClass(attrs[i].Value))
					{
						LogMessage(ValidationMessage.Warn(
							string.Format("Unsupported class \"{0}\" for service \"{1}\".", attrs[i].InnerXml, (id == null ? "" : id.InnerXml))
						));
					}
				}
			}
		}

		private void LoadSupportedClasses()
		{
				// The resource name is built from this type's namespace plus the file name, so
				// moving the class to another namespace changes which resource is looked up.
				string resourcename =  String.Format( "{0}.{1}",typeof(ServiceClassCheck).Namespace, resourceName);
				Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcename);
				using (XmlTextReader r = new XmlTextReader(s))
				{
					XmlDocument xmldoc = new XmlDocument();
					xmldoc.Load(r);

					// Only direct children of the root named class are taken, with surrounding
					// whitespace trimmed; entries are appended on each load.
					foreach (XmlNode n in xmldoc.DocumentElement.ChildNodes)
					{
						if (n.Name.Equals("class"))
						{
							supportedClasses.Add(n.InnerXml.Trim());
						}
					}
				}
		}

		/// <summary>
		/// Exact, case-sensitive match of the untrimmed attribute value against each loaded entry.
		/// </summary>
		private bool IsSupportedClass(string cls)
		{
			foreach (string s in supportedClasses)
			{
				if (cls.Equals(s))
					return true;
			}
			return false;
		}
		private const string resourceName = "ServiceClasses.xml";

		private readonly List<string> supportedClasses;
	}
}
