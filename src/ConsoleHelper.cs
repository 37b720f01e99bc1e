/*
 * Builds the command-line tool's console output. Usage and banner text are laid out as sections
 * with the option parser library's UsageBuilder and written to standard output, while warnings and
 * errors go to standard error with a severity prefix.
 */
namespace Elratix.Aps.Tools
{
	/// <summary>
	/// Writes supplied messages to the console.
	/// </summary>
	internal class ConsoleHelper
	{
		/// <summary>
		/// Writes the option usage info for <paramref name="parser"/> to Console.Out.
		/// </summary>
		public void ShowUsage(CommandLine.OptParse.IOptionContainer parser)
		{
			CommandLine.OptParse.UsageBuilder builder = new CommandLine.OptParse.UsageBuilder();
			// Options are listed as one flat run rather than grouped under category headings.
			builder.GroupOptionsByCategory = false;

			builder.BeginSection("Usage");
			builder.AddParagraph("apslint [options] [argument]");
			builder.EndSection();

			builder.BeginSection("Examples");
			builder.AddParagraph("apslint [options] package-1.0-1.app.zip");
			builder.AddParagraph("apslint [options] -m APP-META.xml /var/opt/package-1.0-1");
			builder.EndSection();

			builder.BeginSection("Options");
			builder.AddOptions(parser);
			builder.EndSection();

			// Renders in Unix option style, wrapped at 80 columns; the banner below passes no
			// width.
			builder.ToText(System.Console.Out, CommandLine.OptParse.OptStyle.Unix, true, 80);
		}

		public void ShowBanner()
		{
			CommandLine.OptParse.UsageBuilder builder = new CommandLine.OptParse.UsageBuilder();

			builder.BeginSection(
				"apslint, version " + GetVersion()
				);
			builder.EndSection();

			builder.BeginSection("Credits");
			builder.AddParagraph("Copyright (C) Elratix 2008");
			builder.AddParagraph("This product includes software developed by Jane Smith (http://csharpoptparse.sf.net)");
			builder.EndSection();

			builder.ToText(System.Console.Out, CommandLine.OptParse.OptStyle.Unix, true);
		}

		private string GetVersion()
		{
			return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
		}

		public void ShowWarning(string message)
		{
			// Warnings and errors go to standard error, apart from ShowMessage text on standard
			// output.
			System.Console.Error.WriteLine("Warn: {0}", message);
		}

		public void ShowError(string message)
		{
			System.Console.Error.WriteLine("Error: {0}", message);
		}

		public void ShowMessage(string message)
		{
			System.Console.WriteLine(message);
		}
	}
}
