/*
 * Checks that a changelog element has version entries and that one of them matches the package's
 * own version and release, compared case-insensitively.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests.v1_0
{
	public class ChangeLogCheck : NodeSetTextNotEmptyCheck
	{
		public ChangeLogCheck(ValidationContext context) : base(context)
		{
		}

		protected override void CheckNode(XPathNavigator node)
		{
			IXmlLineInfo lineInfo = node as IXmlLineInfo;

			// This check is performed only on elements and it's children. Changelog element itself does not have
			// text value. So, it can only be checked against existence of version elements assigned to it.
			XPathNodeIterator logEntryIterator = node.Select("sa:version", NsManager);
			// With no entries the release match is skipped, so only one message is logged.
			if (logEntryIterator.Count == 0)
			{
				LogMessage(ValidationMessage.NoChangeLogEntries("version", GetFullPath(node), TheRuleStatement, lineInfo, GetElementXPath(node)));
				return;
			}

			// A missing element yields an empty string, which then matches only entries whose
			// attributes are empty or absent.
			string pkgVersion = GetTextFromDocumentNode("version");
			string pkgRelease = GetTextFromDocumentNode("release");
			bool found = false;
			while(logEntryIterator.MoveNext())
			{
				XPathNavigator navigator = logEntryIterator.Current;
				string version = navigator.GetAttribute("version", string.Empty);
				string release = navigator.GetAttribute("release", string.Empty);
				// For example, package version 2.0 and release 3 match an entry with version="2.0"
				// release="3"; both values must agree.
				if (pkgVersion.Equals(version, StringComparison.OrdinalIgnoreCase) &&
					pkgRelease.Equals(release, StringComparison.OrdinalIgnoreCase))
				{
					found = true;
					break;
				}
			}
			if (!found)
				LogMessage(ValidationMessage.NoChangeLogForCurrentRelease(TheRuleStatement, lineInfo, GetElementXPath(node)));
		}

		private string GetTextFromDocumentNode(string name)
		{
			// The path is absolute from the document root, so the result does not depend on the
			// node being checked.
			string xpath = string.Format("/sa:application/sa:{0}", name);
			XPathItem resultItem = Context.AppMeta.SelectSingleNode(xpath, NsManager);
			return resultItem == null ? string.Empty : resultItem.Value;
		}
	}
}
