/*
 * Holds the two options a validation run uses, the package format version and the validation
 * level, and writes them as XML for the report. The defaults are Unknown and Guess, which
 * ValidationEngine treats as detecting the version and running every level.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Elratix.Aps.Tools.Lint 
{
    [XmlRoot("validation-options")]
    [Serializable]
    public class ValidationSettings : IXmlSerializable
    {
        PackageFormatVersion _formatVersion = PackageFormatVersion.Unknown;
        ValidationLevel _validationLevel = ValidationLevel.Guess;

        #region constructors
        public ValidationSettings ()
        {}

        public ValidationSettings(ValidationLevel validationLevel) :
            this(validationLevel, PackageFormatVersion.Unknown)
        {}

        public ValidationSettings(ValidationLevel validationLevel, PackageFormatVersion formatVersion)
        {
            this._validationLevel = validationLevel;
            this._formatVersion = formatVersion;
        }
        #endregion

        public PackageFormatVersion FormatVersion
        {
            get
            {
                return _formatVersion;
            }
            set
            {
                _formatVersion = value;
            }
        }

        public ValidationLevel ValidationLevel
        {
            get
            {
                return _validationLevel;
            }
            set
            {
                _validationLevel = value;
            }
        }
		#region IXmlSerializable
		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}
		
		/// <summary>
		/// Reading does nothing, so deserializing leaves the defaults or whatever values the object
		/// already had.
		/// </summary>
		void IXmlSerializable.ReadXml (XmlReader reader)
		{
		}
        
        /// <summary>
        /// Writes the ToString text of each option as level and format-version child elements; the
        /// enclosing element is left to the caller.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			writer.WriteElementString("level", this.ValidationLevel.ToString());
			writer.WriteElementString("format-version", this.FormatVersion.ToString());
		}
		#endregion
	}
}
