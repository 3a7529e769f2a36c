/*
 * Lists license outcomes; Unknown is zero, so default-initialized values read Unknown.
 */
namespace Dortatro.Platforms
{
  public enum LicenseStatus
  {
    Unknown,
    Missing,
    Corrupted,
    AccessDenied,
    Valid
  }
}
