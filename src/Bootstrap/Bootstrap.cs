using System.Runtime.CompilerServices;

using Dortatro.Platforms;

namespace Bootstrap
{
  internal class Bootstrap
  {
    private static bool initialized;

    /// <summary>
    /// NoInlining keeps every call to this empty method a real call, so the JIT cannot drop it at
    /// the call site.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void EnsureInitialized()
    {
    }

    /// <summary>
    /// NoInlining likewise keeps construction a real call into this empty constructor.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Bootstrap()
    {
    }
  }
}

namespace Calendar
{
  internal struct Counters
  {
    public int Value1;

    public int Value2;
    public int Value3;
    public int Value4;
    public int Value5;
    public int Value6;
    public int Value7;
    public int Value8;
    public int Value9;
  }
}
