/*
 * Wraps an XPath expression for display. ToString returns it, or an empty string when it is null
 * or empty.
 */
using System;
using System.Xml.XPath;

namespace Elratix.Aps.Tools
{
	[Serializable]
	public class XPathDescriptor
	{
		/// <summary>
		/// Empty prints the same as a descriptor built from null.
		/// </summary>
		public static readonly XPathDescriptor Empty = new XPathDescriptor(string.Empty);

		private readonly string xpath;

		public XPathDescriptor(string xpath)
		{
			this.xpath = xpath;
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(xpath))
				return xpath;

			return string.Empty;
		}
	}
}
