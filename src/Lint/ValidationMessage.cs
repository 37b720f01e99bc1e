/*
 * Builds the error, warning and info messages the lint checks report, each tagged with the aps
 * prefix. Free-text factories use number 0 and the given text, while numbered factories fetch
 * their text from the validation message resources by severity and number and pass their arguments
 * on in order. Most APP-META checks attach a file descriptor built from XML line info plus an
 * XPath descriptor, while APP-LIST, image and archive messages name their own file or none.
 * Numbers are unique only within a severity: Error 74 and Warn 74 are different messages.
 */
using System;
using System.Xml;
using System.Drawing;
using Elratix.Aps.Tools.Resources;

namespace Elratix.Aps.Tools.Lint
{    
    public class ValidationMessage : ToolMessage 
	{
        #region Fields and props
        const string Error_Prefix = "aps";

        /// <summary>
        /// Returns the same prefix for every validation message, whatever its severity or number.
        /// </summary>
        public override string ErrorPrefix {
            get {
                return Error_Prefix;
            }
        }

        #endregion

        #region Constructors
        public ValidationMessage(string text, MessageSeverity severity, uint number)
            : base(text, severity, number) {
        }

		public ValidationMessage(string text, MessageSeverity severity, uint number, FileDescriptor file)
			: base(text, severity, number, file) {
		}

		public ValidationMessage(string text, MessageSeverity severity, uint number, FileDescriptor file, XPathDescriptor xpath)
			: base(text, severity, number, file, xpath) {
		}
        #endregion

        /// <summary>
        /// Number 0 marks a message whose text is given directly instead of being looked up;
        /// ValidationEngine uses this to log exception messages.
        /// </summary>
        public static ValidationMessage Error(string message) 
        {
            return new ValidationMessage(message, MessageSeverity.Error, 0);
        }

        /// <summary>
        /// The text is expanded with String.Format, so braces in fmt must match args; a call with a
        /// single string binds to the overload above instead.
        /// </summary>
        public static ValidationMessage Error(string fmt, params object[] args)
        {
            return new ValidationMessage(String.Format(fmt, args), MessageSeverity.Error, 0);
        }

        /// <summary>
        /// Same free-text formatting, but tied to a file so the location is reported; used for
        /// exceptions that carry a FileDescriptor.
        /// </summary>
        public static ValidationMessage Error(FileDescriptor file, string fmt, params object[] args)
        {
            return new ValidationMessage(String.Format(fmt, args), MessageSeverity.Error, 0, file);
        }

        /// <summary>
        /// Numbered errors read their text by severity and number, so Error(1) and Warn(1) resolve
        /// to different resource entries.
        /// </summary>
        protected static ValidationMessage Error(uint number, params object[] args) 
        {
            String text = ResManager.ValidationMessages.GetString(MessageSeverity.Error, number, args);
            return new ValidationMessage(text, MessageSeverity.Error, number);
        }

        protected static ValidationMessage Error(uint number, FileDescriptor file,  params object[] args)
        {
            String text = ResManager.ValidationMessages.GetString(MessageSeverity.Error, number, args);
            return new ValidationMessage(text, MessageSeverity.Error, number, file);
        }

		/// <summary>
		/// Adds an XPath descriptor so the message points at the offending node as well as the file
		/// and line.
		/// </summary>
		protected static ValidationMessage Error(uint number, FileDescriptor file, XPathDescriptor xpath, params object[] args)
		{
			String text = ResManager.ValidationMessages.GetString(MessageSeverity.Error, number, args);
			return new ValidationMessage(text, MessageSeverity.Error, number, file, xpath);
		}

		/// <summary>
		/// Free-text warning with number 0, mirroring Error(string).
		/// </summary>
		public static ValidationMessage Warn(string message) 
        {
            return new ValidationMessage(message, MessageSeverity.Warning, 0);
        }

		/// <summary>
		/// Public, unlike the numbered Error factories, so code outside this class can raise
		/// numbered warnings directly.
		/// </summary>
		public static ValidationMessage Warn(uint number, params object[] args) 
        {
            String text = ResManager.ValidationMessages.GetString(MessageSeverity.Warning, number, args);
            return new ValidationMessage(text, MessageSeverity.Warning, number);
        }

