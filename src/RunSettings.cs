/*
 * Holds the tool's run options. The attributes on each property name its command-line flags and
 * usage text, and the parser writes values through the setters. The string options
 * FormatVersionOption and ValidationLevelOption convert their text into typed values, and they
 * throw on bad input. PackageFile, PackageRoot and the resolved MetaFile are not set by options;
 * Program fills them after parsing.
 */
using System;
using System.ComponentModel;
using CommandLine.OptParse;
using Elratix.Aps.Tools.Lint;

namespace Elratix.Aps.Tools
{
  public class RunSettings
  {
    /// <summary>
    /// Stays Unknown unless --format-version is given.
    /// </summary>
    private PackageFormatVersion _formatVersion = PackageFormatVersion.Unknown;
    private string _outputPath;
    private string _metaFile;
    /// <summary>
    /// Stays Guess (-1) when -l/--level is not given.
    /// </summary>
    private ValidationLevel _validationLevel = ValidationLevel.Guess;
    private string _packageFile;
    private string _packageRoot;
    private bool _quiet;
    private bool _showHelp;
    private bool _showVersion;
    private bool _strict;
    private bool _verbose;

    public PackageFormatVersion FormatVersion
    {
      get { return _formatVersion; }
      set { _formatVersion = value; }
    }

    [OptDef(OptValType.ValueOpt), LongOptionName("format-version")]
    [UseNameAsLongOption(false)]
    [Description("Obsolete.")]
    public string FormatVersionOption
    {
      // Reading the option returns the typed value's text form.
      get { return FormatVersion.ToString(); }
      set
      {
        // An empty value is rejected here; any other text is judged by PackageFormatVersion.Parse.
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentException("[--format-version] option could not be blank.");
        }
        _formatVersion = PackageFormatVersion.Parse(value);
      }
    }

    /// <summary>
    /// -?, -h and --help all set the same flag.
    /// </summary>
    [OptDef(OptValType.Flag), ShortOptionName('?'), ShortOptionName('h'), LongOptionName("help")]
    [UseNameAsLongOption(false)]
    [Description("Show usage information.")]
    public bool ShowHelp
    {
      get { return _showHelp; }
      set { _showHelp = value; }
    }

    [OptDef(OptValType.Flag), LongOptionName("version")]
    [UseNameAsLongOption(false)]
    [Description("Show tool version.")]
    public bool ShowVersion
    {
      get { return _showVersion; }
      set { _showVersion = value; }
    }


    [OptDef(OptValType.Flag), ShortOptionName('t'), LongOptionName("strict")]
    [UseNameAsLongOption(false)]
    [Description("Obsolete.")]
    public bool Strict
    {
      get { return _strict; }
      set { _strict = value; }
    }

    /// <summary>
    /// -q, --silent and --quiet all set this flag, and Program rejects it together with Verbose.
    /// </summary>
    [OptDef(OptValType.Flag), ShortOptionName('q'), LongOptionName("silent"), LongOptionName("quiet")]
    [UseNameAsLongOption(false)]
    [Description("Perform validation quietly.")]
    public bool Quiet
    {
      get { return _quiet; }
      set { _quiet = value; }
    }

    /// <summary>
    /// When set, Program lowers the log threshold to Debug.
    /// </summary>
    [OptDef(OptValType.Flag), ShortOptionName('v'), LongOptionName("verbose")]
    [UseNameAsLongOption(false)]
    [Description("Print debug information to standard output. Do not use along with '-q' ('--silent') option.")]
    public bool Verbose
    {
      get { return _verbose; }
      set { _verbose = value; }
    }
	


    /// <summary>
    /// Typed level, set through ValidationLevelOption or directly.
    /// </summary>
    public ValidationLevel ValidationLevel
    {
      get { return _validationLevel; }
      set { _validationLevel = value; }
    }

    [OptDef(OptValType.ValueOpt)]
    [ShortOptionName('l')]
    [UseNameAsLongOption(false)]
    [LongOptionName("level")]
    [Description("Target certification level. Acceptable values are 'Basic', 'Silver' or 'Gold'.")]
    [DefaultValue("'Gold'")]
    public string ValidationLevelOption
    {
      get { return ValidationLevel.ToString(); }
      set
      {
        try
        {
          // The parse ignores case, so "gold" gives Gold. The text "Guess" is accepted too because
          // it is one of the enum names.
          ValidationLevel = (ValidationLevel) Enum.Parse(typeof (ValidationLevel), value, true);
        }
        catch (ArgumentException e)
        {
          // Unknown names and a null value both raise ArgumentException, which is turned into this
          // message listing "Basic, Silver, Gold, Guess".
          string message =
              LintMessage.InvalidLevelOptionValue(value, string.Join(", ", Enum.GetNames(typeof (ValidationLevel)))).
                  Text;
          // Program catches this error, possibly wrapped, logs it and exits with LintError.
          throw new ArgumentOutOfRangeException(message, e);
        }
      }
    }

    /// <summary>
    /// When this is non-empty, Program writes the XML report to this path after validation.
    /// </summary>
    [OptDef(OptValType.ValueOpt)]
    [ShortOptionName('o')]
    [UseNameAsLongOption(false)]
    [LongOptionName("out")]
    [Description("Send XML validation report to given file.")]
    public string OutputPath
    {
      get { return _outputPath; }
      set { _outputPath = value; }
    }

    [OptDef(OptValType.ValueOpt)]
    [ShortOptionName('m')]
    [UseNameAsLongOption(false)]
    [LongOptionName("meta")]
    [Description("Path to application meta file. Could be absolute or relative to package content root directory.")]
    [DefaultValue("'APP-META.xml'")]
    public string MetaFile
    {
      get { return _metaFile; }
      set { _metaFile = value; }
    }

    /// <summary>
    /// Set by Program when the package argument is an existing file.
    /// </summary>
    public string PackageFile
    {
      get { return _packageFile; }
      set { _packageFile = value; }
    }

    /// <summary>
    /// Set by Program when the package argument is an existing directory; a successful run sets
    /// either this or PackageFile, never both.
    /// </summary>
    public string PackageRoot
    {
      get { return _packageRoot; }
      set { _packageRoot = value; }
    }
  }
}
