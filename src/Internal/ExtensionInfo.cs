using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// What an extension tells the chart about itself.
	/// </summary>
	public class ExtensionInfo
	{
		[Flags]
		public enum Flag
		{
			/// <summary>
			/// The series of a chart that has this extension are not written by the designer.
			/// </summary>
			NoDesignTimeSerializeSeries = 1
		}

		public Flag Flags { get; set; }
	}
}
