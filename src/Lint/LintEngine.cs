using System;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using Elratix.Aps.Tools.Resources;

namespace Elratix.Aps.Tools.Lint
{
	/// <summary>
	/// Holds the settings used for package validation.
	/// </summary>
    public class LintEngine
    {
    	private readonly ValidationSettings _settings;

		/// <summary>
		/// Initializes a new instance of the <see cref="LintEngine"/> class.
		/// </summary>
		/// <param name="settings">The validation settings.</param>
		/// <exception cref="ArgumentNullException"><paramref name="settings"/> is null.</exception>
    	public LintEngine(ValidationSettings settings)
    	{
			// Settings must be present from construction on; the Settings property never returns
			// null.
			if (settings == null)
    			throw new ArgumentNullException("settings");
    		_settings = settings;
    	}

		/// <summary>
		/// Gets the validation settings.
		/// </summary>
    	public ValidationSettings Settings
    	{
    		get { return _settings; }
    	}

		/// <summary>
		/// Writes nothing to the given writer.
		/// </summary>
		/// <param name="writer"><see cref="XmlWriter"/> instance used to save info to a resulting file.</param>
    	public void WriteReport(XmlWriter writer)
    	{
    		
    	}


		/// <summary>
		/// Checks the package file argument; no validation is performed.
		/// </summary>
		/// <param name="packageFile">Package archive file info.</param>
		/// <returns>Always <c>false</c>.</returns>
    	public bool Validate(FileInfo packageFile)
		{
			if (packageFile == null)
				throw new ArgumentNullException("packageFile");
			// Any non-null file gets false; only a null file throws.
			return false;
		}
	}
}
