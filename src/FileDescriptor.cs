/*
 * Holds an immutable source location made of a name plus an optional line and column, where -1
 * marks a missing position. The read-only properties are exposed as XML attributes, and ToString
 * renders the location for messages.
 */
using System;
using System.Xml.Serialization;

namespace Elratix.Aps.Tools
{
	[Serializable]
	public struct FileDescriptor
	{
		public static readonly FileDescriptor Empty = new FileDescriptor(string.Empty);
		/// <summary>
		/// Null is rejected only in this overload. The three-argument constructor stores whatever
		/// name it is given.
		/// </summary>
		public FileDescriptor(string name) : this(name, -1, -1)
		{
            if(name == null)
                 {
                    throw new ArgumentNullException();
                 }
		}

		public FileDescriptor(string name, int line, int column)
		{
			this.name = name;
			this.line = line;
			this.column = column;
		}

		[XmlAttribute("name")]
		public string Name
		{
			get
			{
				return name;
			}
		}


		[XmlAttribute("line")]
		public int Line
		{
			get
			{
				return line;
			}
		}

		[XmlAttribute("column")]
		public int Column
		{
			get
			{
				return column;
			}
		}

		public override string ToString()
		{
			// Default struct equality compares all three fields, so any descriptor with an empty
			// name and -1 line and column prints as empty.
			if (this.Equals(Empty))
				return string.Empty;

			if (this.line == -1 && this.column == -1)
				return this.name;

			if (this.column == -1)
				return string.Format("{0}({1},)", this.name, this.line);

			return string.Format("{0}({1}, {2})", this.name, this.line, this.column);
		}

		private readonly int column;

		private readonly int line;
		private readonly string name;
	}
}
