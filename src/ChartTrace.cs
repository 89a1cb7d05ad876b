/*
 * Trace hook whose Write calls are kept only in builds that define the SERVER symbol.
 */
using System.Diagnostics;

namespace DravoTec.NetIEClient
{
    internal static class ChartTrace
    {
        const string TracePrefix = "DravoTec ";
        [System.Diagnostics.Conditional("SERVER")]
        public static void Write(Placement placement, string format, params object[] args)
        {
        }
    }
}
