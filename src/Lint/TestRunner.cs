/*
 * Declares an internal class whose only constructor does nothing.
 */
using log4net.Config;

namespace Elratix.Aps.Tools.Lint
{
	internal class TestRunner
	{
		public TestRunner()
		{
		}
	}
}
