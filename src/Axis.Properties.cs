namespace DravoTec.NetIEClient
{
	using System;
	using System.Globalization;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.NetIEClient.Internal;

	/// <summary>
	/// An Axis provides important methods and properties for a Chart.
	/// </summary>
	public abstract partial class Axis
	{
		#region Members

		/// <summary>
		/// Gets or sets the maximum of the Axis
		/// </summary>
		/// <include file='Global.xml' path='Charting/Axis/Max/read/*' />
		[SfxDescription("Axis.Max"),TypeConverter(typeof(MinMaxConverter)),NotifyParentProperty(true),RefreshProperties(RefreshProperties.All)]
		public double Max
		{
			get { return maxValue; }
			set
			{
				maxValue = value;
				// The field is written before validation so an invalid value is still stored
				// briefly; it is then replaced by the -Double.MaxValue marker, which switches the
				// axis back to automatic scaling.
				if(IsLimitSet(value))
				{
					maxValue = value;
					styles &= ~AxisStyles.AutoScale;
				}
				else
				{
					// -Double.MaxValue is the "no maximum" marker tested by ShouldSerializeMax, so
					// it must match the value ResetScale writes.
					maxValue = -Double.MaxValue;
					styles |= AxisStyles.AutoScale;
				}
				if(Ambient != null && Ambient.DesignMode)
					Repaint(RepaintFlags.RepaintCMax);
				RepaintAll();
			}
		}
 
		/// <summary>
		/// Gets or sets the value indicating whether or not the Axis is to be drawn.
		/// </summary>
		[SfxDescription("Axis.Visible")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return (styles&AxisStyles.Hide) == 0; }
			set
			{
				SetStyle(AxisStyles.Hide, !value);
				Repaint(repaintFlags|RepaintFlags.RepaintData);
			}
		}
 
		/// <summary>
		/// Gets the Axis Labels Format settings.
		/// </summary>
		/// <include file='Global.xml' path='Charting/Axis/LabelsFormat/read/*' />
		[NotifyParentProperty(true)]
		[SfxDescription("Axis.LabelsFormat")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ValueFormat LabelsFormat
		{
			get { return labelsFormat; }
		}

		/// <summary>
		/// Gets the Axes Title.
		/// </summary>
		[NotifyParentProperty(true)]
		[SfxDescription("Axis.Title")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public Title Title
		{
			get
			{
				// The title is created on first read; when there is an ambient it is docked,
				// attached and owned by this axis there, so titles assigned through the setter
				// skip that setup.
				if(title==null)
				{
					title = new Title();
					if(Ambient!=null)
					{
						UpdateTitleDock(Ambient.ScaleInfo);
						AmbientUtils.SetAmbient(title,Ambient);
						title.Owner = this;
						Repaint(RepaintFlags.RepaintTitle|repaintFlags);
					}
				}
				return title;
			}
			set
			{
				title = value;
				Repaint(RepaintFlags.RepaintData);
			}
		}

		/// <summary>
		/// A Axis can ForceZero at 0,0
		/// </summary>
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		[SfxDescription("Axis.ForceZero")]
		public bool ForceZero
		{
			get	{ return HasStyle(AxisStyles.ForceZero); }
			set	{	SetStyle(AxisStyles.ForceZero,value);	}
		}

		/// <summary>
		/// A property that determines on which side of the chart to draw the axis (specified as an AxisPosition enum choice).
		/// </summary>
		[NotifyParentProperty(true)]
		[SfxDescription("Axis.Position")]
		public AxisPosition Position
		{
			get { return axisPosition; }
			set	{ axisPosition = value; Repaint(RepaintFlags.RepaintAxs); }
		}
		#endregion

		#region Axis methods
		/// <summary>
		/// Returns the axis distance in pixels.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int DistanceToPixel(double distance)
		{
			// Adding 0.5 before the cast rounds to the nearest pixel for non-negative products,
			// e.g. 2.6 units at 10 pixels per unit gives 26 rather than 25.
			return (int)(ToLogScale(distance) * pixelsPerUnit + 0.5);
		}
		/// <summary>
		/// Returns a pixel corresponding to the specified value. 
		/// </summary>
		public int ValueToPixel(double value)
		{
			return ValueToPixel(this.Ambient.ScaleInfo,value);
		}
		/// <summary>
		/// Returns a value corresponding to the specified pixel. 
		/// </summary>
		public double PixelToValue(int pixel)
		{
			return PixelToValue(this.Ambient.ScaleInfo,pixel);
		}
		/// <summary>
		/// Resets the Axis Chart to Default Behavior
		/// </summary>
		public void ResetScale()
		{
			minValue = Double.MaxValue;
			maxValue = -Double.MaxValue;
			styles |= AxisStyles.AutoScale;
			Repaint(RepaintFlags.RepaintData|repaintFlags);
		}
		/// <summary>
		/// Adjusts the Axis Chart based on some other Axis, for example.
		/// </summary>
		public void AdjustScale()
		{
			styles |= AxisStyles.AutoScale;
			// Min equal to Double.MaxValue is the unset marker written by ResetScale; with no
			// limits there is nothing to adjust, so only the AutoScale flag is set.
			if(minValue!=Double.MaxValue)
			{
				// Both limits are put in ascending order before the range calculation, which
				// expects min below max; the swap is undone afterwards so an inverted axis keeps
				// its high-to-low order.
				bool swapped = (minValue > maxValue);
				if(swapped)
					AdornmentPainter.Swap(ref minValue, ref maxValue);
				UpdateSource(Ambient.ScaleInfo);
				axisScale.CalculateRange(ref minValue, ref maxValue);
				if(swapped)
					AdornmentPainter.Swap(ref minValue, ref maxValue);
				Repaint(RepaintFlags.RepaintData|repaintFlags);
			}
		}

		#endregion

		/// <summary>
		/// Axis's AxisFlags property
		/// </summary>
		protected internal virtual AxisFlags Flags
		{
			get { return (AxisFlags)0; }
		}
		
		protected internal virtual int GetDistance(int xyDist, int point)
		{
			return xyDist;
		}
		protected internal virtual AttributesBase ApplyAttributes(AttributesBase attributes)
		{
			return null;
		}

		private enum AxisLevel
		{
			Level0 = 0,
			Level1 = 1,
			Level2 = 2,
			Level3 = 3,
			Level4 = 4
		}

		#region Serialization
		/// <summary>
		/// Indicates whether min needs to be serialized
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeMin()
		{
			// Min is serialized only when the axis is not auto-scaled and holds a real limit
			// rather than the Double.MaxValue marker.
			return ((styles & AxisStyles.AutoScale)==0)? (this.minValue != double.MaxValue):false;
		}
		/// <summary>
		/// Indicates whether max needs to be serialized
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeMax()
		{
			// Same rule as ShouldSerializeMin, using the -Double.MaxValue marker for the maximum.
			return ((styles & AxisStyles.AutoScale)==0)? (this.maxValue != -Double.MaxValue):false;
		}
		/// <summary>
		/// Indicates whether Position needs to be serialized
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePosition()
		{
			// Position is serialized only when it departs from the default: Near for the first
			// axis and not Near for the others.
			return (IsFirstAxis() == !((this.axisPosition)==AxisPosition.Near));
		}
		#endregion
	}
}
