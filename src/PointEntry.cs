/*
 * Pairs a series/point key with its PointAttributes and the dictionary that holds them, for the
 * debugger only. The display shows the attributes named by series and point, and expands their
 * members directly at the top level.
 */
namespace DravoTec.NetIEClient
{
    using DravoTec.NetIEClient.Internal;
    using System.Collections;
    using System.Diagnostics;

    [DebuggerDisplay("{value}", Name="Series={key.SeriesInternal}, Point={key.point}")]
    internal class PointEntry
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IDictionary dictionary;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SeriesPointIndex key;
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        private PointAttributes value;

        public PointEntry(IDictionary dictionary, SeriesPointIndex key, PointAttributes value)
        {
            this.value = value;
            this.key = key;
            this.dictionary = dictionary;
        }
    }
}
