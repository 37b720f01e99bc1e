using System;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Resolvers;
using Elratix.Aps.Tools.Lint.Tests.v1_1;

namespace Elratix.Aps.Tools.Lint.Tests.v1_2
{
	internal class LicenseAspectCheck : XmlCheckBase
	{
		public LicenseAspectCheck(ValidationContext context)
			: base(context)
		{}

		public override void Run()
		{
			XPathNodeIterator it = Context.AppMeta.Select("//sa:requirements", NsManager);
			while (it.MoveNext())
			{
				// if license usage found for this requirement block
				XPathNodeIterator refIt = it.Current.SelectChildren("license", NsManager.LookupNamespace("l"));
				// Duplicate ids are checked only within the same requirements block; a license
				// without an id has an empty id, so two such licenses count as duplicates.
				if (refIt.Count > 1)
				{
					ArrayList ids = new ArrayList();
					while (refIt.MoveNext())
					{
						string id = refIt.Current.GetAttribute("id", string.Empty);
						if (ids.IndexOf(id) >= 0) // if this license has already been used in current block
						{
							IXmlLineInfo lineInfo = refIt.Current as IXmlLineInfo;
							LogMessage(ValidationMessage.DuplicateLicenseFound(lineInfo, GetElementXPath(refIt.Current), id));
						}
						else
							ids.Add(id);
					}
				}
				if (refIt.Count > 0) // this if block is performed only when the requirements block uses at least one license
				{
					// Check if a commercial EULA is specified for service containing current requirement
					XPathNodeIterator serviceIt = it.Current.Select("ancestor::sa:service/sa:license/sa:commercial", NsManager);
					if (serviceIt.Count == 0)
					{
						IXmlLineInfo lineInfo = it.Current as IXmlLineInfo;
						LogMessage(ValidationMessage.NoCommercialEULADeclared(lineInfo, GetElementXPath(it.Current)));
					}
				}
			}
		}
	}
}
