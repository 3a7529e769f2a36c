/*
 * Defines read-only license data: activation flag, expiry, version and activation type.
 */
using System;

namespace Dortatro.Platforms
{
  public interface ICommonLicense
  {
    bool IsActivated { get; }

    DateTime ExpirationDate { get; }

    Version Version { get; }

    ActivationTypes CodeStatus { get; }
  }
}