		public static ValidationMessage Warn(uint number, FileDescriptor file, params object[] args)
        {
            String text = ResManager.ValidationMessages.GetString(MessageSeverity.Warning, number, args);
            return new ValidationMessage(text, MessageSeverity.Warning, number, file);
        }

		public static ValidationMessage Warn(uint number, FileDescriptor file, XPathDescriptor xpath, params object[] args)
		{
			String text = ResManager.ValidationMessages.GetString(MessageSeverity.Warning, number, args);
			return new ValidationMessage(text, MessageSeverity.Warning, number, file, xpath);
		}

		/// <summary>
		/// Info messages take their text from the same resources, under the Info severity.
		/// </summary>
		protected static ValidationMessage Info(uint number, params object[] args)
		{
			String text = ResManager.ValidationMessages.GetString(MessageSeverity.Info, number, args);
			return new ValidationMessage(text, MessageSeverity.Info, number);
		}

		protected static ValidationMessage Info(uint number, FileDescriptor file, params object[] args)
		{
			String text = ResManager.ValidationMessages.GetString(MessageSeverity.Info, number, args);
			return new ValidationMessage(text, MessageSeverity.Info, number, file);
		}
		#region Messages
		/// <summary>
		/// The literal 1 converts to uint as a constant, so this binds to Error(uint, params
		/// object[]) with no format arguments.
		/// </summary>
		public static ValidationMessage ZipIntegrityBroken()
		{
			return Error(1);
		}
		
		public static ValidationMessage WrongFileExtension()
		{
			return Warn(1);
		}
		#region containers
		/// <summary>
		/// Archive messages carry no file descriptor; the entry name goes in as a format argument,
		/// followed by the reason.
		/// </summary>
		public static ValidationMessage InvalidFileInArchive(String filename, String reason)
		{
			return Error(2, filename, reason);
		}

		public static ValidationMessage InvalidDirectoryInArchive(String directory, String reason)
		{
			return Error(4, directory, reason);
		}

		/// <summary>
		/// Both entry names go in as arguments, first then second, so the text can show the pair
		/// that clashes.
		/// </summary>
		public static ValidationMessage CaseDifferentEtries(String first, String second)
		{
			return Error(3, first, second);
		}
		#endregion
		#region App-Meta
		/// <summary>
		/// Without line info the message points at APP-META.xml as a whole; both strings bind as
		/// format arguments to the FileDescriptor overload.
		/// </summary>
		public static ValidationMessage MissingElement(String elementName, String ruleStatement)
		{
			return Error(20, new FileDescriptor ("APP-META.xml"), elementName, ruleStatement);
		}
		
		/// <summary>
		/// Shares number 20 with the overload above, adding line position and XPath when the reader
		/// supplied them.
		/// </summary>
		public static ValidationMessage MissingElement(String elementName, String ruleStatement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(20, fd, GetXPathDescriptor (xpath), elementName, ruleStatement);
		}

        public static ValidationMessage EmptyElement(String elementName, String ruleStatement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(21, fd, GetXPathDescriptor (xpath), elementName, ruleStatement);
		}

		/// <summary>
		/// Arguments reach the resource lookup as value, element name, then the checker's own error
		/// message.
		/// </summary>
		public static ValidationMessage IncorrectElementValue(String value, 
			String elementName, String errorMessage, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(22, fd, GetXPathDescriptor (xpath), value, elementName, errorMessage);
		}

		public static ValidationMessage FileNotFound(String value, 
			String elementName, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(30, fd, GetXPathDescriptor (xpath), value, elementName);
		}

		/// <summary>
		/// Passes the referenced path, the element, and the path actually present, in that order.
		/// </summary>
		public static ValidationMessage FileDifferInCase(String filePath,
			String elementName, String actualPath, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(31, fd, GetXPathDescriptor (xpath), filePath, elementName, actualPath);
		}

        /// <summary>
        /// Image messages point at the image file itself with no line position; the expected Size
        /// is split into two arguments, so 64 by 64 passes 64 then 64.
        /// </summary>
        public static ValidationMessage WrongImageDimensions(Size expectedSize, String fileName, string xpath)
        {
            return Error(40, new FileDescriptor(fileName), GetXPathDescriptor(xpath), expectedSize.Width, expectedSize.Height);
        }

