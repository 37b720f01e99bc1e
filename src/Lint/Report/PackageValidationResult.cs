/*
 * Writes the per-level outcome of a validation run as XML, taken from the logging events collected
 * by a LintAppender. WriteXml visits each ValidationLevel except Guess. For each level,
 * WriteLevelStatus writes a validation element with a pass or fail status and one message element
 * per ValidationMessage logged at that level. Reading is not supported.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;

using log4net.Core;

namespace Elratix.Aps.Tools.Lint.Report
{
	/// <summary>
	/// Text report
	/// </summary>
	[XmlRoot("validaion-result")]
	internal class PackageValidationResult : IXmlSerializable
	{
		private readonly LintAppender _appender;
		
		public PackageValidationResult(LintAppender appender)
		{
			_appender = appender;
		}
		
		#region IXmlSerializable members
		
		public XmlSchema GetSchema()
		{
			return null;
		}
		
		public void ReadXml(XmlReader reader)
		{
			throw new NotSupportedException();
		}
		
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("validation-result");
			
			// Enum.GetValues returns the levels in ascending value order, which fixes the order of
			// the validation elements.
			foreach(ValidationLevel level in Enum.GetValues(typeof(ValidationLevel)))
			{
				if( level == ValidationLevel.Guess)
					continue;
				WriteLevelStatus(writer, level);	
			}

			writer.WriteEndElement();
		}
		
		private void WriteLevelStatus(XmlWriter writer, ValidationLevel level)
		{
			ICollection<LoggingEvent> events = _appender.AllByLevel(level);

			writer.WriteStartElement("validation");

			writer.WriteAttributeString("level", level.ToString());
			// The status counts every event at the level, including events whose message object is
			// not a ValidationMessage. Those events fail the level but are not written below.
			writer.WriteAttributeString("status", (events.Count == 0)
			                            ? ValidationStatus.Passed.ToString()
			                            : ValidationStatus.Failed.ToString());
			
			foreach(LoggingEvent ev in events)
			{
				ValidationMessage msg = ev.MessageObject as ValidationMessage;
				if(msg != null) {
					WriteMessage(writer, msg);
				}
			}
			
			writer.WriteEndElement();
		}
		
		private void WriteMessage(XmlWriter writer, ValidationMessage message)
		{
			writer.WriteStartElement("message");
			
			// The number is zero-padded to three digits, so 7 is written as 007.
			writer.WriteElementString("id", message.Number.ToString("000"));
			
			if(!message.File.Equals(FileDescriptor.Empty))
			{
				writer.WriteStartElement("file");
				writer.WriteAttributeString("name", message.File.Name);
				// A negative line or column is left out of the file element.
				if(message.File.Line >= 0) {
					writer.WriteAttributeString("line", message.File.Line.ToString());
				}
				if(message.File.Column >= 0) {
					writer.WriteAttributeString("column", message.File.Column.ToString());
				}
				writer.WriteEndElement();
			}
			
			if(!message.XPath.Equals(XPathDescriptor.Empty)) {
				writer.WriteElementString("xpath", message.XPath.ToString());
			}
			
			writer.WriteElementString("text", message.Text);
			writer.WriteElementString("severity", message.Severity.ToString());

			writer.WriteEndElement();
		}
		#endregion		
	}
}
