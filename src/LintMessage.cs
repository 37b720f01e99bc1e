/*
 * Defines the lint tool's messages on top of ToolMessage and adds the "lint" error prefix.
 * Numbered messages take their text from the lint message resources, found by severity and number
 * and given the call's arguments. Error(string) and Trace(string) wrap free text and keep number
 * 0. The named members tie argument problems to message numbers 1 to 5.
 */
using Elratix.Aps.Tools.Resources;

namespace Elratix.Aps.Tools
{
	/// <summary>
	/// Represents message raieded by libaps Lint.
	/// </summary>
	internal class LintMessage : ToolMessage
	{
		/// <summary>
		/// ToolMessage.ToString puts this prefix before the three-digit number, as in "Error
		/// lint003: text".
		/// </summary>
		private const string Error_Prefix = "lint";

		#region constructors
		public LintMessage(string text)
			: base(text)
		{
		}
		public LintMessage(string text, MessageSeverity severity)
			: base(text, severity)
		{
		}
		public LintMessage(string text, MessageSeverity severity, uint number)
			: base(text, severity, number)
		{
		}
		public LintMessage(string text, MessageSeverity severity, uint number, FileDescriptor file)
			: base(text, severity, number, file) 
		{ }
		#endregion

		public override string ErrorPrefix
		{
			get { return Error_Prefix; }
		}

		protected static LintMessage Error(uint number, params object[] args)
		{
			// The resource lookup receives the severity, the number and the arguments, so the text
			// depends on all three.
			string text = ResManager.LintMessages.GetString(MessageSeverity.Error, number, args);
			return new LintMessage(text, MessageSeverity.Error, number);
		}
		public static LintMessage Error(string message)
		{
			// Free-text messages carry number 0, so ToString prints them without prefix or number.
			return new LintMessage(message, MessageSeverity.Error);
		}
		protected static LintMessage Warn(uint number, params object[] args)
		{
			string text = ResManager.LintMessages.GetString(MessageSeverity.Warning, number, args);
			return new LintMessage(text, MessageSeverity.Warning, number);
		}
		protected static LintMessage Info(uint number, params object[] args)
		{
			string text = ResManager.LintMessages.GetString(MessageSeverity.Info, number, args);
			return new LintMessage(text, MessageSeverity.Info, number);
		}
		public static LintMessage Trace(string message)
		{
			return new LintMessage(message, MessageSeverity.Trace);
		}

		public static ToolMessage MissingPackageArgument
		{
			// Each read builds a new message, so callers get separate instances whose Severity can
			// change independently.
			get { return Error(1); }
		}

		public static LintMessage InvalidArgument
		{
			get { return Error(2); }
		}

		public static LintMessage InvalidLevelOptionValue(string value, string validValues)
		{
			// The bad value and the list of valid values go, in that order, to the resource text
			// for message 3.
			return Error(3, value, validValues);
		}

		public static LintMessage MissingMetaFileArgument
		{
			get { return Error(4); }
		}

		public static LintMessage MetaFileNotFound(string fileName)
		{
			return Error(5, fileName);
		}
	}
}
