using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Globalization;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Adornments;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// DravoTec for .NET Internet Explorer component
	/// </summary>
	public partial class Chart : Control, 
		IContainerX,
		IDeserializationCallback,
		IFrameClient,
		IAdornmentHost,IDualData,
		IDataAmbient,
		IPaintDCHost,
		IPersistable,
		IHitTestHandler
	{
#region IContainerX
		string[] IContainerX.PaletteNames 
		{
			get
			{
				this.LoadPalettes ();
				return customNames;
			}
			set 
			{
				customNames = value;
			}
		}
		/// <summary>
		/// Returns Invalid with a message when no licence text exists for the product, and Invalid
		/// without a message when the text cannot be read. Otherwise it returns Trial, or zero for
		/// the non-trial kinds.
		/// </summary>
		LicenseTypes IContainerX.CheckExtension(string aProduct, out string aErrorMessage)
		{
			aErrorMessage = null;
			string license = License2.GetExtraValue (aProduct);

			if (license==null || license.Length==0) 
			{
				aErrorMessage = string.Format (Culture, "Invalid {0} License", aProduct);
				return LicenseTypes.Invalid;
			}

			LicenseTypes status = 0;
			try 
			{
				// The first character picks the licence kind. Any character not listed falls to
				// default and is rejected.
				switch (license[0]) 
				{
					case 'B':
					case 'T': // trial
					{
						// Trial text is read from the third character on as two comma-separated
						// integers. The first is a start offset and the second a day count. A
						// missing first comma makes the Substring length negative, which the
						// ArgumentOutOfRange handler below turns into Invalid.
						int pos = 2; //[id]
						CultureInfo ci = CultureInfo.InvariantCulture;
						int next = license.IndexOf (',', pos);
						int start = int.Parse (license.Substring (pos, next-pos), ci);
						pos = next+1;
						next = license.IndexOf (',', pos);
						// The day count may be the last field, so with no second comma it runs to
						// the end of the text.
						if (next==-1)
							next = license.Length;
						int days = int.Parse (license.Substring(pos, next-pos), ci);
						// The start offset is added to a fixed base to get an OLE Automation date
						// that can be compared with DateTime.Now.ToOADate. For example, a start of
						// 100 and 30 days accept any time from base+100 to base+130.
						double oadt = start+37622d; //0 date
						double now = DateTime.Now.ToOADate ();
						// A clock earlier than the start date is treated the same as a trial past
						// its last day.
						if (now<oadt || now>oadt+days) 
						{
							aErrorMessage = string.Format (Culture, "{0} License has expired", aProduct);
							status = LicenseTypes.Invalid | LicenseTypes.Trial | LicenseTypes.Expired;
						}
						else
							status = LicenseTypes.Trial;
						break;
					}
					case 'L': // temp
					{
						UpdateLayout (false, true, true);
						break;
					}
					case 'W': // wksp
					case 'I': // isapi
					case 'S':
					case 'R':
					case 'P': // perpetual
					{
						// These kinds return zero, so no Trial or Expired bits are set.
						status = 0;
						break;
					}
					default: // unknown or none
						return LicenseTypes.Invalid;
				}
			} 
			catch (FormatException)
			{
				return LicenseTypes.Invalid;	
			} 
			catch (ArgumentOutOfRangeException)
			{
				return LicenseTypes.Invalid;	
			}

			return status;
		}

		/// <summary>
		/// Builds a fresh copy of the global attributes for one point. Passing -1 for series or
		/// point skips the default colour and pattern and skips storing the result. This returns
		/// null when no global attributes exist.
		/// </summary>
		AttributesBase IContainerX.GetAttributesBase(int series,int point, object pointAttributes) 
		{
			AttributesBase a;

			if (globalAttributes == null)
				return null;

			a = globalAttributes.Attributes.Clone () as AttributesBase;

			if (a != null && series != -1 && point != -1)
			{
				bool each;
				// A one-series gallery always colours by point, so the EachBar flag only matters
				// for multi-series types.
				if ((globalAttributes.TypeProp & GalleryProp.OneSeries) != 0)
					each = true;
				else
					each = a.IsFlag(AttributesFlags.EachBar);

				// The same index drives both the hatch style and the default palette colour, so
				// each point or series differs in both.
				int pattern = each ? point : series;
				a.pattern = (HatchStyle)pattern;
				a.color = ((IAmbient)this).GetDefaultSeriesColor (pattern);
				// The alternate colour always comes from the main colour, so it changes whenever
				// the main colour changes.
				a.alternateColor = AdornmentPainter.GetBorderEffectColor (BorderEffect.Opposite, a.color);

#region store point and series attributes anyway
				// The result is stored for the series and the point before the callback runs, so
				// the stored copies do not include changes the callback makes to the returned
				// object.
				Series.ApplyAttributeAt(series, a);

				Points.ApplyAttributes(series, point, a);
#endregion
				if (attributesCallback != null) 
					attributesCallback.Apply (a);
			}

			// A direct cast, so a non-null object that is not PointAttributes throws
			// InvalidCastException. Null is allowed and skips the copy.
			PointAttributes pa = (PointAttributes)pointAttributes;
			if (pa != null && a != null) 
				pa.Apply (a);

			return a;
		}

		void IContainerX.SetDirty()
		{
			NotifyUserChanged ();
		}

		bool IContainerX.ValidateSeriesGallery  
		{
			get
			{
				// The option flag is stored inverted. Setting the property to true clears the flag
				// and false sets it.
				return (internalFlags & ImageFlags.Option18)==0;
			}
			set
			{
				if (value)
					internalFlags &= ~ImageFlags.Option18;
				else
					internalFlags |= ImageFlags.Option18;
			}
		}
#endregion
#region IPaintableHost
		IUIObject IPaintDCHost.BuildUIObject(object index) 
		{ 
			SeriesPointIndex spi = index as SeriesPointIndex;
			// Only a real series and point make a PointInteraction. A negative index, or an object
			// that is not a SeriesPointIndex, is returned as an IUIObject cast, which may be null.
			if (spi!=null)
				if (spi.series>=0 && spi.point>=0)
					return new PointInteraction(this, spi.series, spi.point, !spi.inBetween, spi.inBetween); 
			return index as IUIObject;
		}
#endregion
		#region Events handlers
		/// <summary>
		/// Notifies whenever the PrePaint is about to start.
		/// </summary>
		public event CustomPaintEventHandler PrePaint
		{
			// Every add and remove below is synchronized on the chart instance, so subscribing
			// from several threads does not lose handlers.
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { customPaintBefore+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { customPaintBefore-=value; }
		}
		/// <summary>
		/// Notifies after (almost) everything has been painted
		/// </summary>
		public event CustomPaintEventHandler PostPaint
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { customPaintAfter+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { customPaintAfter-=value; }
		}
		/// <summary>
		/// Notifies about the need for a new custom label to the axis labels
		/// </summary>
		public event AxisLabelEventHandler GetAxisLabel
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { axisLabelHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { axisLabelHandler-=value; }
		}
		/// <summary>
		/// Notifies about the need for a new custom label to the point labels
		/// </summary>
		public event PointLabelEventHandler GetPointLabel
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { pointLabelHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { pointLabelHandler-=value; }
		}
		/// <summary>
		/// Notifies whenever a marker is about to be painted
		/// </summary>
		public event PaintMarkerEventHandler PrePaintMarker
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { paintMarkerHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { paintMarkerHandler-=value; }
		}
		/// <summary>
		/// Notifies whenever a marker has been painted
		/// </summary>
		public event PaintMarkerEventHandler PaintMarker
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { paintMarkerAltHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { paintMarkerAltHandler-=value; }
		}
		/// <summary>
		/// Dynamically specifies the attributes for each point
		/// </summary>
		public event ConditionalAttributesEventHandler ConditionalAttributesCallback
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { conditionalAttributesHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { conditionalAttributesHandler-=value; }
		}
		/// <summary>
		/// For internal use ONLY
		/// </summary>
		/// <remarks>
		/// Notifies whenever an internal command has been issued by code or user.
		/// </remarks>
		public event CommandUIEventHandler InternalCommand
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { commandUiHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { commandUiHandler-=value; }
		}
		/// <summary>
		/// Notifies whenever a command UI has been activated by code or user
		/// </summary>
		public event CommandUIEventHandler UserCommand
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { commandUiAltHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { commandUiAltHandler-=value; }

		}
		/// <summary>
		/// Notifies whenever the user has modified the chart by using the GUI interfaces
		/// </summary>
		public event ChangedByUserEventHandler ChangedByUser
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { changedByUserHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { changedByUserHandler-=value; }
		}
		/// <summary>
		/// Raised from OnUserScroll.
		/// </summary>
		public event AxisEventHandler UserScroll
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { axisHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { axisHandler-=value; }
		}
		/// <summary>
		/// Notifies whenever the user has zoomed the chart
		/// </summary>
		public event EventHandler UserZoom
		{
			// UserZoom is backed by the field named layoutHandler. Anything else that invokes that
			// field also reaches UserZoom subscribers.
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { layoutHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { layoutHandler-=value; }
		}
		/// <summary>
		/// Raised from OnUserZooming with UserZoomingEventArgs.
		/// </summary>
		public event UserZoomingEventHandler UserZooming
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { userZoomingHandler+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { userZoomingHandler-=value; }
		}

		[ EditorBrowsable(EditorBrowsableState.Never) ]
			[ Browsable(false) ]
			public event EventHandler AttributesChanged
		{
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			add { attributesChangedHandlers+=value; }
			[ MethodImpl( MethodImplOptions.Synchronized ) ] 
			remove { attributesChangedHandlers-=value; }
		}
#endregion
		#region Serialization
		/// <summary>
		/// Determines whether to serialize the BackColor (Control property).
		/// </summary>
		/// <returns>True unless the color is taken from the ambient object.</returns>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializeBackColor()
		{
			// The designer writes BackColor only when it was set explicitly and not taken from the
			// ambient source.
			return !ambientColor.IsFromAmbient;
		}
		/// <summary>
		/// Determines whether to serialize the ForeColor (Control property).
		/// </summary>
		/// <returns>True unless the color is taken from the ambient object.</returns>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializeForeColor()
		{
			return !foreColorAmbient.IsFromAmbient;
		}

		/// <summary>
		/// Determines whether to serialize the PlotAreaColor (DravoTec property).
		/// </summary>
		/// <returns>True unless the color is taken from the ambient object.</returns>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializePlotAreaColor()
		{
			return !plotAreaColorAmbient.IsFromAmbient;
		}

		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public void ResetPlotAreaColor() 
		{
			// Color.Empty is the unset value, so after a reset ShouldSerializePlotAreaColor
			// depends on the ambient state again.
			this.PlotAreaColor = Color.Empty;
		}

		/// <summary>
		/// Determines whether to serialize the Border (DravoTec property).
		/// </summary>
		/// <returns>True whether border style is not set.</returns>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializeBorder()
		{
	        // An ImageBorder turned off is saved only if its colour was changed. Any other border
	        // object is always saved.
	        ImageBorder ib = frame.Border as ImageBorder;
			if (ib!=null && ib.Type==ImageBorderType.Off)
				return ib.ShouldSerializeColor();
			return true;
		}
		/// <summary>
		/// Resets the Border (DravoTec property) to default.
		/// </summary>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public void ResetBorder() 
		{
			((IAdornmentHost)this).OnAdornmentDirty (true, true);
			// The adornment is marked dirty before the default border replaces the current one.
			this.ApplyDefaultBorder();
		}
		/// <summary>
		/// Determines whether to serialize the Background (DravoTec property).
		/// </summary>
		/// <returns>True whether border style is not set.</returns>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializeBackground() 
		{
			// A gradient background is saved if its start colour was changed, or if it is
			// horizontal and its end colour was changed. Any other background object is always
			// saved.
			GradientBackground bkg = frame.Background as GradientBackground;
			if (bkg!=null)
				if (bkg.ShouldSerializeColorFrom())
					return true;
				else
					if (bkg.Type==GradientType.Horizontal)
						return bkg.ShouldSerializeColorTo();
			return true;
		}
		/// <summary>
		/// Resets the Background (DravoTec property) to default.
		/// </summary>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public void ResetBackground() 
		{
			((IAdornmentHost)this).OnAdornmentDirty (true, true);
			// The adornment is marked dirty before the default background is applied.
			this.ApplyDefaultBackground();
		}
		/// <summary>
		/// Determines whether to serialize the PageColor (DravoTec property).
		/// </summary>
		/// <returns>True whether the page color is set.</returns>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializePageColor()
		{
			// Color.Empty means the page colour was never set, so it is not written.
			return !(pageColor==Color.Empty);
		}
		/// <summary>
		/// Resets the PageColor (DravoTec property) to default.
		/// </summary>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public void ResetPageColor() 
		{
			this.PageColor = Color.Empty;
		}

		/// <summary>
		/// Determines whether to serialize the Series (DravoTec property).
		/// </summary>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializeSeries()
		{
			// Series settings are saved only when more than one series is involved and the
			// Option17 flag is clear.
			if (HasMultiFlag ())
				return (InternalFlag & ImageFlags.Option17)==0;
			return false;
		}
		#endregion
		#region Execution
		/// <summary>
		/// Internally prepares the prepaint event if awakened.
		/// </summary>
		protected internal void OnPrePaint(CustomPaintEventArgs e)
		{
			// Each On method below raises its event only when there is a subscriber and
			// AllowEvents is true. Otherwise the call does nothing, and any changes a handler
			// would make to the args are lost.
			if (customPaintBefore!=null) 
			{
				if (AllowEvents) 
				{
					customPaintBefore(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the postpaint event if awakened.
		/// </summary>
		protected internal void OnPostPaint(CustomPaintEventArgs e)
		{
			if (customPaintAfter!=null) 
			{
				if (AllowEvents) 
				{
					customPaintAfter(this, e);
				}
			}
		}

		/// <summary>
		/// Internally prepares the Getaxislabel event if awakened.
		/// </summary>
		protected internal void OnGetAxisLabel(AxisLabelEventArgs e)
		{
			if (axisLabelHandler!=null) 
			{
				if (AllowEvents) 
				{
					axisLabelHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the Getpointlabel event if awakened.
		/// </summary>
		protected internal void OnGetPointLabel(PointLabelEventArgs e)
		{
			if (pointLabelHandler!=null) 
			{
				if (AllowEvents) 
				{
					pointLabelHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the PrePaintmarker event if awakened.
		/// </summary>
		protected internal void OnPrePaintMarker(PaintMarkerEventArgs e)
		{
			if (paintMarkerHandler!=null) 
			{
				if (AllowEvents) 
				{
					paintMarkerHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the Paintmarker event if awakened.
		/// </summary>
		protected internal void OnPaintMarker(PaintMarkerEventArgs e)
		{
			if (paintMarkerAltHandler!=null) 
			{
				if (AllowEvents) 
				{
					paintMarkerAltHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the UserScroll event if awakened.
		/// </summary>
		protected internal void OnUserScroll(AxisEventArgs e)
		{
			if (axisHandler!=null) 
			{
				if (AllowEvents) 
				{
					axisHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the UserZoom event if awakened.
		/// </summary>
		protected internal void OnUserZoom(EventArgs e)
		{
			if (layoutHandler!=null) 
			{
				if (AllowEvents) 
				{
					layoutHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the UserZooming event if awakened.
		/// </summary>
		protected internal void OnUserZooming(UserZoomingEventArgs e)
		{
			if (userZoomingHandler!=null) 
			{
				if (AllowEvents) 
				{
					userZoomingHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the InternalCommand event if awakened.
		/// </summary>
		protected internal void OnInternalCommand(CommandUIEventArgs e)
		{
			if (commandUiHandler!=null) 
			{
				if (AllowEvents) 
				{
					commandUiHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the UserCommand event if awakened.
		/// </summary>
		protected internal void OnUserCommand(CommandUIEventArgs e)
		{
			if (commandUiAltHandler!=null) 
			{
				if (AllowEvents) 
				{
					commandUiAltHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the ChangedByUser event if awakened.
		/// </summary>
		protected internal void OnChangedByUser(ChangedByUserEventArgs e)
		{
			if (changedByUserHandler!=null) 
			{
				if (AllowEvents) 
				{
					changedByUserHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the ConditionalAttributes event if awakened.
		/// </summary>
		protected internal void OnConditionalAttributes(ConditionalAttributesEventArgs e)
		{
			if (conditionalAttributesHandler!=null) 
			{
				if (AllowEvents) 
				{
					conditionalAttributesHandler(this, e);
				}
			}
		}
		/// <summary>
		/// Internally prepares the AttributesChanged event if awakened.
		/// </summary>
		protected internal void OnAttributesChanged(EventArgs e)
		{
			if (attributesChangedHandlers!=null) 
			{
				if (AllowEvents) 
				{
					attributesChangedHandlers(this, e);
				}
			}
		}
		#endregion
		#region IAmbient event hooks
		void IAmbient.OnPrePaint(CustomPaintEventArgs e) { OnPrePaint(e); }
		void IAmbient.OnPostPaint(CustomPaintEventArgs e) { OnPostPaint(e); }
		void IAmbient.OnGetPointLabel(PointLabelEventArgs e) { OnGetPointLabel(e); }
		void IAmbient.OnGetAxisLabel(AxisLabelEventArgs e) { OnGetAxisLabel(e); }
		void IAmbient.OnGetTip(GetTipEventArgs e) { OnGetTip(e); }
		void IAmbient.OnPrePaintMarker(PaintMarkerEventArgs e) { OnPrePaintMarker(e); }
		void IAmbient.OnPostPaintMarker(PaintMarkerEventArgs e) { OnPaintMarker(e); }
		void IAmbient.OnMouseDown(HitTestEventArgs e) { OnMouseDown(e); }
		void IAmbient.OnMouseMove(HitTestEventArgs e) { OnMouseMove(e); }
		void IAmbient.OnMouseUp(HitTestEventArgs e) { OnMouseUp(e); }
		void IAmbient.OnMouseClick(HitTestEventArgs e) { OnMouseClick(e); }
		void IAmbient.OnMouseDoubleClick(HitTestEventArgs e) { OnMouseDoubleClick(e); }
		void IAmbient.OnUserScroll(AxisEventArgs e) { OnUserScroll(e); }
		void IAmbient.OnDoubleClick(EventArgs e) { OnDoubleClick(e); }
		void IAmbient.OnUserZooming(UserZoomingEventArgs e) { OnUserZooming(e); }
		void IAmbient.OnUserZoom(EventArgs e) { OnUserZoom(e); }
		void IAmbient.OnChangedByUser(ChangedByUserEventArgs e) { OnChangedByUser(e); }
		void IAmbient.OnDataChangedByUser(PointLabelEventArgs e) { OnDataChangedByUser(e); }
		void IAmbient.OnConditionalAttributesCallback(ConditionalAttributesEventArgs e) { OnConditionalAttributes(e); }

		void IAmbient.OnProcessUrl(ProcessUrlEventArgs e)
		{
			if (AllowEvents && processUrlHandler != null)
				processUrlHandler(this, e);
		}

		/// <summary>
		/// Ids below CommandId.FirstPredefined are user commands, as in ChartCommandHandler.RouteCommand.
		/// </summary>
		void IAmbient.OnCommand(CommandUIEventArgs e)
		{
			if (e.CommandId < (int)CommandId.FirstPredefined)
				OnUserCommand(e);
			else
				OnInternalCommand(e);
		}

		void IAmbient.OnCommand(ICommand command)
		{
			((IAmbient)this).OnCommand(new CommandUIEventArgs(command.ID, null));
		}

		// The surface draws crosshairs and markers itself; the chart adds nothing to these hooks.
		void IAmbient.OnPaintMarkers(object context, IGraphicsEx gx, int xFrom, int yFrom, int zFrom, int xTo, int yTo, int zTo) { }
		void IAmbient.CheckCrossHairs(HitTestEventArgs e) { }
		#endregion
	}
}
