/*
 * Message severities ordered from Error through Warning and Info to Trace.
 */
namespace Elratix.Aps.Tools
{
  public enum MessageSeverity
  {
    Error,
    Warning,
    Info,
    Trace
  }
}
