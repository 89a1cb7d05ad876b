namespace DravoTec.NetIEClient
{
	using System;
	using System.Globalization;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.NetIEClient.Internal;

	/// <summary>
	/// Y Axis
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AxisY : Axis
	{
		internal AxisY(bool lightWeight) : base(true,lightWeight)
		{}

		/// <summary>
		/// The Axis Y Construcctor
		/// </summary>
		public AxisY() : this(false)
		{
		}
		/// <summary>
		/// The Axis Y Constructor
		/// </summary>
		public AxisY(int index) : this()
		{
			((IRequiresIndex)this).SetIndex(index);
		}

		Pane pane;
		internal override Pane GetPane() {return pane;}

		/// <summary>
		/// A method to Identify this as an Axis Y
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if(Index==0) return "Main Y Axis";
			return (Index==1) ? "Secondary Y Axis" :
				string.Format(CultureInfo.InvariantCulture, "Y Axis #{0}",Index+1);
		}

		/// <summary>
		/// Parent pane if axis is docked, null otherwise.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Pane Pane {get{return pane;}}
		internal void SetPane(Pane pane) {this.pane = pane;}
	}
}
