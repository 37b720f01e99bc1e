/*
 * Validates a package metadata file against XML schemas embedded as manifest resources in the
 * executing assembly. Run first requires the target file to exist. It then loads each resource
 * whose name starts with a prefix built from the namespace, format version and schema folder, and
 * reads the whole file through a validating reader. Validation events are logged as they arrive
 * and errors are counted; any counted error ends the run with a ValidationException, while broken
 * XML or undecodable bytes raise one at once.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

namespace Elratix.Aps.Tools.Lint.Tests
{
    public class SchemaCheck : ValidationCheck
    {
        /// <summary>
        /// Number of error-severity events seen by ValidationHandler; Run compares it with zero
        /// after the document has been read.
        /// </summary>
        private int _validationErrors;
        private readonly string _targetFilePath;
        private readonly string _schemasPostfix;
        /// <summary>
        /// Starts as "v" and the constructor appends the format version.
        /// </summary>
        private readonly string _schemaVersion = "v";

        public SchemaCheck(ValidationContext context, PackageFormatVersion formatVersion)
            : base(context)
        {
            // Dots become underscores so the version can be part of a resource name; for example,
            // a version whose text is 1.2 gives v1_2.
            _schemaVersion += formatVersion.ToString().Replace('.', '_');
            _schemasPostfix = "Schemas";
            _targetFilePath = "APP-META.xml";
        }

        /// <summary>
        /// Chains to the first constructor for the version suffix, then replaces its default file
        /// path and schema folder.
        /// </summary>
        public SchemaCheck(ValidationContext context, PackageFormatVersion formatVersion, string targetFilePath, string schemasDir)
            : this(context, formatVersion)
        {
            _schemasPostfix = schemasDir;
            _targetFilePath = targetFilePath;
        }

        public override void Run()
        {
            CheckTargetFileEntryExists(_targetFilePath);

            // With a version text of 1.2 and the default folder this yields
            // "<namespace>.v1_2.Schemas", and every resource name starting with it is loaded.
            string validationSchemaResourcesPrefix =
                string.Format("{0}.{1}.{2}", GetType().Namespace, _schemaVersion, _schemasPostfix);

            /* XML Schema validation configuration
             * 
             * For details on these parameters see 
             * (topic: The XML Validating Reader)
             * http://msdn2.microsoft.com/en-us/library/sf0df423(vs.80).aspx            
             */
            Assembly assembly = Assembly.GetExecutingAssembly();
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            foreach (String schemaResource in assembly.GetManifestResourceNames())
            {
                //Take only those schemas that match resources prefix
                if (schemaResource.StartsWith(validationSchemaResourcesPrefix))    
                {
                    try
                    {
                        schemaSet.Add(LoadSchema(schemaResource, assembly));
                        Log.DebugFormat("Schema {0} loaded OK.", schemaResource);
                    }
                    catch (XmlSchemaException e)
                    {
                        // Cuts off the prefix and the dot after it, so the message names only the
                        // remaining part of the resource name.
                        string schemaName = schemaResource.Substring(validationSchemaResourcesPrefix.Length + 1);
                        throw new LintException(String.Format("Could not load {0} schema", schemaName), e);
                    }
                }
            }

            Log.Debug("Run XML Schema check...");
            ValidateDocumentUsingReader(schemaSet);

            if (_validationErrors > 0)
            {
                throw new ValidationException("Schema validation failed.", new FileDescriptor(_targetFilePath));
            }
            Log.Debug("XML Schema check passed.");
        }

		private void CheckTargetFileEntryExists(string targetFile)
		{
			if (!Context.Storage.IsFileExists(targetFile))
			{
				throw new ValidationException(string.Format("Package does not contain {0} file", targetFile));
			}
		}
      
        private void ValidateDocumentUsingReader(XmlSchemaSet schemaSet)
        {
            try
            {
                using (Stream input = Context.Storage.GetFileInputStream(_targetFilePath))
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.Schemas = schemaSet;
                    readerSettings.ValidationType = ValidationType.Schema;
                    readerSettings.ValidationEventHandler += ValidationHandler;

                    using (XmlReader reader = XmlReader.Create(input, readerSettings))
                    {
                        // Reading every node to the end is what triggers validation; the nodes
                        // themselves are not used.
                        while (reader.Read())
                        { }
                    }
                }
            }
		    catch (DecoderFallbackException e)
			{
				// This problem is a problem with document content, but it can not be placed with other content-specific tests
				// because it appeared after a validation pipe has been already created. So, we simply catch it here.
				throw new ValidationException("Failed to decode content of " + _targetFilePath + ". " + e.Message, e);
			}
            catch (XmlException e)
            {
                // The line and column of the parse error go into the descriptor so the report
                // points at the broken spot.
                throw new ValidationException(_targetFilePath + " XML structure is broken. " + e.Message, 
                    new FileDescriptor(_targetFilePath, e.LineNumber, e.LinePosition), e);
            }
        }

        /// <summary>
        /// Every event, warning or error, is logged at error severity with its position, but only
        /// errors raise the count that fails the run.
        /// </summary>
        private void ValidationHandler (object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Error)
            {
                _validationErrors++;
            }
            FileDescriptor fileDescriptor =
                new FileDescriptor(_targetFilePath, e.Exception.LineNumber, e.Exception.LinePosition);
            Log.Error(new ValidationMessage(e.Message, MessageSeverity.Error, 10, fileDescriptor));
        }

        private XmlSchema LoadSchema (string name, Assembly assembly)
        {
            using (Stream xsdStream = assembly.GetManifestResourceStream(name))
            {
                // With no handler passed, a schema that fails to read throws XmlSchemaException,
                // which Run turns into a LintException.
                return XmlSchema.Read(xsdStream, null);
            }
        }
    }
}
