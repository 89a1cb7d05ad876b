/*
 * Declares the scale operations an implementer supplies; ref parameters let it read and change the
 * caller's min and max in place.
 */
namespace DravoTec.NetIEClient
{
	using DravoTec.NetIEClient;
	using DravoTec.NetIEClient.Internal;

    internal interface IScaleCalculator
    {
        void CalculateRange( ref double min, ref double max );
        void ComputeBounds( double step, ref double min, ref double max );
        /// <summary>
        /// Because adjusted is passed by ref, the implementer can both read and change the caller's
        /// flag.
        /// </summary>
        double ComputeStep( double min, double max, double step, ref bool adjusted );
        double ComputeLabelOffset( double value, double step, out bool first, out bool last, ref double offset );
        string FormatValue( double value, ValueFormat format );
        bool HasRange();
    }
}
