namespace DravoTec.NetIEClient
{
	using System;
	using System.Globalization;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.NetIEClient.Internal;

	/// <summary>
	/// An X Axis (such as a Horizontal axis on a Chart)
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AxisX : Axis
	{
		/// <summary>
		/// A constructor that creates a X type Axis
		/// </summary>
		public AxisX() : this(false)
		{}
		internal AxisX(bool lightWeight) : base(false,lightWeight)
		{}

		/// <summary>
		/// A method that returns a string to identify this as an Axis X type
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if(Index==0) return "Main X Axis";
			return (Index==1) ? "Secondary X Axis" :
				string.Format(CultureInfo.InvariantCulture, "X Axis #{0}",Index+1);
		}
	}
}
