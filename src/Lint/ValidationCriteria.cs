/*
 * Describes one certification criterion by name, title and level, plus a result that can be
 * changed and starts as Success. Equals and GetHashCode use only the name, which matches the
 * name-keyed results table in ValidationContext. The criterion is serialized through
 * IXmlSerializable as name, title, level and status attributes.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Elratix.Aps.Tools.Lint
{
	[XmlRoot("criteria")]
	public class ValidationCriteria : IXmlSerializable
	{
		public enum ValidationResult
		{
			Error,
			Success,
			None
		}

		private readonly string _criteriaName;
		private readonly string _criteriaTitle;
		private readonly ValidationLevel _validationLevel;
		private ValidationResult _validationResult;

		/// <summary>
		/// The parameterless form gives an empty name and title at Basic level.
		/// </summary>
		public ValidationCriteria() : this("", "", ValidationLevel.Basic) {}

		public ValidationCriteria(string name, string title) : this(name, title, ValidationLevel.Basic) { }

		public ValidationCriteria(string criteriaName, string criteriaTitle, ValidationLevel validationLevel)
		{
			this._criteriaName = criteriaName;
			this._criteriaTitle = criteriaTitle;
			this._validationLevel = validationLevel;
			// Every criteria starts as Success, not None, so one whose Result is never changed
			// reports Passed.
			this._validationResult = ValidationResult.Success;
		}

		/// <summary>
		/// The copy takes name, title and level but not Result, so it starts again at Success.
		/// </summary>
		public ValidationCriteria(ValidationCriteria criteria) : this(criteria.Name, criteria.Title, criteria.Level) { }

        public ValidationResult Result
        {
			set { _validationResult = value; }
			get { return _validationResult; }
		}

	    [XmlAttribute("level")]
		public ValidationLevel Level
		{
			get { return this._validationLevel; }
		}

        [XmlAttribute("status")]
        public string ResultString
        {
			get
			{
                string result;
                // Example: Error gives "Failed", Success gives "Passed", and None or any other
                // value gives "Not checked".
                switch (_validationResult)
				{
                    case ValidationResult.Error:
			            result = "Failed";
			            break;
		            case ValidationResult.Success:
			            result = "Passed";
			            break;
		            default:
			            result = "Not checked";
			            break;
                }
                return result;
			}
		}

        [XmlAttribute("name")]
        public string Name
		{
			get { return _criteriaName; }
		}

        [XmlAttribute("title")]
        public string Title
		{
			get { return _criteriaTitle; }
		}

		public override int GetHashCode()
		{
			return this._criteriaName.GetHashCode();
		}

        /// <summary>
        /// Compares names only, so two criteria with the same name but different levels or results
        /// are equal.
        /// </summary>
        public override bool Equals(Object obj)
		{
			return _criteriaName.Equals(((ValidationCriteria)obj).Name);
		}


		#region IXmlSerializable Members


		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			throw new NotImplementedException();
		}

		public void WriteXml(XmlWriter writer)
		{
			string validationLevel;

			// Writes the level as a fixed word, and any value outside the three listed becomes
			// "None".
			switch (Level)
			{
				case ValidationLevel.Basic:
					validationLevel = "Basic";
					break;
				case ValidationLevel.Silver:
					validationLevel = "Silver";
					break;
				case ValidationLevel.Gold:
					validationLevel = "Gold";
					break;
				default:
					validationLevel = "None";
					break;
			}

		    // The attributes are written in the order name, title, level, status.
		    writer.WriteAttributeString("name", Name);
		    writer.WriteAttributeString("title", Title);
		    writer.WriteAttributeString("level", validationLevel);
		    writer.WriteAttributeString("status", ResultString);
		}


		#endregion
	}
}
