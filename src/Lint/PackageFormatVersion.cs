using System;

namespace Elratix.Aps.Tools.Lint
{
	/// <summary>
	/// Version of the package data format.
	/// </summary>
	public class PackageFormatVersion
	{
		private readonly Version _value;

		/// <summary>
		/// Initializes a new instance of the <see cref="PackageFormatVersion"/> class.
		/// </summary>
		/// <param name="major">Package format version major part.</param>
		/// <param name="minor">Package format version minor part.</param>
		public PackageFormatVersion(uint major, uint minor)
		{
			// Casting to int means values above int.MaxValue turn negative, which Version rejects.
			_value = new Version((int) major, (int) minor);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PackageFormatVersion"/> class.
		/// </summary>
		/// <param name="value">Package format version.</param>
		public PackageFormatVersion(Version value)
		{
			_value = value;
		}

		/// <summary>
		/// Parses a specified version string and creates PackageFormatVersion structure.
		/// </summary>
		/// <param name="value">Version string in format NN.NN where N is a decimal digit (e.g. 1.0, 1.12, 3.1, 5.2).</param>
		/// <returns>Package format version.</returns>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="ArgumentException">Value contains an invalid version string.</exception>
		/// <exception cref="LintException">Value contains an unsupported version.</exception>
		public static PackageFormatVersion Parse(string value)
		{
			if (string.IsNullOrEmpty(value))
				throw new ArgumentNullException();
			Version version;
			try
			{
				// Version needs two to four numeric parts: "1" raises ArgumentException and "1.x"
				// raises FormatException, and both are rethrown as ArgumentException.
				version = new Version(value);
			}
			catch (FormatException e)
			{
				throw new ArgumentException("Incorret version string format. Expected format: NN.NN", e);
			}
			catch (ArgumentException e)
			{
				throw new ArgumentException("Incorret version string format. Expected format: NN.NN", e);
			}
			// Only exactly 1.0 and 1.1 are accepted. "1.0.0" does not equal v1_0, so it and 1.2
			// raise LintException.
			if (version.Equals(v1_0.Value) || version.Equals(v1_1.Value))
				return new PackageFormatVersion(version);
			throw new LintException("Unsupported package format version.");
		}

		/// <summary>
		/// Gets a value.
		/// </summary>
		public Version Value
		{
			get { return _value; }
		}

		public override bool Equals(object obj)
		{
			PackageFormatVersion version = obj as PackageFormatVersion;
			if (version == null)
				return false;
			// Equality compares the wrapped Version, so separately built instances equal the
			// predefined constants.
			return _value.Equals(version.Value);
		}

		public override string ToString()
		{
			// Unknown is 0.0 and is printed by name rather than as "0.0".
			if (Equals(Unknown))
				return "Unknown";
			// Prints two parts, e.g. "1.1".
			return _value.ToString(2);
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		/// <summary>
		/// Special value that representes package format version is unknown.
		/// </summary>
		public static readonly PackageFormatVersion Unknown = new PackageFormatVersion(new Version(0, 0));
		/// <summary>
		/// Predefined constant for APS Standard version 1.0.
		/// </summary>
		public static readonly PackageFormatVersion v1_0 = new PackageFormatVersion(new Version(1,0));
		/// <summary>
		/// Predefined constant for APS Standard version 1.1.
		/// </summary>
		public static readonly PackageFormatVersion v1_1 = new PackageFormatVersion(new Version(1, 1));
		/// <summary>
		/// Predefined constant for APS Standard version 1.2.
		/// </summary>
		public static readonly PackageFormatVersion v1_2 = new PackageFormatVersion(new Version(1, 2));
	}
}
