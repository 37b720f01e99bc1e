/*
 * Tests the Xmlnode.HasChildren constraint under xUnit through NUnit's Assert.That, which throws
 * AssertionException on failure. The aliases keep the two Assert classes apart.
 */
using System.Xml;
using Elratix.Aps.Tools.Lint.Constraints;
using NUnit.Framework;
using Xunit;
using XAssert = Xunit.Assert;
using NAssert = NUnit.Framework.Assert;

namespace Elratix.Aps.Tools.Tests
{
	/// <summary>
	/// The NUnit 2 constraint that tells whether an XmlNode has a child of a name.
	/// </summary>
	public class XmlnodeTests
	{
		private static XmlNode Root(string xml)
		{
			var doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc.DocumentElement;
		}

		[Fact]
		public void HasChildren()
		{
			XmlNode plain = Root("<application><name>Demo</name></application>");
			XmlNode qualified = Root("<application xmlns=\"http://apstandard.com/ns/1\"><name>Demo</name></application>");

			NAssert.That(plain, Xmlnode.HasChildren("name"));
			NAssert.That(qualified, Xmlnode.HasChildren("name"));
			// The root with a default namespace still matches 'name'. A failed match names the
			// node in its message and shows the existing child as \name.
			var failure = XAssert.Throws<AssertionException>(() => NAssert.That(qualified, Xmlnode.HasChildren("version")));
			XAssert.Contains("\"application\" node has children", failure.Message);
			XAssert.Contains("\\name", failure.Message);
		}
	}
}
