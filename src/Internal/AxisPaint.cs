namespace DravoTec.NetIEClient.Internal
{
    using System;


    /// <summary>
    /// <para>
    /// Flags by which to specify which main portions of an axis should be repainted.
    /// </para>
    /// <para>
    /// For internal use only.
    /// </para>
    /// </summary>
    [Flags]
    public enum AxisPaint
    {
        None			= 0x00,
        Axis			= 0x01,
        Grid			= 0x02,
        Labels			= 0x04,
        Title			= 0x08,
        CustomGrid		= 0x10,
        All				= 0x1F,
        /// <summary>
        /// Before equals DetectedScroll (0x8000) and After equals DetectedTitle (0x4000), so a bit
        /// test cannot tell them apart.
        /// </summary>
        Before			= 0x8000,
        After			= 0x4000,
        Detected		= 0x2000,
        DetectedTitle	= 0x4000,
        DetectedScroll	= 0x8000
    }
}
