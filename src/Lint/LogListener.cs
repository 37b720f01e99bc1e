/*
 * Captures log4net events in memory, split into errors (Error through Fatal) and warnings (Warn
 * only) by level-range filters that the constructor installs. Attach empties both buffers and
 * registers each appender through log4net's basic configuration. Errors and Warnings then return
 * what has been logged since.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;

namespace Elratix.Aps.Tools.Lint
{
    internal class LogListener
    {
        public void Attach()
        {
            // Clearing first means events from an earlier run do not show up in the new results.
            Clear();
            BasicConfigurator.Configure(_errors);
            BasicConfigurator.Configure(_warnings);
        }

        public void Clear()
        {
            _errors.Clear();
            _warnings.Clear();
        }

        public LoggingEvent[] Errors 
        {
			get { return _errors.GetEvents(); }
		}

        public LoggingEvent[] Warnings
        {
			get { return _warnings.GetEvents(); }
		}

        /// <summary>
        /// Each appender gets the same filter instance, added after its level filter.
        /// </summary>
        public void AddFilter(PropertyFilter filter)
        {
			_errors.AddFilter(filter);
			_warnings.AddFilter(filter);
		}

		private readonly MemoryAppender _errors = new MemoryAppender();
		private readonly MemoryAppender _warnings = new MemoryAppender();

        public LogListener()
        {
            LevelRangeFilter filter = new LevelRangeFilter();
            filter.LevelMax = Level.Fatal;
            filter.LevelMin = Level.Error;
            _errors.AddFilter(filter);

            LevelRangeFilter warnFilter = new LevelRangeFilter();
            warnFilter.LevelMax = Level.Warn;
            warnFilter.LevelMin = Level.Warn;
            _warnings.AddFilter(warnFilter);
        }
    }
}
