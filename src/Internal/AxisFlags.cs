namespace DravoTec.NetIEClient.Internal
{
    using System;
	
    /// <summary>
    /// Axis flag to use with Axis.Flags.
    /// Internal use only. External users should use AxisStyles to access known flags.
    /// </summary>
    [Flags]
    public enum AxisFlags
    {
		/// <summary>
		/// Forzes logarithmical calculations. Not cross compatible in 3.0x and 4.0.
		/// </summary>
        NonLinear        = 0x0001,
		/// <summary>
		/// Specifies that the axis will paint point attributes.
		/// </summary>
        PointAttr		 = 0x0002
    }
}