		public static ValidationMessage WrongImageWidth(int width, String fileName, string xpath)
        {
            return Error(41, new FileDescriptor(fileName), GetXPathDescriptor(xpath), width);
        }

        public static ValidationMessage WrongImageHeight(int height, String fileName, string xpath)
        {
            return Error(42, new FileDescriptor(fileName), GetXPathDescriptor(xpath), height);
        }

		public static ValidationMessage WrongImageFormat(String expectedExtensions, String fileName, string xpath)
        {
            return Error(43, new FileDescriptor(fileName), GetXPathDescriptor(xpath), expectedExtensions);
        }

        /// <summary>
        /// The caller's reason is the only format argument.
        /// </summary>
        public static ValidationMessage InvalidImage(String filename, String reason, string xpath)
        {
            return Error(44, new FileDescriptor(filename), GetXPathDescriptor(xpath), reason);
        }

        /// <summary>
        /// Passes the child entry name, the element and the rule statement, in that order.
        /// </summary>
        public static ValidationMessage NoChangeLogEntries(String childEntryName, String elementName, String statement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(50, fd, GetXPathDescriptor(xpath), childEntryName, elementName, statement);
		}

		public static ValidationMessage NoChangeLogForCurrentRelease(String statement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(51, fd, GetXPathDescriptor(xpath), statement);
		}

        #region Attributes
        /// <summary>
        /// Attribute messages use Error numbers 23, 24 and 28, in between the element numbers, so a
        /// new number must be checked against every existing one of the same severity.
        /// </summary>
        public static ValidationMessage MissingAttribute(String attributeName, String elementName, String statement, IXmlLineInfo lineInfo, string xpath)
        {
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(23, fd, GetXPathDescriptor(xpath), attributeName, elementName, statement);
        }
        
		public static ValidationMessage EmptyAttribute(String attributeName, String elementName, String statement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(24, fd, GetXPathDescriptor(xpath), attributeName, elementName, statement);
		}

		public static ValidationMessage InvalidAttributeValue(String attributeName, String elementName, String statement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(28, fd, GetXPathDescriptor(xpath), attributeName, elementName, statement);
		}

        #endregion
        #endregion
		/// <summary>
		/// Only the element name is formatted in; the location comes from the line info and XPath.
		/// </summary>
		public static ValidationMessage DuplicatedDeclaration(String elementName, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(25, fd, GetXPathDescriptor(xpath), elementName);
		}

		/// <summary>
		/// Raised as a warning, passing the old node name and then its replacement.
		/// </summary>
		public static ValidationMessage ObsoleteElement(String oldNode, String newNode, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Warn(10, fd, GetXPathDescriptor(xpath), oldNode, newNode);
		}

		/// <summary>
		/// No file or line is attached; only the rule statement is formatted in.
		/// </summary>
		public static ValidationMessage MissingLicense(String statement)
		{
			return Warn(20, statement);
		}

		/// <summary>
		/// The category text is the only argument.
		/// </summary>
		public static ValidationMessage CategoryIsNotDefined(String text, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(60, fd, GetXPathDescriptor(xpath), text);
		}

		/// <summary>
		/// Same argument order as TextTooShort, element name then rule statement, but under Error
		/// 26 instead of 27.
		/// </summary>
		public static ValidationMessage TextTooLong(String elementName, String statement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(26, fd, GetXPathDescriptor(xpath), elementName, statement);
		}
		
		public static ValidationMessage TextTooShort(String elementName, String statement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(27, fd, GetXPathDescriptor(xpath), elementName, statement);
		}
		
		/// <summary>
		/// Warning 30 with the offending text and the rule statement as arguments.
		/// </summary>
		public static ValidationMessage LineFeedCharsDetected(string s, String statement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Warn(30, fd, GetXPathDescriptor(xpath), s, statement);
		}
		
		public static ValidationMessage MissedLanguageNeutralElement(String elementName, String statement, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(29, fd, GetXPathDescriptor(xpath), elementName, statement);
		}

