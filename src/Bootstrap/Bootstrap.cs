/*
 * Declares a bootstrap class whose initialization hooks have empty bodies, and a plain struct of
 * broken-down calendar time fields.
 */
using System.Runtime.CompilerServices;

using Dortatro.Platforms;

namespace Bootstrap
{
  internal class Bootstrap
  {
    private static bool initialized;

    /// <summary>
    /// NoInlining keeps each call a real call site, so the JIT cannot fold these empty bodies away.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void EnsureInitialized()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Bootstrap()
    {
    }
  }
}

namespace Calendar
{
  /// <summary>
  /// A broken-down time: Month counts from 0 (January) and Year from 1900.
  /// </summary>
  internal struct Counters
  {
    public int Second;

    public int Minute;
    public int Hour;
    public int Day;
    public int Month;
    public int Year;
    public int WeekDay;
    public int YearDay;
    public int Value9;
  }
}
