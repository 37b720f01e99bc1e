/*
 * Certification levels Basic, Silver and Gold, plus Guess at -1.
 */
namespace Elratix.Aps.Tools.Lint
{
  public enum ValidationLevel
  {
    Basic,
    Silver,
    Gold,
    Guess = -1
  }
}
