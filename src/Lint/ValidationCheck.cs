/*
 * Base for every package check. It holds the shared context, a logger named after the concrete
 * check type, and the criteria the check reports against. LogMessage routes each message to the
 * logger by severity, and for an error it records the criteria as failed in the context.
 */
using log4net;

namespace Elratix.Aps.Tools.Lint
{
	/// <summary>
	/// Base check of package content.
	/// </summary>
	public abstract class ValidationCheck
	{
		private readonly ILog _log;
		private ValidationContext _context;
		private ValidationCriteria _criteria;
		
		protected ValidationContext Context {
			get { return _context;  }
			set{ _context = value;  }
		}
		
		/// <summary>
		/// Executes the validation check
		/// </summary>
		public abstract void Run();

		protected ValidationCheck(ValidationContext context)
		{
			_log = LogManager.GetLogger(GetType().Name);
			_context = context;
			_criteria = new ValidationCriteria();
		}

		protected void LogMessage(ToolMessage message)
		{			
			switch (message.Severity) {
				case MessageSeverity.Error:
					// Criteria with an empty Name are not stored.
					if (_criteria.Name.Length > 0) {
						_criteria.Result = ValidationCriteria.ValidationResult.Error;
						_context.StoreValidationCriteria(_criteria);
					}
					Log.Error(message);
					break;
				case MessageSeverity.Warning:
					Log.Warn(message);
					break;
				case MessageSeverity.Info:
					Log.Info(message);
					break;
				case MessageSeverity.Trace:
					Log.Debug(message);
					break;
				// Severities not listed here are neither logged nor recorded.
				default:
					return;
			}
			
		}
		
		protected ILog Log {
			get { return _log; }
		}
		
		public ValidationCriteria Criteria {
			get { return _criteria; }
			set {
				// Swapping criteria removes the old one from the context if it is named, and the
				// new one is stored in every case.
				if (_criteria.Name.Length > 0) {
					_context.DropValidationCriteria(_criteria);
				}
				_criteria = value;
				_context.StoreValidationCriteria(_criteria);
			}
		}
		
	}
}