        #region WEB
        /// <summary>
        /// URL mapping messages use Error numbers in the 70s plus Warn 73 and 74; here the
        /// directory comes before the URL in the arguments.
        /// </summary>
        public static ValidationMessage NoDirectoryMatchingMappingUrl(string directory, string url, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(71, fd, GetXPathDescriptor(xpath), directory, url);
		}

		public static ValidationMessage NoDirectoryMatchingMappingPath(string path, IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(70, fd, GetXPathDescriptor(xpath), path);
		}

        /// <summary>
        /// Takes no format arguments; the warning's location comes only from line info and XPath.
        /// </summary>
        public static ValidationMessage MultipleTopLevelMappings(IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Warn(73, fd, GetXPathDescriptor(xpath));
		}

        public static ValidationMessage TopLevelMappingNoUrl(IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(74, fd, GetXPathDescriptor(xpath));
		}

        /// <summary>
        /// Unlike most factories here, the extra argument follows lineInfo and xpath, but it still
        /// ends up as the only format argument.
        /// </summary>
        public static ValidationMessage TopLevelMappingInvalidUrl(IXmlLineInfo lineInfo, string xpath, string url)
        {
            FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
            return Error(75, fd, GetXPathDescriptor(xpath), url);
        }

        public static ValidationMessage TopLevelMappingNoRealPath(IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(76, fd, GetXPathDescriptor(xpath));
		}

		public static ValidationMessage InvalidMappingPath(IXmlLineInfo lineInfo, string xpath, string path)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(72, fd, GetXPathDescriptor (xpath), path);
		}

        /// <summary>
        /// Both paths bind as format arguments to Error(uint, params object[]), so this message has
        /// no file or line.
        /// </summary>
        public static ValidationMessage  NestedUrlOnSameLevel(string path1, string path2)
		{
			return Error(77, path1, path2);
		}

        public static ValidationMessage  SiteRootMappingWithDefaultPrefix(IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Warn( 74, fd, GetXPathDescriptor (xpath));
		}
        #endregion

