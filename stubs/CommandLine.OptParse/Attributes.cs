// Stand-in for the CSharpOptParse library (namespace CommandLine.OptParse): the option attributes
// and enums that RunSettings and Program use.
using System;

namespace CommandLine.OptParse
{
	public enum OptValType
	{
		Flag,
		ValueOpt
	}

	public enum OptStyle
	{
		Unix
	}

	public enum DupOptHandleType
	{
		Error
	}

	public enum UnixShortOption
	{
		CollapseShort
	}

	public enum UnknownOptHandleType
	{
		NoAction
	}

	/// <summary>
	/// Marks a property as a command-line option.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class OptDefAttribute : Attribute
	{
		private readonly OptValType _valueType;

		public OptDefAttribute(OptValType valueType)
		{
			_valueType = valueType;
		}

		public OptValType ValueType
		{
			get { return _valueType; }
		}
	}

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class ShortOptionNameAttribute : Attribute
	{
		private readonly char _name;

		public ShortOptionNameAttribute(char name)
		{
			_name = name;
		}

		public char Name
		{
			get { return _name; }
		}
	}

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class LongOptionNameAttribute : Attribute
	{
		private readonly string _name;

		public LongOptionNameAttribute(string name)
		{
			_name = name;
		}

		public string Name
		{
			get { return _name; }
		}
	}

	/// <summary>
	/// When true the property name, in lower case, is a long option name as well.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class UseNameAsLongOptionAttribute : Attribute
	{
		private readonly bool _useName;

		public UseNameAsLongOptionAttribute(bool useName)
		{
			_useName = useName;
		}

		public bool UseName
		{
			get { return _useName; }
		}
	}
}
