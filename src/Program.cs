/*
 * Runs the console tool. The command line is parsed into a RunSettings object, and the tool then
 * checks whether help or version output was asked for. The package argument is resolved either to
 * a package file or to a content directory with a meta file, and the log4net threshold is set. A
 * ValidationEngine is then run, and it can optionally write an XML report. Each outcome, including
 * any exception, maps to an ExitCode that Main returns to the process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using CommandLine.OptParse;
using log4net;
using log4net.Core;
using Elratix.Aps.Tools.Lint;

namespace Elratix.Aps.Tools
{
  /// <summary>
  /// Process exit codes: 0 means the package passed, 1 means it failed validation, and 2 means a
  /// usage or tool error.
  /// </summary>
  internal enum ExitCode
  {
    Ok = 0,
    LintError = 2,
    PackageError = 1
  }

  internal class Program
  {
    private static readonly ILog Log = LogManager.GetLogger(typeof (Program));
    private readonly RunSettings _settings = new RunSettings();

    protected ConsoleHelper consHelper = new ConsoleHelper();

    private static int Main(string[] args)
    {
      var program = new Program();
      return (int) program.Run(args);
    }

    public ExitCode Run(string[] args)
    {
      Parser parser = GetParser(_settings);
      string[] nonOpts;
      try
      {
        // Parse fills _settings through its option setters and returns the arguments that are not
        // options. Errors thrown by a setter may arrive wrapped in a TargetInvocationException, so
        // the inner message is logged when there is one.
        nonOpts = parser.Parse(args);
      }
      catch (TargetInvocationException e)
      {
        Log.Error(LintMessage.Error(e.InnerException == null ? e.Message : e.InnerException.Message));
        return ExitCode.LintError;
      }
      catch (Exception e)
      {
        Log.Error(LintMessage.Error(e.Message));
        return ExitCode.LintError;
      }
      if (_settings.ShowVersion)
      {
        consHelper.ShowBanner();
      }
      if (_settings.ShowHelp)
      {
        consHelper.ShowUsage(parser);
      }
      // Help and version can both be printed in one run; either one ends the run with Ok and skips
      // validation.
      if (_settings.ShowVersion || _settings.ShowHelp)
      {
        return ExitCode.Ok;
      }

      // A call with no arguments at all prints usage and succeeds rather than reporting an error.
      if (args.Length == 0)
      {
        consHelper.ShowUsage(parser);
        return ExitCode.Ok;
      }

      // Both flags later set the log threshold, and Quiet would silently override Verbose, so the
      // combination is rejected here.
      if (_settings.Verbose && _settings.Quiet)
      {
        Log.Error("Options [--verbose] and [--quiet] are mutualy exclusive.");
        return ExitCode.LintError;
      }

      if (nonOpts.Length < 1)
      {
        Log.Error(LintMessage.MissingPackageArgument);
        return ExitCode.LintError;
      }

      // Only the first non-option argument is used as the package; any further ones are ignored.
      string packageArg = nonOpts[0];

      // An existing file takes precedence, and in that case the meta file option is not used.
      if (File.Exists(packageArg))
      {
        _settings.PackageFile = packageArg;
      }
      else if (Directory.Exists(packageArg))
      {
        _settings.PackageRoot = packageArg;

        string metaArgument = _settings.MetaFile;
        string metaFile = "";
        if (string.IsNullOrEmpty(metaArgument))
        {
          // Example: with root "pkg" and no --meta, the path becomes "pkg/APP-META.xml" (with the
          // platform separator). With "--meta sub/m.xml" it becomes "pkg/sub/m.xml", and a rooted
          // path is used as given.
          metaArgument = "APP-META.xml";
          metaFile = _settings.PackageRoot + Path.DirectorySeparatorChar + metaArgument;
        }
        else if (Path.IsPathRooted(metaArgument))
        {
          metaFile = metaArgument;
        }
        else
        {
          metaFile = _settings.PackageRoot + Path.DirectorySeparatorChar + metaArgument;
        }

        if (!File.Exists(metaFile))
        {
          // The error reports the argument as typed, not the resolved path.
          Log.Error(LintMessage.MetaFileNotFound(metaArgument));
          return ExitCode.LintError;
        }
        // MetaFile is overwritten with the resolved path, so later code sees a full location.
        _settings.MetaFile = metaFile;
      }
      else
      {
        Log.Error(LintMessage.InvalidArgument);
        return ExitCode.LintError;
      }

      // Info is the default level, Verbose lowers it to Debug, and Quiet raises it to Warn; the
      // earlier check ensures at most one of these applies.
      LogManager.GetRepository().Threshold = Level.Info;

      if (_settings.Verbose)
      {
        LogManager.GetRepository().Threshold = Level.Debug;
      }

      if (_settings.Quiet)
      {
        LogManager.GetRepository().Threshold = Level.Warn;
      }

      ValidationEngine engine = GetEngine(_settings);
      try
      {
        // The report is written whether validation passed or failed; the exit code still reflects
        // the result.
        var result = engine.Validate() ? ExitCode.Ok : ExitCode.PackageError;

        if (!string.IsNullOrEmpty(_settings.OutputPath))
        {
          // Passing false omits the UTF-8 byte order mark from the report file.
          var encoding = new UTF8Encoding(false);
          using (var writer = new XmlTextWriter(_settings.OutputPath, encoding))
          {
            engine.WriteReport(writer);
          }
        }

        return result;
      }
      catch (LintException e)
      {
        Log.Fatal(e);
        return ExitCode.LintError;
      }
      catch (Exception e)
      {
        Log.Fatal(e);
        return ExitCode.LintError;
      }
    }

    private ValidationEngine GetEngine(RunSettings settings)
    {
      return new ValidationEngine(settings);
    }

    protected virtual Parser GetParser(RunSettings settings)
    {
      // Options use Unix style, a duplicated option is a parse error, short flags may be combined
      // such as -qv, and unknown options take no action.
      Parser parser = ParserFactory.BuildParser(settings);
      parser.OptStyle = OptStyle.Unix;
      parser.DupOptHandleType = DupOptHandleType.Error;
      parser.UnixShortOption = UnixShortOption.CollapseShort;
      parser.UnknownOptHandleType = UnknownOptHandleType.NoAction;
      parser.OptionWarning += ParseOptionWarning;
      return parser;
    }

    /// <summary>
    /// Parser warnings go to the console helper instead of the log.
    /// </summary>
    private void ParseOptionWarning(Parser sender, OptionWarningEventArgs e)
    {
      consHelper.ShowWarning(e.WarningMessage);
    }
  }
}
