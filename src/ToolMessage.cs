using System;
using System.Text;
using System.Xml.Serialization;

namespace Elratix.Aps.Tools
{
	/// <summary>
	/// Base class describes message produced by libaps command line tools.
	/// </summary>
	[Serializable]
	public abstract class ToolMessage
	{
		/// <summary>
		/// Severity is the only field that can change after construction; all others are fixed by
		/// the constructor.
		/// </summary>
		private MessageSeverity _severity;
		private readonly string _text;
		private readonly uint _number;
		private readonly FileDescriptor _file = FileDescriptor.Empty;
		private readonly XPathDescriptor _xpath = XPathDescriptor.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolMessage"/> class.
		/// Messages is of type <see cref="MessageSeverity.Trace"/> by default.
		/// </summary>
		protected ToolMessage(string text)
			: this(text, MessageSeverity.Trace)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolMessage"/> class.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="severity"></param>
		protected ToolMessage(string text, MessageSeverity severity)
			: this(text, severity, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolMessage"/> class.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="severity"></param>
		/// <param name="number"></param>
		protected ToolMessage(string text, MessageSeverity severity, uint number)
			: this(text, severity, number, FileDescriptor.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolMessage"/> class.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="severity"></param>
		/// <param name="number"></param>
		/// <param name="file"></param>
		protected ToolMessage(string text, MessageSeverity severity, uint number, FileDescriptor file)
			: this(text, severity, number, file, XPathDescriptor.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolMessage"/> class.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="severity"></param>
		/// <param name="number"></param>
		/// <param name="file"></param>
		/// <param name="xpath"></param>
		protected ToolMessage(string text, MessageSeverity severity, uint number, FileDescriptor file, XPathDescriptor xpath)
		{
			// Every shorter constructor chains here, passing number 0 and the Empty file and XPath
			// descriptors for what it omits.
			_severity = severity;
			_text = text;
			_number = number;
			_file = file;
			_xpath = xpath;
		}

		/// <summary>
		/// Gets a location of the file where the error message is reported.
		/// </summary>
		[XmlElement("file")]
		public FileDescriptor File
		{
			get { return _file; }
		}

		/// <summary>
		/// Gets a location of the XML node where the error was encountered.
		/// </summary>
		[XmlElement("xpath")]
		public XPathDescriptor XPath
		{
			get { return _xpath; }
		}

		/// <summary>
		/// Gets a readable description of the reported error.
		/// </summary>
		[XmlElement("message")]
		public virtual string Text
		{
			get { return _text; }
		}

		/// <summary>
		/// Gets a number of the reported error.
		/// </summary>
		[XmlElement("id")]
		public uint Number
		{
			get { return _number; }
		}

		/// <summary>
		/// Gets or sets severity level for reported error.
		/// </summary>
		public MessageSeverity Severity
		{
			get { return _severity; }
			set { _severity = value; }
		}

		/// <summary>
		/// Creates a readable representation of a given message.
		/// </summary>
		/// <remarks>
		/// <para>Shortcut for <see cref="ToString(int)"/> with <c>numberOfParts</c> equals to 3.</para>
		/// </remarks>
		public override string ToString()
		{
			return ToString(3);
		}

		/// <summary>
		/// Inserted between severity and number in the formatted text; empty here, so the number
		/// appears without a prefix.
		/// </summary>
		public virtual string ErrorPrefix
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Creates a readable representation of a given message.
		/// </summary>
		/// <param name="numberOfParts">Which fields are used to produce readable presentation of the object.</param>
		public string ToString(int numberOfParts)
		{
			if (numberOfParts  > 3 && numberOfParts < 1)
				throw new ArgumentOutOfRangeException();
			StringBuilder sb = new StringBuilder();
			// Any value other than 1, 2 or 3 reaches no case and yields an empty string.
			switch (numberOfParts)
			{
				case 1:
					return Text;
				case 2:
					// Number 0 marks an unnumbered message, so neither prefix nor number is
					// printed.
					if (Number == 0)
						sb.AppendFormat("{0}: {1}", Severity, Text);
					else 
						sb.AppendFormat("{0} {2}{1:000}: {3}", Severity, Number, ErrorPrefix, Text);
					break;
				case 3:
					// The location is printed only when a file is set. A negative Line drops the
					// parenthesised position, and a negative Column leaves it blank, e.g.
					// "APP-META.xml(12,): ".
					if (!File.Equals(FileDescriptor.Empty))
					{
						sb.Append(File.Name);
						if (File.Line >= 0)
						{
							sb.AppendFormat("({0},{1})", File.Line, (File.Column >= 0) ? File.Column.ToString() : string.Empty);
						}
						sb.Append(": ");
					}
					if (Number == 0)
						sb.AppendFormat("{0}: {1}", Severity, Text);
					else
						sb.AppendFormat("{0} {2}{1:000}: {3}", Severity, Number, ErrorPrefix, Text);
					break;
			}
			return sb.ToString();
		}
	}
}
