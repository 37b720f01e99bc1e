/*
 * Two outcomes a validation can end with: passed or failed.
 */
namespace Elratix.Aps.Tools.Lint.Report
{
  public enum ValidationStatus
  {
    Passed,
    Failed
  }
}
