/*
 * Reports services that cannot be told apart: a service without an id whenever there is more than
 * one service, and each repeat of an id already seen.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Resolvers;
using System.Collections;

namespace Elratix.Aps.Tools.Lint.Tests.v1_1
{
	internal class ServiceUniquenessCheck : XmlCheckBase
	{
		public ServiceUniquenessCheck(ValidationContext context)
			: base(context)
		{ }

		public override void Run()
		{
			XPathNodeIterator it = Context.AppMeta.Select("//sa:service", NsManager);
			// Zero or one service cannot clash, so nothing is checked.
			if (it.Count <= 1)
				return;

			ArrayList uniqueCheck = new ArrayList();
			while (it.MoveNext())
			{
				XPathNavigator nav = it.Current;
				string idAttr = nav.GetAttribute("id", string.Empty);

				// A missing id attribute also yields an empty string here; the message carries the
				// total service count.
				if (idAttr.Equals(string.Empty))
				{
					IXmlLineInfo lineInfo = nav as IXmlLineInfo;
					LogMessage(ValidationMessage.UnidentifiedServiceNotSingle(lineInfo, GetElementXPath(nav), it.Count));
				}
				else if (uniqueCheck.IndexOf(idAttr) == -1)
				{
					uniqueCheck.Add(idAttr);
				}
				else
				{
					IXmlLineInfo lineInfo = nav as IXmlLineInfo;
					LogMessage(ValidationMessage.DuplicateService(lineInfo, GetElementXPath(nav), idAttr));
				}
			}
		}
	}
}
