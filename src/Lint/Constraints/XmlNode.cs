using System;
using System.Xml;
using System.Xml.XPath;
using NUnit.Framework.Constraints;

namespace Elratix.Aps.Tools.Lint.Constraints
{
	public abstract class Xmlnode
	{
		public static Constraint HasChildren(string nodeName)
		{
			return new NodeHasChildrenConstraint(nodeName);
		}
	}

	internal class WellFormedUriConstraint : Constraint
	{
		private UriKind uriKind;
		public WellFormedUriConstraint(UriKind uriKind)
		{
			this.uriKind = uriKind;
		}
		public override bool Matches(object actual)
		{
			// Kept so that NUnit's description writers can show the tested value.
			this.actual = actual;

			string uri = actual as string;

			if (uri == null)
				return false;

			Uri u;
			// TryCreate reports malformed input as false instead of throwing.
			return Uri.TryCreate(uri, uriKind, out u);
		}

		public override void WriteDescriptionTo(MessageWriter writer)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Provides infrastructure for building constraints over XmlNode.
	/// </summary>
	public abstract class XmlNodeConstraint : Constraint
	{
		/// <summary>
		/// Gets or sets name of the verifiable node's child.
		/// </summary>
		protected string childName;

		/// <summary>
		/// Initializes a new instance of XmlNodeConstraint class.
		/// </summary>
		/// <param name="childName">Name of the node's child.</param>
		protected XmlNodeConstraint(string childName)
		{
			this.childName = childName;
		}
	}

	public class NodeHasChildrenConstraint : XmlNodeConstraint
	{
		public NodeHasChildrenConstraint(string childName)
			: base(childName)
		{
		}

		public override bool Matches(object actual)
		{
			this.actual = actual;

			XmlNode node = actual as XmlNode;
			
			if (node == null)
				return false;

			// A node without a namespace takes the child name as plain XPath.
			if (string.IsNullOrEmpty(node.NamespaceURI))
			{
				return node.SelectNodes(childName).Count > 0;
			}

			// XPath cannot match default-namespace children without a prefix, so "app" is bound to
			// the node's own namespace and "name" becomes "app:name".
			string nsPrefix = "app";
			XmlNamespaceManager nsManager = new XmlNamespaceManager(new NameTable());
			nsManager.AddNamespace(nsPrefix, node.NamespaceURI);
			return node.SelectNodes(string.Format("{0}:{1}", nsPrefix, childName), nsManager).Count > 0;
		}

		#region IConstraint Members

		public override void WriteDescriptionTo(MessageWriter writer)
		{
			// Matches takes a null or non-node value too, so the description can't count on a node.
			XmlNode node = actual as XmlNode;
			writer.WritePredicate(string.Format("\"{0}\" node has children", node != null ? node.Name : actual));
			writer.WriteExpectedValue(childName);
		}

		#endregion

		public override void WriteActualValueTo(MessageWriter writer)
		{
			XmlNode node = actual as XmlNode;
			if (node == null)
			{
				base.WriteActualValueTo(writer);
				return;
			}
			string[] children = new String[node.ChildNodes.Count];
			for (int i = 0; i < children.Length; i++ )
			{
				children[i] = "\\" + node.ChildNodes[i].Name;
			}
			// Prints the node name, then each child on its own line with a leading backslash.
			writer.WriteActualValue(string.Format("{0}\\\n{1}", node.Name, string.Join("\n", children)));
		}
	}
}
