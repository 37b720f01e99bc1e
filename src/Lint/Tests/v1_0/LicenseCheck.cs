/*
 * Checks the text children of each selected license node: each file child must name a file in
 * package storage, and each url child must parse as an absolute URI.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_0
{
	public class LicenseCheck : NodeSetTextNotEmptyCheck
	{
		public LicenseCheck(ValidationContext context) : base(context)
		{
		}

		protected override void CheckNode(XPathNavigator node)
		{
			// Only sa:text children are examined; file and url elements elsewhere are ignored.
			XPathNodeIterator textIterator = node.Select("sa:text", NsManager);
			foreach (XPathNavigator textNode in textIterator)
			{
				CheckLicenseTextNode(textNode);
			}
		}

		private void CheckLicenseTextNode(XPathNavigator node)
		{
			XPathNodeIterator fileIterator = node.Select("sa:file", NsManager);
			while (fileIterator.MoveNext())
			{
				XPathNavigator curNode = fileIterator.Current;
				// Only nodes for which CheckTextNotEmpty returns true go on to the reference
				// check.
				if (!CheckTextNotEmpty(curNode))
					continue;
				CheckFileReference(curNode);
			}

			XPathNodeIterator urlIterator = node.Select("sa:url", NsManager);
			while (urlIterator.MoveNext())
			{
				XPathNavigator curNode = urlIterator.Current;
				if (!CheckTextNotEmpty(curNode))
					continue;
				CheckUrlReference(curNode);
			}
		}

        private void CheckUrlReference(XPathNavigator node)
        {
            string url = node.Value;
            try
            {
                // Relative references such as "license.txt" fail here, and colons in the parser
                // message become periods before logging.
                new Uri(url, UriKind.Absolute);
            }
            catch (UriFormatException e)
            {
                IXmlLineInfo lineInfo = node.Clone() as IXmlLineInfo;
                LogMessage(ValidationMessage.IncorrectElementValue(url, GetFullPath(node), e.Message.Replace(':', '.'), lineInfo, GetElementXPath(node)));
            }
        }

        private void CheckFileReference(XPathNavigator node)
		{
            IXmlLineInfo lineInfo = node.Clone() as IXmlLineInfo;
			// The node text is used as the storage path exactly as written, with no trimming.
			if (!Context.Storage.IsFileExists(node.Value))
			{
				LogMessage(ValidationMessage.FileNotFound(node.Value, GetFullPath(node), lineInfo, GetElementXPath(node)));
			}
		}

	}
}
