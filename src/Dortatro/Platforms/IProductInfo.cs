/*
 * Extends the common license contract with read-only platform, market, description and identifier
 * strings.
 */
namespace Dortatro.Platforms
{
  public interface IProductInfo : ICommonLicense
  {
    string Platform { get; }

    string Market { get; }

    string Description { get; }

    string DID { get; }

    string ExtractedDID { get; }
  }
}
