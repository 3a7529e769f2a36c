/*
 * Enumerates activation states; NotExist is zero, so it is the default.
 */
namespace Dortatro.Platforms
{
  public enum ActivationTypes
  {
    NotExist,
    SetForTrial,
    Evergreen
  }
}