        /// <summary>
        /// The count is boxed as an int argument, so the text can show how many services were
        /// found.
        /// </summary>
        public static ValidationMessage UnidentifiedServiceNotSingle(IXmlLineInfo lineInfo, string xpath, int numOfServices)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(81, fd, GetXPathDescriptor(xpath), numOfServices);
		}

        public static ValidationMessage DuplicateService(IXmlLineInfo lineInfo, string xpath, string name)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(82, fd, GetXPathDescriptor(xpath), name);
		}

		#region Settings
		/// <summary>
		/// Settings messages use Error numbers 91 to 97, while Warn 91 below is a separate entry.
		/// </summary>
		public static ValidationMessage InvalidTypeOfSettingWithValueReference(IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(91, fd, GetXPathDescriptor(xpath));
		}

        public static ValidationMessage InvalidSettingDefaultValue(IXmlLineInfo lineInfo, string xpath, string settingId, string value)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(92, fd, GetXPathDescriptor(xpath), settingId, value);
		}

        /// <summary>
        /// Arguments are the setting id, its type, then the rejected value.
        /// </summary>
        public static ValidationMessage InvalidSettingAttributeValue(IXmlLineInfo lineInfo, string xpath, 
			string settingId, string settingType, string value)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(93, fd, GetXPathDescriptor(xpath), settingId, settingType, value);
		}

        public static ValidationMessage SettingDefaultValueOutOfRange(IXmlLineInfo lineInfo, string xpath, string settingId, string value)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(94, fd, GetXPathDescriptor(xpath), settingId, value);
		}

        public static ValidationMessage HiddenSettingWithoutDefaultValue(IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
            return Warn(91, fd, GetXPathDescriptor(xpath));
		}

		public static ValidationMessage SelfReferenceSetting(IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(95, fd, GetXPathDescriptor(xpath));
		}

		/// <summary>
		/// Only the referenced id is formatted in; the referring setting is located by line info
		/// and XPath.
		/// </summary>
		public static ValidationMessage SettingReferenceUndefinedSetting(IXmlLineInfo lineInfo,
			string xpath, string refSettingId)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(96, fd, GetXPathDescriptor(xpath), refSettingId);
		}

        public static ValidationMessage NoDefaultValueForMandatorySetting(IXmlLineInfo lineInfo, string xpath, string settingId)
        {
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(97, fd, GetXPathDescriptor(xpath), settingId);
        }
		#endregion
		
		#region APP-LIST
		/// <summary>
		/// Only the file name is passed, so the message has no location, unlike the APP-LIST
		/// factories below.
		/// </summary>
		public static ValidationMessage NoEntryForFileInAppList(string filename) 
		{
			return Error(100, filename);
		}
		
		/// <summary>
		/// Builds the descriptor directly against APP-LIST.xml, without the null and zero checks of
		/// GetFileDescriptorFromLineInfo, so lineInfo must not be null.
		/// </summary>
		public static ValidationMessage MultipleEntriesForFileInAppList(IXmlLineInfo lineInfo, string filename, string xpath) 
		{
			FileDescriptor fd = new FileDescriptor ("APP-LIST.xml", lineInfo.LineNumber, lineInfo.LinePosition);
			return Error(101, fd, GetXPathDescriptor(xpath), filename);
		}

		public static ValidationMessage UnmatchedFileSizeInAppList(IXmlLineInfo lineInfo, String filename, string xpath)
		{
			FileDescriptor fd = new FileDescriptor("APP-LIST.xml", lineInfo.LineNumber, lineInfo.LinePosition);
			return Error(102, fd, GetXPathDescriptor (xpath), filename);			
		}

		/// <summary>
		/// Same direct APP-LIST.xml descriptor as above, so lineInfo is required here too.
		/// </summary>
		public static ValidationMessage UnmatchedFileHashInAppList(IXmlLineInfo lineInfo, String filename, string xpath)
		{
			FileDescriptor fd = new FileDescriptor("APP-LIST.xml", lineInfo.LineNumber, lineInfo.LinePosition);
			return Error(103, fd, GetXPathDescriptor (xpath), filename);			
		}
		
		/// <summary>
		/// Signature messages take no arguments and no location; their whole text comes from the
		/// resource entry.
		/// </summary>
		public static ValidationMessage NoSignatureInAppList() 
		{
			return Error(104);
		}
		
		public static ValidationMessage FailedToExtractCertificate()
		{
			return Error(105);
		}
		
		public static ValidationMessage SignatureValidationFails()
		{
			return Error(106);
		}
		#endregion
		
		#region License
        /// <summary>
        /// The duplicated license id is the only format argument.
        /// </summary>
        public static ValidationMessage DuplicateLicenseFound(IXmlLineInfo lineInfo, string xpath, string licenseId)
        {
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(110, fd, GetXPathDescriptor (xpath), licenseId);
        }
        
		public static ValidationMessage NoCommercialEULADeclared(IXmlLineInfo lineInfo, string xpath)
		{
			FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
			return Error(111, fd, GetXPathDescriptor (xpath));
		}
		#endregion
		
		#region Package id
		/// <summary>
		/// No arguments; the location alone identifies the value.
		/// </summary>
		public static ValidationMessage MalformedPackageId(IXmlLineInfo lineInfo, string xpath)
        {
            FileDescriptor fd = GetFileDescriptorFromLineInfo(lineInfo);
            return Error(112, fd, GetXPathDescriptor(xpath));
        }
        #endregion
		#region Scripts
		/// <summary>
		/// Script messages take neither a file nor arguments.
		/// </summary>
		public static ValidationMessage NoBackupScriptDefined()
		{
			return Error(83);
		}

		public static ValidationMessage NoResourceScriptDefined()
		{
			return Error(84);
		}
        #endregion
		#endregion	
		
		private static FileDescriptor GetFileDescriptorFromLineInfo(IXmlLineInfo lineInfo)
		{
			FileDescriptor fd;
			
			if ((lineInfo == null) || (lineInfo.LineNumber == 0))
				fd = new FileDescriptor ("APP-META.xml");
			else
				fd = new FileDescriptor ("APP-META.xml", lineInfo.LineNumber, lineInfo.LinePosition);		
			return fd;
		}

		/// <summary>
		/// Wraps the XPath string as given, without checking it here.
		/// </summary>
		private static XPathDescriptor GetXPathDescriptor(string xpath)
		{
			return new XPathDescriptor (xpath);
		}
    }
}
