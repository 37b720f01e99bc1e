/*
 * Runs a package validation from start to finish. The constructor chooses how to read the package.
 * Validate builds the context, resolves the format version, runs the test suites level by level
 * and judges the logged errors. WriteReport serializes what Validate collected, so it should run
 * afterward.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using log4net;
using log4net.Util;
using Elratix.Aps.Tools.Lint.Report;

namespace Elratix.Aps.Tools.Lint
{
	public class ValidationEngine
	{
		readonly ValidationSettings _settings;
		ContextBuilder _contextBuilder;

		#region log vars
		readonly ILog _log = LogManager.GetLogger(typeof(ValidationEngine));
		readonly ReportBuilder _reportBuilder = new ReportBuilder();
		#endregion
		
		public ValidationEngine(RunSettings settings)
		{
			if (settings == null)
				throw new ArgumentNullException("settings");

			_settings = new ValidationSettings {
				ValidationLevel = settings.ValidationLevel,
				FormatVersion = settings.FormatVersion
			};

			// A null or empty package root means a packed package file is validated; otherwise an
			// unpacked directory plus its metadata file is read.
			if (String.IsNullOrEmpty(settings.PackageRoot))
				_contextBuilder = new PackageContextBuilder(settings.PackageFile);
			else
				_contextBuilder = new FileSystemContextBuilder(settings.PackageRoot, settings.MetaFile);
		}

		public ValidationSettings Settings
		{
			get
			{
				return _settings;
			}
		}

		public void WriteReport(XmlWriter writer)
		{
			_reportBuilder.AddOptions(_settings);
			((IXmlSerializable)_reportBuilder.Report).WriteXml(writer);
		}

		public bool Validate()
		{
			var listener = new LintAppender();
			listener.Attach();

			try {
				// Set before the context is built so that log events raised while opening the
				// package carry the Basic level in log4net's thread properties.
				ThreadContext.Properties["ValidationLevel"] = ValidationLevel.Basic;
				using (var context = ContextBuilder.BuildContext()) {
					// An explicit format version wins; Unknown falls back to the version detected
					// in the package, and if that is also Unknown no tests run, but the
					// certification report is still added.
					PackageFormatVersion ver = _settings.FormatVersion.Equals (PackageFormatVersion.Unknown) ?
						context.FormatVersion : _settings.FormatVersion;
					if (ver.Equals (PackageFormatVersion.Unknown))
					    _log.Fatal ("Could not detect package format version");
					else {
                        _reportBuilder.AddPackageInfo(context);
						TestFactory testFactory = GetTestFactory (context, ver);
						RunTests (testFactory, _settings.ValidationLevel);
					}

					_reportBuilder.AddCertificationReport (new CertificationReport (context));
					foreach (DictionaryEntry criteria in context.CriteriaResults) {
						_log.InfoFormat ("Certification criteria {0} - {1}", criteria.Key, ((ValidationCriteria)criteria.Value).ResultString);
					}
				}
			}
			catch( ValidationException e ) {
				// A ValidationException from context building or from any suite stops the
				// remaining levels; it is logged as fatal, with the file location only when one
				// was given.
				if (!e.FileDescriptor.Equals (FileDescriptor.Empty))
					_log.Fatal (ValidationMessage.Error (e.FileDescriptor, e.Message));
				else
					_log.Fatal (ValidationMessage.Error (e.Message));
			}

			_reportBuilder.AddResult(listener);
			_log.InfoFormat("Validation complete: {0} Error(s), {1} Warning(s)", 
				listener.Errors.Count, listener.Warnings.Count);

			// In Guess mode only Basic errors make the run fail; the message reports Gold when
			// Silver and Gold are both clean, and Silver when only Silver is clean.
			if (_settings.ValidationLevel == ValidationLevel.Guess) {
				if (listener.ErrorsByLevel (ValidationLevel.Basic).Count > 0)
					_log.Info ("Package file is not a valid APS package.");
				else if (listener.ErrorsByLevel (ValidationLevel.Silver).Count == 0)
					if (listener.ErrorsByLevel (ValidationLevel.Gold).Count == 0)
						_log.Info ("Package is suitable for the Gold certification.");
					else
						_log.Info ("Package is suitable for the Silver certification.");
				else
					_log.Info ("Package is a valid APS package but not suitable for any certification yet.");

				return listener.ErrorsByLevel (ValidationLevel.Basic).Count == 0;
			} else
				return listener.Errors.Count == 0;
		}

		void RunTests(TestFactory testFactory, ValidationLevel maxLevel)
		{
			// Guess runs every level up to Gold; the loop runs each level from the lowest enum
			// value up to maxLevel inclusive, so a higher level also runs all lower suites.
			if (maxLevel == ValidationLevel.Guess)
				maxLevel = ValidationLevel.Gold;

			for (int i = 0; 
				i <= (int) maxLevel; ++i) {
				var level = (ValidationLevel) i;
				var testSuite = testFactory.GetTests(level);
				ThreadContext.Properties["ValidationLevel"] = level;
				testSuite.Run();
			}

		}

		protected virtual TestFactory GetTestFactory(ValidationContext context, PackageFormatVersion targetVersion)
		{
			return TestFactory.Create(targetVersion, context);
		}

		#region protected props
		protected virtual ContextBuilder ContextBuilder
		{
			get
			{
				return _contextBuilder;
			}
		}	
		#endregion		
	}
}
