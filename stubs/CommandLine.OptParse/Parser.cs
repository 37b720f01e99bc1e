// Stand-in for the CSharpOptParse library (namespace CommandLine.OptParse): builds the options
// from a settings object's attributed properties and parses Unix-style arguments into it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace CommandLine.OptParse
{
	/// <summary>
	/// One option, read from the attributes of a property that carries OptDef.
	/// </summary>
	public class OptionDefinition
	{
		private readonly PropertyInfo _property;
		private readonly OptValType _valueType;
		private readonly List<char> _shortNames = new List<char>();
		private readonly List<string> _longNames = new List<string>();
		private readonly string _description;
		private readonly object _defaultValue;

		internal OptionDefinition(PropertyInfo property)
		{
			_property = property;
			_valueType = ((OptDefAttribute) property.GetCustomAttributes(typeof (OptDefAttribute), true)[0]).ValueType;
			foreach (ShortOptionNameAttribute name in property.GetCustomAttributes(typeof (ShortOptionNameAttribute), true))
				_shortNames.Add(name.Name);
			object[] useName = property.GetCustomAttributes(typeof (UseNameAsLongOptionAttribute), true);
			if (useName.Length == 0 || ((UseNameAsLongOptionAttribute) useName[0]).UseName)
				_longNames.Add(property.Name.ToLowerInvariant());
			foreach (LongOptionNameAttribute name in property.GetCustomAttributes(typeof (LongOptionNameAttribute), true))
				_longNames.Add(name.Name);
			object[] description = property.GetCustomAttributes(typeof (DescriptionAttribute), true);
			if (description.Length > 0)
				_description = ((DescriptionAttribute) description[0]).Description;
			object[] defaultValue = property.GetCustomAttributes(typeof (DefaultValueAttribute), true);
			if (defaultValue.Length > 0)
				_defaultValue = ((DefaultValueAttribute) defaultValue[0]).Value;
		}

		public PropertyInfo Property
		{
			get { return _property; }
		}

		public OptValType ValueType
		{
			get { return _valueType; }
		}

		public IList<char> ShortNames
		{
			get { return _shortNames; }
		}

		public IList<string> LongNames
		{
			get { return _longNames; }
		}

		public string Description
		{
			get { return _description; }
		}

		public object DefaultValue
		{
			get { return _defaultValue; }
		}
	}

	/// <summary>
	/// Holds option definitions for a usage listing.
	/// </summary>
	public interface IOptionContainer
	{
		OptionDefinition[] GetOptions();
	}

	public class OptionWarningEventArgs : EventArgs
	{
		private readonly string _warningMessage;

		public OptionWarningEventArgs(string warningMessage)
		{
			_warningMessage = warningMessage;
		}

		public string WarningMessage
		{
			get { return _warningMessage; }
		}
	}

	public delegate void OptionWarningEventHandler(Parser sender, OptionWarningEventArgs e);

	public static class ParserFactory
	{
		/// <summary>
		/// Builds a parser over the properties of <paramref name="target"/> that carry OptDef.
		/// </summary>
		public static Parser BuildParser(object target)
		{
			return new Parser(target);
		}
	}

	/// <summary>
	/// Parses Unix-style arguments: "--name value", "--name=value", "-x value", "-xvalue" and
	/// collapsed short flags such as "-qv". A repeated option throws; an unknown one is dropped.
	/// </summary>
	public class Parser : IOptionContainer
	{
		private readonly object _target;
		private readonly List<OptionDefinition> _options = new List<OptionDefinition>();
		private OptStyle _optStyle = OptStyle.Unix;
		private DupOptHandleType _dupOptHandleType = DupOptHandleType.Error;
		private UnixShortOption _unixShortOption = UnixShortOption.CollapseShort;
		private UnknownOptHandleType _unknownOptHandleType = UnknownOptHandleType.NoAction;

		public event OptionWarningEventHandler OptionWarning;

		public Parser(object target)
		{
			_target = target;
			foreach (PropertyInfo property in target.GetType().GetProperties())
			{
				if (property.IsDefined(typeof (OptDefAttribute), true))
					_options.Add(new OptionDefinition(property));
			}
		}

		public OptStyle OptStyle
		{
			get { return _optStyle; }
			set { _optStyle = value; }
		}

		public DupOptHandleType DupOptHandleType
		{
			get { return _dupOptHandleType; }
			set { _dupOptHandleType = value; }
		}

		public UnixShortOption UnixShortOption
		{
			get { return _unixShortOption; }
			set { _unixShortOption = value; }
		}

		public UnknownOptHandleType UnknownOptHandleType
		{
			get { return _unknownOptHandleType; }
			set { _unknownOptHandleType = value; }
		}

		public OptionDefinition[] GetOptions()
		{
			return _options.ToArray();
		}

		/// <summary>
		/// Sets the target's properties from <paramref name="args"/> and returns the arguments that
		/// are not options, in order. A value is set through reflection, so an exception thrown by
		/// a property setter arrives wrapped in a TargetInvocationException.
		/// </summary>
		public string[] Parse(string[] args)
		{
			List<string> nonOptions = new List<string>();
			List<OptionDefinition> given = new List<OptionDefinition>();
			for (int i = 0; i < args.Length; i++)
			{
				string arg = args[i];
				if (arg.StartsWith("--") && arg.Length > 2)
				{
					string name = arg.Substring(2);
					string value = null;
					int separator = name.IndexOf('=');
					if (separator >= 0)
					{
						value = name.Substring(separator + 1);
						name = name.Substring(0, separator);
					}
					OptionDefinition option = _options.Find(delegate(OptionDefinition o) { return o.LongNames.Contains(name); });
					if (option == null)
						continue;
					if (option.ValueType == OptValType.ValueOpt && value == null)
						value = NextValue(args, ref i, "--" + name);
					Apply(option, "--" + name, value, given);
				}
				else if (arg.StartsWith("-") && arg.Length > 1)
				{
					for (int c = 1; c < arg.Length; c++)
					{
						char name = arg[c];
						OptionDefinition option = _options.Find(delegate(OptionDefinition o) { return o.ShortNames.Contains(name); });
						if (option == null)
							continue;
						string value = null;
						if (option.ValueType == OptValType.ValueOpt)
						{
							// The rest of a collapsed argument is the value: "-lgold".
							value = c + 1 < arg.Length ? arg.Substring(c + 1) : NextValue(args, ref i, "-" + name);
							c = arg.Length;
						}
						Apply(option, "-" + name, value, given);
					}
				}
				else
				{
					nonOptions.Add(arg);
				}
			}
			return nonOptions.ToArray();
		}

		private static string NextValue(string[] args, ref int index, string name)
		{
			if (index + 1 >= args.Length)
				throw new ArgumentException(string.Format("Option {0} requires a value.", name));
			return args[++index];
		}

		private void Apply(OptionDefinition option, string name, string value, List<OptionDefinition> given)
		{
			if (given.Contains(option))
				throw new ArgumentException(string.Format("Option {0} is given more than once.", name));
			given.Add(option);
			if (option.ValueType == OptValType.ValueOpt)
			{
				option.Property.SetValue(_target, value, null);
				return;
			}
			if (value != null && OptionWarning != null)
				OptionWarning(this, new OptionWarningEventArgs(string.Format("Option {0} takes no value; '{1}' is ignored.", name, value)));
			option.Property.SetValue(_target, true, null);
		}
	}
}
