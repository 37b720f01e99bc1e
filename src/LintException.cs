/*
 * Exception for lint failures that derives from ApplicationException. It has message,
 * inner-exception and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Elratix.Aps.Tools
{
	public class LintException : ApplicationException
	{
		public LintException(SerializationInfo info, StreamingContext context) : base(info, context) {}

		public LintException(string message, Exception innerException) : base(message, innerException) { }

		public LintException(string message) : base(message) { }
	}
}
