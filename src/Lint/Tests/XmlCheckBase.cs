/*
 * Base for checks that query the package metadata with XPath. Each check keeps a namespace manager
 * built on first use with the fixed prefixes used in rule XPaths, plus the rule statement quoted
 * in messages. Helpers turn a node into a readable path or into a positional XPath for reports.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests
{
    public enum NamespaceReference
    {
        APS,
        XML
    }

	public abstract class XmlCheckBase : ValidationCheck
	{
	    private XmlNamespaceManager _nsManager;
		private string _theRuleStatement = string.Empty;

		protected XmlCheckBase(ValidationContext context) : base(context)
		{ }

		protected XmlNamespaceManager NsManager {
			get {
				// Built once per check and reused. Any prefix used in a check's XPath must be one
				// declared here.
				if (_nsManager == null) {
					XmlNameTable nameTable = new NameTable();
					_nsManager = new XmlNamespaceManager(nameTable);
					// declare default namespaces
					_nsManager.AddNamespace("sa", "http://apstandard.com/ns/1");
					_nsManager.AddNamespace("db", "http://apstandard.com/ns/1/db");
					_nsManager.AddNamespace("php", "http://apstandard.com/ns/1/php");
					_nsManager.AddNamespace("aspnet", "http://apstandard.com/ns/1/aspnet");
					_nsManager.AddNamespace("cgi", "http://apstandard.com/ns/1/cgi");
					_nsManager.AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
					_nsManager.AddNamespace("pvc", "http://apstandard.com/ns/1/pvc");
	                _nsManager.AddNamespace("dsig", "http://www.w3.org/2000/09/xmldsig#");
                    _nsManager.AddNamespace("l", "http://apstandard.com/ns/1/licensing");
                    _nsManager.AddNamespace("perl", "http://apstandard.com/ns/1/perl");
				}
				return _nsManager;
			}

		}

		public virtual string TheRuleStatement {
			get { return _theRuleStatement;  }
			set
			{
				if (value == null) {
					throw new ArgumentNullException();
				}
				_theRuleStatement = value;
			}
		}
		
		/// <summary>
		/// Removes a leading sa: from each step only, so /sa:application/sa:name becomes
		/// /application/name and sa:a[sa:b] becomes a[sa:b].
		/// </summary>
		protected string CutDefaultPrefix(string xPath)
		{
			char[] splitter = { '/' };
			string[] nodes = xPath.Split(splitter);
			
			for(int index=0; index<nodes.Length;index++)
			{
				string node = nodes[index];
				string[] parts = node.Split(new char[]{':'}, 2);
				if( parts.Length > 1 && parts[0].Equals("sa") ) {
					nodes[index] = parts[1];
				}
			}			
			
			return string.Join("/", nodes);
		}
		
		/// <summary>
		/// Quotes a value as an XPath string literal; a value holding both quote marks is joined
		/// with concat().
		/// </summary>
		protected static string XPathLiteral(string value)
		{
			if (value.IndexOf('\'') < 0)
				return "'" + value + "'";
			if (value.IndexOf('"') < 0)
				return "\"" + value + "\"";
			// When both quote kinds appear, each apostrophe becomes its own double-quoted piece,
			// so a'b"c gives concat('a',"'",'b"c').
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}
		
		protected string GetFullPath(XPathNavigator node)
		{
			XPathNavigator navigator = node.Clone();
			string name = navigator.Name;
			// The root's name is empty, so the result starts with a slash, as in
			// /application/name. An attribute appears under its element without an @.
			while(navigator.MoveToParent())
			{
				name = navigator.Name + "/" + name;
			}
			return name;
		}
		
		protected string GetElementXPath(XPathNavigator node)
		{
			XPathNavigator nav = node.Clone();
			if( nav.NodeType == XPathNodeType.Root ) {
				return "/";
			}
			
			if( nav.NodeType != XPathNodeType.Element && 
			    nav.NodeType != XPathNodeType.Attribute )
			{
				return string.Empty;
			}
			
			string name;
			string s = string.Empty;

			// An attribute starts the path as @name, and the walk continues from its owning
			// element.
			if (nav.NodeType == XPathNodeType.Attribute) {
				s = "@" + nav.Name;
				nav.MoveToParent();
			}

			do
			{
				name = nav.Name;
				int i = 1;
									
				// Counting preceding siblings with the same name gives the 1-based position.
				// Moving the clone back through its siblings leaves its parent the same for the
				// next step.
				while(nav.MoveToPrevious()) 
				{
					if(nav.NodeType == XPathNodeType.Element && nav.Name == name)
					{
						i++;
					}
				}					
				
				// The root adds an empty name and no index, which produces the leading slash; the
				// second name element under application yields /application[1]/name[2].
				s = name + (nav.NodeType != XPathNodeType.Root ? string.Format("[{0}]", i) : string.Empty)
				    + (s.Length > 0 ? "/" : string.Empty) + s;

			} while(nav.MoveToParent());

			return s;
		}
	}
}
