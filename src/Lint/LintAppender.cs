/*
 * Keeps log4net events in memory so that results can be queried after validation. Append stores
 * every event. The query members filter that list by log level and by a ValidationLevel property
 * attached to each event. Attach registers the appender through BasicConfigurator, and Clear
 * empties the stored list.
 */
using System;
using System.Collections.Generic;
using log4net.Appender;
using log4net.Core;

namespace Elratix.Aps.Tools.Lint
{
	/// <summary>
	/// Allows to store log events without their additional processing.
	/// </summary>
	/// <remarks>
	/// <para>An additional processing requires write access to the provided log event structure.</para>
	/// </remarks>
	internal class LintAppender : AppenderSkeleton
	{
		private readonly List<LoggingEvent> _events = new List<LoggingEvent>();
		public IList<LoggingEvent> AllEvents
		{
			get { return _events; }
		}
 		public ICollection<LoggingEvent> Errors
		{
			// Greater-or-equal on Level counts Fatal events as errors too.
			get { return _events.FindAll(delegate(LoggingEvent e) { return e.Level >= Level.Error; }); }
		}
		public ICollection<LoggingEvent> Warnings
		{
			// Only events exactly at Warn count here.
			get { return _events.FindAll(delegate(LoggingEvent e) { return e.Level == Level.Warn; }); }
		}

		protected override void Append(LoggingEvent loggingEvent)
		{
			// Fixing properties captures the event's properties at append time, so the later
			// LookupProperty in MatchEvent still finds them.
			loggingEvent.Fix = FixFlags.Properties;
			_events.Add(loggingEvent);
		}

		public ICollection<LoggingEvent> AllByLevel(ValidationLevel level)
		{
			return _events.FindAll(delegate(LoggingEvent e)
			{ return
				MatchEvent(e, Level.Error, level)
				|| MatchEvent(e, Level.Fatal, level)
				|| MatchEvent(e, Level.Warn, level);
			});
		}

		public ICollection<LoggingEvent> ErrorsByLevel(ValidationLevel level)
		{
			return _events.FindAll(delegate(LoggingEvent e)
			{ return
				MatchEvent(e, Level.Error, level)
				|| MatchEvent(e, Level.Fatal, level);
			});
		}

		public ICollection<LoggingEvent> WarningsByLevel(ValidationLevel level)
		{
			return _events.FindAll(delegate(LoggingEvent e)
			{ return MatchEvent(e, Level.Warn, level);
			});
		}

		/// <summary>
		/// An event matches only if its level equals the given severity and its ValidationLevel
		/// property holds a ValidationLevel equal to the requested one. Events without the
		/// property, or with a value of another type, never match.
		/// </summary>
		private bool MatchEvent(LoggingEvent e, Level severity, ValidationLevel packCheckLevel)
		{
			const string keyName = "ValidationLevel";
			if (!e.Level.Equals(severity))
				return false;
			object o = e.LookupProperty(keyName);
			if (o == null || !(o is ValidationLevel))
				return false;
			return ((ValidationLevel)o) == packCheckLevel;
		}


		public void Clear()
		{
			_events.Clear();
		}

		public void Attach()
		{
			log4net.Config.BasicConfigurator.Configure(this);
		}
	}
}
